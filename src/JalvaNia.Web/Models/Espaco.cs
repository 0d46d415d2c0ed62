/*
 * Bookable space with validation rules: a name is required, capacity must be at least one, and the
 * type must be one of the four TipoEspaco values 1 to 4.
 */
using System.ComponentModel.DataAnnotations;

namespace JalvaNia.Web.Models;

public class Espaco {
    public long Id { get; set; }
    [Required(ErrorMessage = "É necessário informar o nome do Espaço")]
    public string Nome { get; set; }
    public string Descricao { get; set; } = "";
    public bool Disponivel { get; set; }
    [Range(1, Int32.MaxValue, ErrorMessage = "A capacidade deve ser no minimo um.")]
    public int Capacidade { get; set; }
    [Range(1, 4, ErrorMessage = "Tipo inválido")]
    public TipoEspaco TipoEspaco { get; set; }
}
