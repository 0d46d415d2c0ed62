/*
 * Kinds of space, numbered 1 to 4, the range that Espaco's validation accepts.
 */
namespace JalvaNia.Web.Models;
public enum TipoEspaco:ushort {
    SalaReuniao = 1,
    Operacao = 2,
    Estacionamento = 3,
    SalaTreinamento = 4,
}
