/*
 * Starts the Blazor WebAssembly client. It mounts App on #app and HeadOutlet after head, registers
 * an HttpClient, the OAuth0 and data services, toasts and session storage, then sets up OIDC
 * sign-in from the Auth0 configuration section before running.
 */
using Blazored.SessionStorage;
using Blazored.Toast;
using JalvaNia.Web;
using JalvaNia.Web.OAuth0.Services;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// In a WebAssembly app a scoped service lives as long as the app, so each of these is one shared
// instance.
builder.Services.AddScoped(sp => new HttpClient());
builder.Services.AddScoped<OAuth0Service>();
builder.Services.AddScoped<UsuarioService>();
builder.Services.AddScoped<EspacoService>();
builder.Services.AddScoped<ReservaService>();
builder.Services.AddBlazoredToast();
builder.Services.AddBlazoredSessionStorage();

builder.Services.AddOidcAuthentication(options =>
{
    builder.Configuration.Bind("Auth0", options.ProviderOptions);
    // "code" asks for the authorization code flow; the email scope is added to the defaults.
    options.ProviderOptions.ResponseType = "code";
    options.ProviderOptions.DefaultScopes.Add("email");
});

await builder.Build().RunAsync();
