/*
 * Edit page for one space, open only to admins. On load it fetches the logged-in user through
 * UsuarioService and sends non-admins to the root with an error toast. For admins it fetches the
 * space when Id is positive and otherwise keeps a blank one. Salvar passes the bound espaco to
 * EspacoService.InsereOuAtualiza and replaces it with what comes back.
 */
using System;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using JalvaNia.Web.Models;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace JalvaNia.Web.Pages;

[Authorize]
public partial class EspacoEdicao : ComponentBase
{
    [Inject]
    private NavigationManager _navManager { get; set; }

    [Inject]
    private IToastService toastService { get; set; }

    [Inject]
    private UsuarioService _usuarioService { get; set; }

    [Inject]
    private EspacoService _espacoService { get; set; }

    [Parameter]
    public long Id { get; set; }

    /// <summary>
    /// Starts blank so the form always has an object to bind, including for Id 0, where nothing is
    /// fetched.
    /// </summary>
    private Espaco espaco = new Espaco();

    /// <summary>
    /// Only admins may edit spaces; Id 0 starts a new space.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var usuarioLogado = await _usuarioService.ObterUsuarioLogado();

        if (!usuarioLogado.Admin)
        {
            toastService.ShowError("você não tem permissão para acessar essa pagina", "");
            _navManager.NavigateTo("/");

            // Returning here skips the space fetch, so a non-admin never loads space data.
            return;
        }

        if (Id > 0)
            espaco = await _espacoService.ObterEspacoPorId(Id);
    }

    private async Task Salvar()
    {
        try
        {
            var espacoSalvo = await _espacoService.InsereOuAtualiza(espaco);

            // A null result leaves the form unchanged and shows no toast at all.
            if (espacoSalvo != null)
            {
                // The returned object replaces the local one, so after creating from Id 0 the form
                // carries whatever Id the service gave back.
                espaco = espacoSalvo;

                toastService.ShowSuccess("Espaço salvo com sucesso!!", "Sucesso!");
            }
        }
        catch (Exception e)
        {
            // The exception text goes only to the console; the user sees the generic toast and the
            // form keeps their edits.
            Console.WriteLine(e.Message);
            toastService.ShowError("Aconteceu algo que não deveria acontecer...", "Oops");
        }
    }
}
