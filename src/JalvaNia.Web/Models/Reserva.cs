/*
 * Holds one reservation of a space with an optional parking spot, keeping ids, objects, period and
 * hours in step through its Definir methods. Data must be set before DefinirPeriodo, since the
 * hours are rebuilt on Data's day. DefinirEspaco sets PorPeriodo, which the computed properties
 * combine with the space type to drive the form.
 */
namespace JalvaNia.Web.Models;
public class Reserva{
    public long Id { get; set; }
    public long UsuarioId { get; set; }
    public long EspacoId { get; set; }
    public bool PorPeriodo { get; set; }
    public bool UsaEstacionamento { get; set; }
    public long EstacionamentoId { get; set; }

    public Usuario Usuario { get; set; } = new();
    public Espaco Espaco { get; set; } = new();
    public Espaco Estacionamento { get; set; }
    /// <summary>
    /// Defaults to the first day of the current month at midnight, not to today.
    /// </summary>
    public DateTime Data { get; set; } = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
    public Periodo Periodo { get; set; } = Periodo.Ambos;
    public Periodo PeriodoEstacionamento { get; set; }
    public DateTime HoraInicio { get; set; } = new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,8,0,0);
    public DateTime HoraFim { get; set; } = new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,18,0,0);

    public void DefinirUsuario(Usuario usuario){
        UsuarioId = usuario.Id;
        Usuario = usuario;
    }

    /// <summary>
    /// espaco must not be null, since its Id and type are read right after assignment.
    /// </summary>
    public void DefinirEspaco(Espaco espaco){
        Espaco = espaco;
        EspacoId = espaco.Id;
        if(Espaco.TipoEspaco == TipoEspaco.Operacao || Espaco.TipoEspaco == TipoEspaco.Estacionamento) {
            //Usar periodo sempre como true para estação de trabalho e estacionamento
            PorPeriodo = true;
        }
        else {
            PorPeriodo = false;
        }
    }

    public void DefinirEstacionamento(Espaco espaco){
        Estacionamento = espaco;
        EstacionamentoId = espaco.Id;
    }

    /// <summary>
    /// Example: with Tarde the booking runs 13:00 to 18:00 on Data's date; a value outside the
    /// three cases only stores the period and leaves the hours as they were.
    /// </summary>
    public void DefinirPeriodo(Periodo periodo){
        Periodo = periodo;
        switch(Periodo){
            case Periodo.Manha:
                HoraInicio = new DateTime(Data.Year,Data.Month,Data.Day,8,0,0);
                HoraFim = new DateTime(Data.Year,Data.Month,Data.Day,12,0,0);
                break;
            case Periodo.Tarde:
                HoraInicio = new DateTime(Data.Year,Data.Month,Data.Day,13,0,0);
                HoraFim = new DateTime(Data.Year,Data.Month,Data.Day,18,0,0);
                break;
            case Periodo.Ambos:
                HoraInicio = new DateTime(Data.Year,Data.Month,Data.Day,8,0,0);
                HoraFim = new DateTime(Data.Year,Data.Month,Data.Day,18,0,0);
                break;
        }
    }

    public void DefinirPeriodoEstacionamento(Periodo periodo){
        PeriodoEstacionamento = periodo;
    }

    /// <summary>
    /// False for the default empty Espaco, whose Id is 0, until a real space with a positive Id is
    /// set.
    /// </summary>
    public bool EspacoEstaSelecionado => EspacoId > 0 && Espaco is not null;
    public string DescricaoPeriodoOuHorario  => Espaco is null ? "Horario" :(Espaco.TipoEspaco is TipoEspaco.SalaReuniao || Espaco.TipoEspaco is TipoEspaco.SalaTreinamento) ? "Periodo": PorPeriodo?"Periodo":"Horário";
    public bool PossoEscolherPeriodoOuHorario => Espaco is not null && (Espaco.TipoEspaco is TipoEspaco.SalaReuniao || Espaco.TipoEspaco is TipoEspaco.SalaTreinamento);
}
