// Stand-in for the spaces API (REST, base /api/v1) that the JalvaNia web app calls: in memory,
// seeded from seed.json, answering in the API's success and failure envelopes.
using System.Globalization;
using SpacesApi;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton(_ => Banco.Carregar(Path.Combine(AppContext.BaseDirectory, "seed.json")));
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.WithOrigins("http://localhost:5000").AllowAnyHeader().AllowAnyMethod()));

var app = builder.Build();
app.UseCors();
var api = app.MapGroup("/api/v1");

IResult Ok(object data) => Results.Json(new { success = true, data });
IResult Falha(params string[] errors) => Results.Json(new { success = false, errors }, statusCode: 400);
IResult NaoEncontrado(string erro) => Results.Json(new { success = false, errors = new[] { erro } }, statusCode: 404);
// The client sends dates with DateTime.ToString() in the invariant culture.
DateTime Dia(string data) => DateTime.Parse(data, CultureInfo.InvariantCulture).Date;

api.MapGet("/espaco", (Banco b) => { lock (b) return Ok(b.Espacos.ToList()); });
api.MapGet("/espaco/{id:long}", (long id, Banco b) => { lock (b) return Ok(b.Espacos.FirstOrDefault(e => e.Id == id)); });
api.MapPost("/espaco", (Espaco espaco, Banco b) =>
{
    lock (b)
    {
        espaco.Id = b.Espacos.Select(e => e.Id).DefaultIfEmpty().Max() + 1;
        b.Espacos.Add(espaco);
        return Ok(espaco);
    }
});
api.MapPut("/espaco", (Espaco espaco, Banco b) =>
{
    lock (b)
    {
        var indice = b.Espacos.FindIndex(e => e.Id == espaco.Id);
        if (indice < 0) return NaoEncontrado($"Espaço {espaco.Id} não encontrado");
        b.Espacos[indice] = espaco;
        return Ok(espaco);
    }
});
api.MapDelete("/espaco", (long id, Banco b) =>
{
    lock (b)
        return b.Espacos.RemoveAll(e => e.Id == id) == 0 ? NaoEncontrado($"Espaço {id} não encontrado") : Ok($"Espaço {id} excluído");
});

api.MapGet("/usuario", (int itensPagina, Banco b) => { lock (b) return Ok(b.Usuarios.Take(itensPagina).ToList()); });
api.MapGet("/usuario/{id:long}", (long id, Banco b) => { lock (b) return Ok(b.Usuarios.FirstOrDefault(u => u.Id == id)); });
api.MapGet("/usuario/idauth/{idAuth}", (string idAuth, Banco b) => { lock (b) return Ok(b.Usuarios.FirstOrDefault(u => u.IdAuth == idAuth)); });
api.MapPost("/usuario", (Usuario usuario, Banco b) =>
{
    lock (b)
    {
        usuario.Id = b.Usuarios.Select(u => u.Id).DefaultIfEmpty().Max() + 1;
        usuario.DataCadastro = DateTime.Now;
        b.Usuarios.Add(usuario);
        return Ok(usuario);
    }
});
api.MapPut("/usuario", (Usuario usuario, Banco b) =>
{
    lock (b)
    {
        var indice = b.Usuarios.FindIndex(u => u.Id == usuario.Id);
        if (indice < 0) return NaoEncontrado($"Usuário {usuario.Id} não encontrado");
        b.Usuarios[indice] = usuario;
        return Ok(usuario);
    }
});
api.MapDelete("/usuario", (long id, Banco b) =>
{
    lock (b)
        return b.Usuarios.RemoveAll(u => u.Id == id) == 0 ? NaoEncontrado($"Usuário {id} não encontrado") : Ok($"Usuário {id} excluído");
});

api.MapGet("/reserva/{id:long}", (long id, Banco b) => { lock (b) return Ok(b.Reservas.Where(r => r.Id == id).Select(b.Completa).FirstOrDefault()); });
api.MapGet("/reserva/dia", (string data, Banco b) => { lock (b) return Ok(b.DoDia(Dia(data), r => true)); });
api.MapGet("/reserva/dia/espaco/{espacoId:long}", (long espacoId, string data, Banco b) =>
{
    // The wizard also lists a parking space's reservations here: those that hold it as parking.
    lock (b) return Ok(b.DoDia(Dia(data), r => r.EspacoId == espacoId || (r.UsaEstacionamento && r.EstacionamentoId == espacoId)));
});
api.MapGet("/reserva/usuario/{usuarioId:long}/dia", (long usuarioId, string data, Banco b) => { lock (b) return Ok(b.DoDia(Dia(data), r => r.UsuarioId == usuarioId)); });
api.MapPost("/reserva/validar", (Reserva reserva, Banco b) =>
{
    lock (b)
    {
        var erros = b.Validar(reserva);
        return erros.Count > 0 ? Falha(erros.ToArray()) : Ok(reserva);
    }
});
api.MapPost("/reserva", (Reserva reserva, Banco b) =>
{
    lock (b)
    {
        var erros = b.Validar(reserva);
        if (erros.Count > 0) return Falha(erros.ToArray());
        reserva.Id = b.Reservas.Select(r => r.Id).DefaultIfEmpty().Max() + 1;
        b.Reservas.Add(reserva);
        return Ok(b.Completa(reserva));
    }
});
api.MapPut("/reserva", (Reserva reserva, Banco b) =>
{
    lock (b)
    {
        var indice = b.Reservas.FindIndex(r => r.Id == reserva.Id);
        if (indice < 0) return NaoEncontrado($"Reserva {reserva.Id} não encontrada");
        var erros = b.Validar(reserva);
        if (erros.Count > 0) return Falha(erros.ToArray());
        b.Reservas[indice] = reserva;
        return Ok(b.Completa(reserva));
    }
});
api.MapDelete("/reserva", (long id, Banco b) =>
{
    lock (b)
        return b.Reservas.RemoveAll(r => r.Id == id) == 0 ? NaoEncontrado($"Reserva {id} não encontrada") : Ok($"Reserva {id} excluída");
});

app.Run();

public partial class Program;
