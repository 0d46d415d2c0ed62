/*
 * Admin-only page that loads the user for the Id parameter and saves edits to it.
 * OnInitializedAsync fetches the logged-in user first. For a non-admin it shows an error and
 * navigates home before any lookup by Id. Salvar sends the bound usuario to InsereOuAtualiza and
 * replaces it with the returned object, so later edits start from the saved state.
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
public partial class UsuarioEdicao : ComponentBase
{
    [Inject]
    private NavigationManager _navManager { get; set; }

    [Inject]
    private IToastService toastService { get; set; }

    [Inject]
    private UsuarioService _usuarioService { get; set; }

    [Parameter]
    public long Id { get; set; }

    private Usuario usuario = new Usuario();


    protected override async Task OnInitializedAsync()
    {

        var usuarioLogado = await _usuarioService.ObterUsuarioLogado();

        if(!usuarioLogado.Admin)
        {
            toastService.ShowError("você não tem permissão para acessar essa pagina", "");
            _navManager.NavigateTo("/");

            // Returning here keeps a non-admin from loading the requested user.
            return;
        }

        usuario = await _usuarioService.ObterUsuarioPorId(Id);
    }

    private async Task Salvar()
    {
        try
        {
            var usuarioSalvo = await _usuarioService.InsereOuAtualiza(usuario);

            // A null result leaves the form as it was and shows no toast.
            if (usuarioSalvo != null)
            {
                usuario = usuarioSalvo;
                
                toastService.ShowSuccess("Usuário atualizado com sucesso!!", "Sucesso!");
            }       
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            toastService.ShowError("Aconteceu algo que não deveria acontecer...", "Oops");
        }
    }
}
