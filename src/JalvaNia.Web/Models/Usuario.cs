/*
 * Local user record; the Profile constructor creates a first-time user from the login profile, not
 * authorized, not admin, with empty company and tower and Id left at 0.
 */
using JalvaNia.Web.OAuth0.Models;
namespace JalvaNia.Web.Models;

public class Usuario
{
    public Usuario(){

    }
    public Usuario(Profile profile){
        IdAuth = profile.IdOauth;
        Nome = profile.Name;
        Email = profile.Email;
        Autorizado = false;
        Admin = false;
        Empresa = "";
        Torre = "";
    }
    public long Id { get; set; }
    public string IdAuth { get; set; }
    public string Nome { get; set; }
    public string Email { get; set; }
    public string Empresa { get; set; }
    public string Torre { get; set; }
    public DateTime DataCadastro { get; set; }
    public bool Autorizado { get; set; }
    public bool Admin { get; set; }
}
