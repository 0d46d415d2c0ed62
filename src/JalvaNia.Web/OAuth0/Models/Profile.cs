/*
 * User profile claims mapped from JSON by Newtonsoft; IdOauth takes the sub claim, which Usuario
 * copies into IdAuth so the user can be looked up.
 */
using Newtonsoft.Json;
namespace JalvaNia.Web.OAuth0.Models;
public class Profile {

  [JsonProperty("given_name")]
  public string GivenName { get; set; }

  [JsonProperty("family_name")]
  public string FamilyName { get; set; }

  [JsonProperty("nickname")]
  public string Nickname { get; set; }

  [JsonProperty("name")]
  public string Name { get; set; }

  [JsonProperty("picture")]
  public string Picture { get; set; }

  [JsonProperty("locale")]
  public string Locale { get; set; }

  [JsonProperty("updated_at")]
  public DateTime UpdatedAt { get; set; }

  [JsonProperty("email")]
  public string Email { get; set; }

  [JsonProperty("email_verified")]
  public bool EmailVerificado { get; set; }

  /// <summary>
  /// Subject identifier from the login provider, serving as the user's external key.
  /// </summary>
  [JsonProperty("sub")]
  public string IdOauth { get; set; }
}
