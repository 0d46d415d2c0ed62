/*
 * Login session data read from JSON by Newtonsoft property names; Token holds the id_token, not
 * the access token, and Profile carries the user's claims.
 */
using Newtonsoft.Json;
namespace JalvaNia.Web.OAuth0.Models;
public class Auth0Object {

    [JsonProperty("id_token")]
    public string Token { get; set; }

    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("token_type")]
    public string TokenType { get; set; }

    [JsonProperty("scope")]
    public string Scope { get; set; }

    [JsonProperty("profile")]
    public Profile Profile { get; set; }

    [JsonProperty("expires_at")]
    public int ExpiresAt { get; set; }
}
