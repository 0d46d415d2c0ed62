using Blazored.Toast.Services;
using JalvaNia.Web.Models;
using JalvaNia.Web.Models.ApiReponse;
using JalvaNia.Web.OAuth0.Services;

namespace JalvaNia.Web.Services;

/// <summary>
/// Keeps the logged-in user cached for the lifetime of this service instance.
/// </summary>
public class UsuarioService : ApiService {
    private readonly OAuth0Service _oauth0Service;
    private Usuario _usuarioLogado;
    public UsuarioService(HttpClient httpClient, OAuth0Service auth, IToastService toastService, IConfiguration configuration) : base(httpClient, auth, toastService, configuration) {
        _oauth0Service = auth;
    }

    public async Task<Usuario> ObterUsuarioPorId(long id) {
        var client = await HttpClient();
        var response = await client.GetAsync($"{BaseUrlApiVersion}/usuario/{id}");
        return await DesserializeObjeto<Usuario>(response);
    }

    /// <summary>
    /// Looks up the user by the identity provider's subject; on first login no user exists yet, so
    /// one is registered from the sign-in profile.
    /// </summary>
    public async Task ValidarUsuarioLogado() {
        var idAuth = await _oauth0Service.IdOAuth0();
        var usuarioVerify = await ObterUsuarioPorIdAuth(idAuth);
        if (usuarioVerify != null) {
            _usuarioLogado = usuarioVerify;
        }

        if (usuarioVerify == null) {
            _usuarioLogado = await InsereOuAtualiza(new Usuario(_oauth0Service.Profile));
        }
    }

    /// <summary>
    /// Loads and caches the logged-in user on the first call only; later calls reuse the cached
    /// value.
    /// </summary>
    public async Task<Usuario> ObterUsuarioLogado() {
        if (_usuarioLogado == null) {
            await ValidarUsuarioLogado();
        }

        return _usuarioLogado;
    }

    public async Task<Usuario> ObterUsuarioPorIdAuth(string id) {
        var client = await HttpClient();
        var response = await client.GetAsync(BaseUrlApiVersion + $"/usuario/idauth/" + id);
        return await DesserializeObjeto<Usuario>(response);
    }

    public async Task<IEnumerable<Usuario>> ObterTodos() {
        var client = await HttpClient();
        // Asks for a page size of 9000 so that all users come back in one request.
        var response = await client.GetAsync(BaseUrlApiVersion + $"/Usuario?itensPagina=9000");
        return await DesserializeObjeto<IEnumerable<Usuario>>(response);
    }

    public async Task<Usuario> InsereOuAtualiza(Usuario usuario) {
        var client = await HttpClient();
        if (usuario.Id <= 0) {
            //Se o id for menor do que 0, significa que esse usuario ainda nao foi cadastrado(ainda nao tem como possuir id = 0), entao esta sendo cricao
            var response = await client.PostAsync(BaseUrlApiVersion + $"/usuario", ObterStringContent(usuario));
            return await DesserializeObjeto<Usuario>(response);
        }
        //Se o id for maior do que 0, significa que o usuario ja existe e esta sendo editada
        var resp = await client.PutAsync(BaseUrlApiVersion + $"/usuario", ObterStringContent(usuario));
        // After a successful update the cached logged-in user is reloaded when it is the user that
        // was edited, or when the cache has Id zero; a cache not loaded yet is left to load later.
        if (resp.IsSuccessStatusCode) {
            if (_usuarioLogado?.Id == 0 || _usuarioLogado?.Id == usuario.Id) {
                await ValidarUsuarioLogado();
            }    

            return await ObterUsuarioPorId(usuario.Id);
        }
        // On a failed update the unchanged input is returned.
        return usuario;
    }

    public async Task Excluir(long usuarioId) {
        var client = await HttpClient();
        var response = await client.DeleteAsync($"{BaseUrlApiVersion}/usuario?id={usuarioId}");
        var result = await ObterMensagemRespostaApi(response); //Ao excluir, a api retorna a descrição da exclusão
        if(!string.IsNullOrEmpty(result))
            NotificarSucesso(result);
    }
}
