/*
 * A numbered step with a status, where CssBage maps the status to a Bootstrap pill badge class;
 * for example, EmValidacao gives badge rounded-pill bg-warning, and unknown values fall back to
 * primary.
 */
namespace JalvaNia.Web.ObjectValue;

public class Passo{
    public Passo(int id, PassoStatus status)
    {
        Id = id;
        Status = status;
    }
    public int Id {get;private set;}
    public PassoStatus Status {get;set;}
    private string CssBageBase = "badge rounded-pill bg-";
    public string CssBage => Status switch{
        PassoStatus.NaoValidado => CssBageBase + "secondary",
        PassoStatus.EmValidacao => CssBageBase + "warning",
        PassoStatus.Valido => CssBageBase + "success",
        PassoStatus.Invalido => CssBageBase + "danger",
        _ => CssBageBase + "primary"
    };
}
