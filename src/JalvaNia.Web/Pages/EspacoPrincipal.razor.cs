using System.Threading.Tasks;
using JalvaNia.Web.Models;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace JalvaNia.Web.Pages;

[Authorize]
public partial class EspacoPrincipal : ComponentBase
{
    [Inject]
    private UsuarioService _usuarioService { get; set; }

    private Usuario UsuarioLogado;

    /// <summary>
    /// Everyone sees the list; only admins get its create, edit and delete actions.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        UsuarioLogado = await _usuarioService.ObterUsuarioLogado();
    }
}
