/*
 * Exercises the user, space and reservation services against the API data held in Banco, with the
 * signed-in identity set by Entrar before a service is resolved through Servico. Each test makes
 * service calls, then checks the returned object, the stored rows in Banco and the toast text the
 * service raised. Error paths are reached by asking for missing ids and by replacing the HTTP
 * client factory with a handler that returns a non-JSON page. Two tests also check that the OAuth
 * profile can be read without yielding and that day queries ignore the current culture.
 */
using System.Globalization;
using System.Net;
using System.Text;
using JalvaNia.Web.Models;
using JalvaNia.Web.OAuth0.Services;
using JalvaNia.Web.Services;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace JalvaNia.Web.Tests;

public class ServicosTests : ContextoTeste
{
    /// <summary>
    /// Static readonly, so it is computed once per run as tomorrow at midnight, and reservations
    /// built from it always fall on a future day.
    /// </summary>
    private static readonly DateTime Amanha = DateTime.Today.AddDays(1);

    /// <summary>
    /// inicio and fim are whole hours added to tomorrow's midnight, so 9 and 11 give 09:00 to
    /// 11:00, while Data keeps the midnight value of the same day.
    /// </summary>
    private Reserva NovaReserva(long usuarioId, long espacoId, int inicio, int fim)
    {
        var reserva = new Reserva { UsuarioId = usuarioId, EspacoId = espacoId, Data = Amanha };
        reserva.HoraInicio = Amanha.AddHours(inicio);
        reserva.HoraFim = Amanha.AddHours(fim);
        return reserva;
    }

    [Fact]
    public async Task Usuario_de_primeiro_acesso_e_cadastrado_pelo_perfil_e_depois_encontrado()
    {
        Entrar("joao");
        var servico = Servico<UsuarioService>();

        // The first lookup for an identity with no row creates one from the profile, with
        // Autorizado and Admin left false.
        var usuario = await servico.ObterUsuarioLogado();

        Assert.True(usuario.Id > 0);
        Assert.Equal(("joao", "joao", "joao@example.com"), (usuario.IdAuth, usuario.Nome, usuario.Email));
        Assert.False(usuario.Autorizado);
        Assert.False(usuario.Admin);

        // The repeated lookup must return the same Id and Banco must hold a single joao row, which
        // shows the second call finds the user instead of inserting again.
        await servico.ValidarUsuarioLogado();
        Assert.Equal(usuario.Id, (await servico.ObterUsuarioLogado()).Id);
        Assert.Single(Banco.Usuarios, u => u.IdAuth == "joao");
    }

    [Fact]
    public async Task Usuario_atualizado_e_excluido()
    {
        Entrar("admin");
        var servico = Servico<UsuarioService>();
        // The signed-in user is loaded before the lookup by id; the next test runs the same update
        // without this step.
        await servico.ObterUsuarioLogado();
        var maria = await servico.ObterUsuarioPorId(2);

        maria.Empresa = "Outra";
        var salvo = await servico.InsereOuAtualiza(maria);

        Assert.Equal("Outra", salvo.Empresa);
        Assert.Equal("Outra", Banco.Usuarios.Single(u => u.Id == 2).Empresa);

        // After deletion the lookup by id yields null instead of throwing.
        await servico.Excluir(2);
        EsperarToast("Usuário 2 excluído");
        Assert.Null(await servico.ObterUsuarioPorId(2));
    }

    [Fact]
    public async Task Usuario_atualizado_antes_de_carregar_o_usuario_logado()
    {
        Entrar("admin");
        var servico = Servico<UsuarioService>();
        var maria = await servico.ObterUsuarioPorId(2);

        maria.Empresa = "Outra";
        var salvo = await servico.InsereOuAtualiza(maria);

        Assert.Equal("Outra", salvo.Empresa);
    }

    [Fact]
    public async Task Perfil_lido_antes_de_qualquer_chamada_assincrona()
    {
        // In the browser a JS call's answer only arrives after the caller yields the thread.
        JSInterop.Setup<string>(i => i.InvocationMethodName == "InvokeAsync");
        JSInterop.Setup<string>(i => i.InvocationMethodName == "Invoke").SetResult(
            "{\"id_token\":\"token\",\"profile\":{\"sub\":\"maria\",\"name\":\"maria\"}}");
        // Profile is read on a worker thread so that a read which waited on the async call hangs
        // that thread and not the test.
        var leitura = Task.Run(() => Servico<OAuth0Service>().Profile);

        // The 5 second race turns such a hang into a failed assertion instead of a stuck run.
        Assert.Same(leitura, await Task.WhenAny(leitura, Task.Delay(TimeSpan.FromSeconds(5))));
        Assert.Equal("maria", (await leitura).IdOauth);
    }

    [Fact]
    public async Task Consultas_por_dia_independem_da_cultura()
    {
        // The day is below 12, so if a day-month order from the culture leaked into a query,
        // 2030-03-05 would be read as 3 May and the reservation would not be found.
        var dia = new DateTime(2030, 3, 5);
        Banco.Reservas.Add(new SpacesApi.Reserva { Id = 1, UsuarioId = 2, EspacoId = 1, Data = dia, HoraInicio = dia.AddHours(9), HoraFim = dia.AddHours(10) });
        Entrar("maria");
        var servico = Servico<ReservaService>();
        var cultura = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        try
        {
            Assert.Single(await servico.ObterReservasPorData(dia));
            Assert.Single(await servico.ObterReservasPorDataEspaco(dia, 1));
            Assert.Single(await servico.ObterReservasUsuarioPorData(2, dia));
        }
        finally
        {
            // Restoring the culture in finally keeps pt-BR from leaking into later tests even when
            // an assertion fails.
            CultureInfo.CurrentCulture = cultura;
        }
    }

    [Fact]
    public async Task Espaco_criado_atualizado_listado_e_excluido()
    {
        Entrar("admin");
        var servico = Servico<EspacoService>();

        // Id 0 makes InsereOuAtualiza create the space and assign an Id; passing the same object
        // again updates it.
        var criado = await servico.InsereOuAtualiza(new Espaco { Nome = "Sala Nova", Capacidade = 4, TipoEspaco = TipoEspaco.SalaReuniao, Disponivel = true });
        Assert.True(criado.Id > 0);

        criado.Capacidade = 10;
        Assert.Equal(10, (await servico.InsereOuAtualiza(criado)).Capacidade);
        Assert.Contains(await servico.ObterTodos(), e => e.Id == criado.Id && e.Nome == "Sala Nova");

        // Deleting a space also navigates to the space list, checked below.
        await servico.Excluir(criado.Id);
        EsperarToast($"Espaço {criado.Id} excluído");
        Assert.EndsWith("/espacos", Services.GetRequiredService<NavigationManager>().Uri);
        Assert.DoesNotContain(await servico.ObterTodos(), e => e.Id == criado.Id);
    }

    [Fact]
    public async Task Reserva_validada_efetivada_atualizada_listada_e_excluida()
    {
        Entrar("maria");
        var servico = Servico<ReservaService>();

        // User 2 books space 1 from 09:00 to 11:00, with parking spot 3 for the morning period.
        var reserva = NovaReserva(2, 1, 9, 11);
        reserva.UsaEstacionamento = true;
        reserva.EstacionamentoId = 3;
        reserva.DefinirPeriodoEstacionamento(Periodo.Manha);
        Assert.True(await servico.ReservaEhValida(reserva));

        var efetivada = await servico.EfetivarReserva(reserva);
        EsperarToast("Reserva realizada com sucesso!");
        Assert.True(efetivada.Id > 0);

        // User 1 asking for the same space from 10:00 to 12:00 overlaps 09:00 to 11:00, so
        // validation fails and raises the conflict toast.
        Assert.False(await servico.ReservaEhValida(NovaReserva(1, 1, 10, 12)));
        EsperarToast("Já existe reserva para esse espaço nesse horário");

        // Moving the end of the saved reservation to 12:00 is accepted and does not add a row, so
        // an update is not treated as a clash with itself.
        efetivada.HoraFim = Amanha.AddHours(12);
        Assert.Equal(12, (await servico.EfetivarReserva(efetivada)).HoraFim.Hour);
        Assert.Single(Banco.Reservas);

        // The reservation read back carries the names of its space and parking spot.
        var lida = await servico.ObterReservaPorId(efetivada.Id);
        Assert.Equal("Vaga 7", lida.Estacionamento.Nome);
        Assert.Equal("Sala Azul", lida.Espaco.Nome);

        Assert.Single(await servico.ObterReservasPorData(Amanha));
        Assert.Single(await servico.ObterReservasPorDataEspaco(Amanha, 1));
        // The per-day queries filter by space and by user, so the other space and the other user
        // give empty lists.
        Assert.Empty(await servico.ObterReservasPorDataEspaco(Amanha, 2));
        Assert.Single(await servico.ObterReservasUsuarioPorData(2, Amanha));
        Assert.Empty(await servico.ObterReservasUsuarioPorData(1, Amanha));

        await servico.Excluir(efetivada.Id);
        EsperarToast($"Reserva {efetivada.Id} excluída");
        Assert.Empty(Banco.Reservas);
    }

    [Fact]
    public async Task Cada_erro_da_api_vira_um_toast()
    {
        Entrar("maria");

        // Both user 99 and space 99 are missing; the count of exactly two toasts shows every API
        // error is shown once and none is dropped.
        Assert.False(await Servico<ReservaService>().ReservaEhValida(NovaReserva(99, 99, 9, 11)));

        EsperarToast("Usuário não encontrado");
        EsperarToast("Espaço não encontrado");
        Assert.Equal(2, Toasts.FindAll(".blazored-toast").Count);
    }

    [Fact]
    public async Task Resposta_ilegivel_vira_um_toast_generico()
    {
        Entrar("maria");
        // Every HTTP request now goes to RespostaIlegivel instead of the API.
        Cliente = () => new HttpClient(new RespostaIlegivel());

        // An unreadable reply makes ObterTodos return null instead of throwing.
        Assert.Null(await Servico<EspacoService>().ObterTodos());

        EsperarToast("Aconteceu algo inesperado");
        Assert.Single(Toasts.FindAll(".blazored-toast"));
    }

    /// <summary>
    /// Answers every request with status 502 and an HTML body, which cannot be read as JSON.
    /// </summary>
    private class RespostaIlegivel : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(new HttpResponseMessage(HttpStatusCode.BadGateway) { Content = new StringContent("<html>Bad Gateway</html>", Encoding.UTF8, "text/html") });
    }
}
