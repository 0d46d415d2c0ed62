// Stand-in for the spaces API: its in-memory store, seeded from seed.json, and the reservation
// rules computed from the stored data.
using System.Text.Json;

namespace SpacesApi;

public class Banco
{
    public List<Usuario> Usuarios { get; set; } = new();
    public List<Espaco> Espacos { get; set; } = new();
    public List<Reserva> Reservas { get; set; } = new();

    public static Banco Carregar(string arquivo)
        => JsonSerializer.Deserialize<Banco>(File.ReadAllText(arquivo), JsonSerializerOptions.Web);

    /// <summary>
    /// A copy with usuario and espaco filled in; estacionamento stays null (the client loads it).
    /// </summary>
    public Reserva Completa(Reserva r) => r with
    {
        Usuario = Usuarios.FirstOrDefault(u => u.Id == r.UsuarioId),
        Espaco = Espacos.FirstOrDefault(e => e.Id == r.EspacoId),
        Estacionamento = null
    };

    public List<Reserva> DoDia(DateTime dia, Func<Reserva, bool> filtro)
        => Reservas.Where(r => r.Data.Date == dia && filtro(r)).Select(Completa).ToList();

    public List<string> Validar(Reserva reserva)
    {
        var erros = new List<string>();
        var usuario = Usuarios.FirstOrDefault(u => u.Id == reserva.UsuarioId);
        if (usuario == null) erros.Add("Usuário não encontrado");
        else if (!usuario.Autorizado) erros.Add("Usuário não autorizado a realizar reservas");

        var espaco = Espacos.FirstOrDefault(e => e.Id == reserva.EspacoId);
        if (espaco == null) erros.Add("Espaço não encontrado");
        else if (!espaco.Disponivel) erros.Add("Espaço indisponível");

        if (reserva.Data.Date < DateTime.Today) erros.Add("A data da reserva deve ser hoje ou posterior");

        // The client keeps the hours on today's date: only the hour of day counts.
        var inicio = reserva.HoraInicio.TimeOfDay;
        var fim = reserva.HoraFim.TimeOfDay;
        if (inicio >= fim) erros.Add("A hora inicial deve ser menor que a final");

        var outras = Reservas.Where(r => r.Id != reserva.Id && r.Data.Date == reserva.Data.Date).ToList();
        if (outras.Any(r => r.EspacoId == reserva.EspacoId && r.HoraInicio.TimeOfDay < fim && inicio < r.HoraFim.TimeOfDay))
            erros.Add("Já existe reserva para esse espaço nesse horário");

        if (reserva.UsaEstacionamento)
        {
            var estacionamento = Espacos.FirstOrDefault(e => e.Id == reserva.EstacionamentoId);
            if (estacionamento == null) erros.Add("Estacionamento não encontrado");
            else if (estacionamento.TipoEspaco != 3) erros.Add("O espaço escolhido não é um estacionamento");

            if (reserva.PeriodoEstacionamento is < 1 or > 3) erros.Add("É necessário escolher o período do estacionamento");
            else if (outras.Any(r => r.UsaEstacionamento && r.EstacionamentoId == reserva.EstacionamentoId
                    && (r.PeriodoEstacionamento == reserva.PeriodoEstacionamento || r.PeriodoEstacionamento == 3 || reserva.PeriodoEstacionamento == 3)))
                erros.Add("Estacionamento já reservado nesse período");
        }
        return erros;
    }
}

public class Usuario
{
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

public class Espaco
{
    public long Id { get; set; }
    public string Nome { get; set; }
    public string Descricao { get; set; }
    public bool Disponivel { get; set; }
    public int Capacidade { get; set; }
    public int TipoEspaco { get; set; }
}

public record Reserva
{
    public long Id { get; set; }
    public long UsuarioId { get; set; }
    public long EspacoId { get; set; }
    public bool PorPeriodo { get; set; }
    public bool UsaEstacionamento { get; set; }
    public long EstacionamentoId { get; set; }
    public Usuario Usuario { get; set; }
    public Espaco Espaco { get; set; }
    public Espaco Estacionamento { get; set; }
    public DateTime Data { get; set; }
    public int Periodo { get; set; }
    public int PeriodoEstacionamento { get; set; }
    public DateTime HoraInicio { get; set; }
    public DateTime HoraFim { get; set; }
}
