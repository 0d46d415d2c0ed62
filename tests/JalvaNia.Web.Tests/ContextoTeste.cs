using AngleSharp.Dom;
using Blazored.SessionStorage;
using Blazored.Toast;
using Bunit;
using JalvaNia.Web.OAuth0.Services;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SpacesApi;

namespace JalvaNia.Web.Tests;

/// <summary>
/// The app's services as Program.cs registers them, talking to the spaces API stand-in hosted
/// in-process; the signed-in user's JSON sits in session storage through bunit's JS interop.
/// </summary>
public abstract class ContextoTeste : BunitContext
{
    protected readonly WebApplicationFactory<Program> Api;
    private readonly bool apiPropria;
    public readonly IRenderedComponent<BlazoredToasts> Toasts;
    protected Func<HttpClient> Cliente;

    /// <summary>
    /// A second context on the same API stands for another user's browser.
    /// </summary>
    protected ContextoTeste(WebApplicationFactory<Program> api = null)
    {
        Api = api ?? new WebApplicationFactory<Program>();
        apiPropria = api == null;
        // Hosting the API in every test, in parallel, takes longer than the one-second default.
        DefaultWaitTimeout = TimeSpan.FromSeconds(15);
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Auth0:Authority"] = "http://localhost:5002",
            ["Auth0:ClientId"] = "jalvania",
            ["UrlApi"] = "http://localhost",
        }).Build());
        Cliente = () => Api.CreateClient();
        Services.AddScoped(_ => Cliente());
        Services.AddScoped<OAuth0Service>();
        Services.AddScoped<UsuarioService>();
        Services.AddScoped<EspacoService>();
        Services.AddScoped<ReservaService>();
        Services.AddBlazoredToast();
        Services.AddBlazoredSessionStorage();
        Toasts = Render<BlazoredToasts>();
    }

    protected Banco Banco => Api.Services.GetRequiredService<Banco>();

    protected T Servico<T>() => Services.GetRequiredService<T>();

    public string Endereco => Servico<NavigationManager>().Uri;

    public void Entrar(string login) =>
        JSInterop.Setup<string>("sessionStorage.getItem", "oidc.user:http://localhost:5002:jalvania").SetResult(
            JsonConvert.SerializeObject(new { id_token = "token", profile = new { sub = login, name = login, email = login + "@example.com" } }));

    public void EsperarEndereco(string fim) => Assert.True(SpinWait.SpinUntil(() => Endereco.EndsWith(fim), DefaultWaitTimeout), Endereco);

    // Find and fire in one dispatcher turn, so that no render in between retires the handler.
    public static void Clicar<T>(IRenderedComponent<T> c, Func<IElement> alvo, bool duplo = false) where T : IComponent
        => c.InvokeAsync(() => duplo ? alvo().DoubleClickAsync(new()) : alvo().ClickAsync(new())).GetAwaiter().GetResult();

    public static void Mudar<T>(IRenderedComponent<T> c, Func<IElement> alvo, object valor, bool digitando = false) where T : IComponent
        => c.InvokeAsync(() => digitando ? alvo().InputAsync(new ChangeEventArgs { Value = valor }) : alvo().ChangeAsync(new ChangeEventArgs { Value = valor })).GetAwaiter().GetResult();

    public static void Enviar<T>(IRenderedComponent<T> c) where T : IComponent
        => c.InvokeAsync(() => c.Find("form").SubmitAsync()).GetAwaiter().GetResult();

    // The requests that match fail as on a network failure; the others reach the API.
    public void FalharQuando(Func<HttpRequestMessage, bool> falha) => Cliente = () => Api.CreateDefaultClient(new Falha(falha));

    private class Falha(Func<HttpRequestMessage, bool> falha) : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => falha(request) ? throw new HttpRequestException("Failed to fetch") : base.SendAsync(request, cancellationToken);
    }

    public void EsperarToast(string texto) => Toasts.WaitForAssertion(() => Assert.Contains(texto, Toasts.Markup));

    protected override void Dispose(bool disposing)
    {
        if (disposing && apiPropria) Api.Dispose();
        base.Dispose(disposing);
    }

    public class Sessao(WebApplicationFactory<Program> api) : ContextoTeste(api);
}
