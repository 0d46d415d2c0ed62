/*
 * Step states numbered 1 to 4, each with its own badge colour in Passo.
 */
namespace JalvaNia.Web.ObjectValue;

public enum PassoStatus
{
  NaoValidado = 1,
  EmValidacao,
  Valido,
  Invalido
}
