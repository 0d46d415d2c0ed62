/*
 * Admin-only user page. On load it fetches the logged-in user into UsuarioLogado, and when that
 * user is not an admin it shows an error toast and navigates to the root.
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
public partial class UsuarioPrincipal : ComponentBase
{
    [Inject]
    private IToastService _toastService { get; set; }

    [Inject]
    private NavigationManager _navManager { get; set; }

    [Inject]
    private UsuarioService _usuarioService { get; set; }

    /// <summary>
    /// Null until OnInitializedAsync assigns it, unlike the pre-built user fields on the other
    /// pages.
    /// </summary>
    private Usuario UsuarioLogado;

    protected override async Task OnInitializedAsync()
    {

        UsuarioLogado = await _usuarioService.ObterUsuarioLogado();

        if (!UsuarioLogado.Admin)
        {
            _toastService.ShowError("você não tem permissão para acessar essa pagina", "");
            _navManager.NavigateTo("/");

            return;
        }

    }
}
