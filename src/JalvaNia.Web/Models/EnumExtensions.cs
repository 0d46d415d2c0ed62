/*
 * Turns the space-type and period enums into Portuguese display labels; any value outside the
 * defined cases gives an empty string instead of throwing.
 */
namespace JalvaNia.Web.Models;
public static class EnumExtensions {
    public static string ObterNome(this TipoEspaco tipoespaco) {
        return tipoespaco switch {
            TipoEspaco.SalaReuniao => "Sala Reuniao",
            TipoEspaco.Operacao => "Estação de Trabalho",
            TipoEspaco.Estacionamento => "Estacionamento",
            TipoEspaco.SalaTreinamento => "Treinamento",
            _ => ""
        };
    }

    public static string ObterNome(this Periodo periodo) {
        // Ambos, the morning-plus-afternoon period, is labelled as the whole day.
        return periodo switch {
            Periodo.Manha => "Manhã",
            Periodo.Tarde => "Tarde",
            Periodo.Ambos => "Dia",
            _ => ""
        };
    }
}
