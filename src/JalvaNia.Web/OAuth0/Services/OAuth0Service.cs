/*
 * Reads the login session saved in browser session storage under a key built from the configured
 * Auth0 authority and client id, and caches the deserialized object in _auth0Object. Async callers
 * (ObterToken, IdOAuth0) and sync property getters (Token, AuthObject, Profile) fill the same
 * cache, so whichever runs first loads it, and later storage changes are not seen for this
 * instance's lifetime. When nothing is stored, the async methods return null and Token returns an
 * empty string.
 */
using System.Threading.Tasks;
using Blazored.SessionStorage;
using JalvaNia.Web.OAuth0.Models;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
namespace JalvaNia.Web.OAuth0.Services;
public class OAuth0Service {
    private readonly ISessionStorageService _storage;
    private readonly ISyncSessionStorageService _syncStorage;
    private readonly IConfiguration _configuration;
    /// <summary>
    /// Null until the first successful read; never cleared afterwards.
    /// </summary>
    private Auth0Object _auth0Object;

    public OAuth0Service(ISessionStorageService storage, ISyncSessionStorageService syncStorage, IConfiguration configuration) {
        _storage = storage;
        _syncStorage = syncStorage;
        _configuration = configuration;
    }

    private string Key => $"oidc.user:{_configuration["Auth0:Authority"]}:{_configuration["Auth0:ClientId"]}";
        
    public async Task<string> ObterToken() {
        if(_auth0Object!=null)
            return _auth0Object.Token;
        var appUser = await _storage.GetItemAsStringAsync(Key);
        if(string.IsNullOrEmpty(appUser)) {
            return null;
        }

        _auth0Object = JsonConvert.DeserializeObject<Auth0Object>(appUser);

        return _auth0Object.Token;
    }

    public string Token {
        get {
            if(AuthObject == null) {
                return "";
            }
            return AuthObject.Token;
        }
    }

    public Auth0Object AuthObject {
        get {
            if(_auth0Object == null) {
                // Property getters cannot await, and blocking on a JS call hangs the browser's
                // single thread, so the storage is read synchronously.
                var appUser =  _syncStorage.GetItemAsString(Key);
                if(string.IsNullOrEmpty(appUser)) {
                    return null;
                }
                _auth0Object =  JsonConvert.DeserializeObject<Auth0Object>(appUser);
            }
            return _auth0Object;
        }
    }

    public Profile Profile {
        get {
            if(AuthObject == null) {
                return null;
            }

            return _auth0Object.Profile;
        }
    }

    public async Task<string> IdOAuth0() {
        if(_auth0Object == null) {
            var appUser = await _storage.GetItemAsStringAsync(Key);
            if(string.IsNullOrEmpty(appUser)) {
                return null;
            }
            _auth0Object = JsonConvert.DeserializeObject<Auth0Object>(appUser);
        }

        // Expects the stored object to carry a profile; Profile finds the cache already loaded at
        // this point.
        return Profile.IdOauth;
    }
}
