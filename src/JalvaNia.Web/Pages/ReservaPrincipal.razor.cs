/*
 * Guards reservation editing for the logged-in user. On load it fetches that user, and if they are
 * not authorized it shows an error toast and navigates to the root. Editar reloads the chosen
 * reservation by id before opening its edit page. It refuses the reservation when it is missing,
 * dated today or earlier, when the user is unauthorized, or when it belongs to someone else and
 * the user is not an admin.
 */
using System;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using JalvaNia.Web.Models;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace JalvaNia.Web.Pages;

[Authorize]
public partial class ReservaPrincipal : ComponentBase
{
    [Inject]
    private IToastService _toastService { get; set; }

    [Inject]
    private NavigationManager _navManager { get; set; }

    [Inject]
    private UsuarioService _usuarioService { get; set; }

    [Inject]
    private ReservaService _reservaService { get; set; }

    /// <summary>
    /// Starts as an empty Usuario so the field is not null before OnInitializedAsync finishes;
    /// Editar later reads its Autorizado, Id and Admin.
    /// </summary>
    private Usuario usuarioLogado = new Usuario();

    protected override async Task OnInitializedAsync()
    {
        usuarioLogado = await _usuarioService.ObterUsuarioLogado();

        if (!usuarioLogado.Autorizado)
        {
            _toastService.ShowError("Você não está autorizado", "Ops");
            _navManager.NavigateTo("/");
        }

    }

    /// <summary>
    /// Bound to the list's double-click action; async void means no caller observes an exception,
    /// so a failed lookup is caught here and shown as an error toast.
    /// </summary>
    private async void Editar(long id)
    {
        Reserva reserva;
        try
        {
            reserva = await _reservaService.ObterReservaPorId(id);
        }
        catch (Exception)
        {
            _toastService.ShowError("Falha ao carregar reserva. Tente novamente!", "Ops");
            return;
        }

        if (reserva == null)
        {
            _toastService.ShowError("Reserva não localizada", "Ops");
            return;
        }
        else
        {
            // Only the dates are compared, so a reservation at any hour today is blocked too;
            // DateTime.Now reads the local clock.
            if (reserva.Data.Date <= DateTime.Now.Date)
            {
                _toastService.ShowError("Não é possivel alterar reserva de hoje ou anterior", "Ops");
                return;
            }

            if (!usuarioLogado.Autorizado)
            {
                _toastService.ShowError("Você não está autorizado a realizar reservas", "Ops");
                return;
            }

            // A UsuarioId of zero or less counts as having no owner and skips this check. For
            // example, a reservation owned by user 5 is refused to logged user 7 unless 7 is an
            // admin.
            if (reserva.UsuarioId > 0 && (reserva.UsuarioId != usuarioLogado.Id && !usuarioLogado.Admin))
            {
                _toastService.ShowError("Você só pode editar suas reservas.", "Ops");
                return;
            }

            _navManager.NavigateTo($"/editarReserva/{id}");
        }

    }
}
