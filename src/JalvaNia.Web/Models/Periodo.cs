/*
 * Reservation periods stored as ushort; Ambos, 3, covers both morning and afternoon.
 */
namespace JalvaNia.Web.Models;

public enum Periodo : ushort{
    Manha = 1,
    Tarde = 2,
    Ambos = 3
}
