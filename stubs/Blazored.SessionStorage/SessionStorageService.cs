// Stand-in for the Blazored.SessionStorage package (not served here): only the members this
// project calls, reading the browser's sessionStorage through IJSRuntime.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

public interface ISessionStorageService
{
    ValueTask<string> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default);
}

public interface ISyncSessionStorageService
{
    string GetItemAsString(string key);
}

public class SessionStorageService : ISessionStorageService, ISyncSessionStorageService
{
    private readonly IJSRuntime _jsRuntime;

    public SessionStorageService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public ValueTask<string> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default)
        => _jsRuntime.InvokeAsync<string>("sessionStorage.getItem", cancellationToken, key);

    // In the browser the JS runtime is in-process, so sessionStorage can be read without awaiting.
    public string GetItemAsString(string key)
        => ((IJSInProcessRuntime)_jsRuntime).Invoke<string>("sessionStorage.getItem", key);
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services)
        => services.AddScoped<ISessionStorageService, SessionStorageService>()
            .AddScoped<ISyncSessionStorageService, SessionStorageService>();
}
