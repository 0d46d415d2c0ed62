/*
 * Exercises the reservation list and the step-by-step booking page with bUnit against the
 * in-memory API, seeding Banco.Reservas directly and reading it back after saves. List tests cover
 * the day and "Minhas" filters, sorting by start, edit refusals and deletion. Wizard tests walk
 * the steps Iniciar, space, date, hour or period, parking and summary, and expect the API's
 * validation messages as toasts. In the seed, user 2 is the non-admin login and user 1 another
 * user; spaces are 1 Sala Azul, 2 Estação 12, 3 Vaga 7 and 4 Auditório.
 */
using AngleSharp.Dom;
using Bunit;
using JalvaNia.Web.Pages;
using SpacesApi;

namespace JalvaNia.Web.Tests;

public class ReservasPaginasTests : ContextoTeste
{
    /// <summary>
    /// Both dates come from the clock at run time, so "today" and "tomorrow" always match the
    /// page's own today check.
    /// </summary>
    private static readonly DateTime Hoje = DateTime.Today;
    private static readonly DateTime Amanha = DateTime.Today.AddDays(1);

    /// <summary>
    /// Writes straight into the store without validation. Periodo is always 3, and the hours are
    /// put on today whatever the data, which works because the API compares only time of day.
    /// Parking is on only when estacionamentoId is above 0.
    /// </summary>
    private void Reservado(long id, long usuarioId, long espacoId, DateTime data, int inicio, int fim, long estacionamentoId = 0, int periodoEstacionamento = 0)
        => Banco.Reservas.Add(new Reserva
        {
            Id = id, UsuarioId = usuarioId, EspacoId = espacoId, Data = data, Periodo = 3,
            HoraInicio = Hoje.AddHours(inicio), HoraFim = Hoje.AddHours(fim),
            UsaEstacionamento = estacionamentoId > 0, EstacionamentoId = estacionamentoId, PeriodoEstacionamento = periodoEstacionamento,
        });

    /// <summary>
    /// Each row reads as id and space name, for example "2 Auditório".
    /// </summary>
    private static List<string> Linhas(IRenderedComponent<ReservaPrincipal> pagina)
        => pagina.FindAll("tbody tr").Select(tr => tr.Children[0].TextContent + " " + tr.Children[1].TextContent).ToList();

    private IRenderedComponent<ReservaPrincipal> Listar(string login, int linhas)
    {
        Entrar(login);
        var pagina = Render<ReservaPrincipal>();
        // Waits for an exact row count, so a wrong count fails only when WaitForAssertion times
        // out.
        pagina.WaitForAssertion(() => Assert.Equal(linhas, Linhas(pagina).Count));
        return pagina;
    }

    [Fact]
    public void Lista_as_reservas_do_dia_e_as_minhas()
    {
        Reservado(1, 2, 1, Hoje, 9, 10);
        Reservado(2, 1, 4, Hoje, 8, 9);
        Reservado(3, 2, 2, Amanha, 8, 12);

        // Today's two reservations show ordered by start, 2 at 8h before 1 at 9h; reservation 3
        // belongs to tomorrow.
        var pagina = Listar("maria", 2);
        Assert.Equal(new[] { "2 Auditório", "1 Sala Azul" }, Linhas(pagina));

        // "Minhas" keeps only user 2's reservation 1. After the date change, 3 still shows because
        // it is also user 2's.
        Mudar(pagina, () => pagina.Find("select"), "Minhas");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "1 Sala Azul" }, Linhas(pagina)));

        Mudar(pagina, () => pagina.Find("input[type=date]"), Amanha.ToString("yyyy-MM-dd"));
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "3 Estação 12" }, Linhas(pagina)));
    }

    [Fact]
    public void Clique_em_Inicio_inverte_a_ordem()
    {
        // Starts are 14h and 8h, so ascending order puts 2 first, and each click on Início flips
        // the order.
        Reservado(1, 2, 1, Hoje, 14, 15);
        Reservado(2, 1, 4, Hoje, 8, 9);
        var pagina = Listar("maria", 2);
        Assert.Equal(new[] { "2 Auditório", "1 Sala Azul" }, Linhas(pagina));

        Clicar(pagina, () => pagina.FindAll("th").First(th => th.TextContent == "Início"));
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "1 Sala Azul", "2 Auditório" }, Linhas(pagina)));

        Clicar(pagina, () => pagina.FindAll("th").First(th => th.TextContent == "Início"));
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "2 Auditório", "1 Sala Azul" }, Linhas(pagina)));
    }

    [Fact]
    public void Editar_recusa_reserva_de_hoje_e_de_outro_usuario()
    {
        Reservado(1, 2, 1, Hoje, 9, 10);
        var pagina = Listar("maria", 1);
        // Today's reservation is refused even for its owner.
        Clicar(pagina, () => pagina.Find("tbody tr"), duplo: true);
        EsperarToast("Não é possivel alterar reserva de hoje ou anterior");

        // These are added after the first render, and the date change reloads them. Row 0 is
        // reservation 2 (8h, user 1), which is refused and the address stays at the root; row 1 is
        // user 2's reservation 3, whose edit button opens it.
        Reservado(2, 1, 4, Amanha, 8, 9);
        Reservado(3, 2, 1, Amanha, 9, 10);
        Mudar(pagina, () => pagina.Find("input[type=date]"), Amanha.ToString("yyyy-MM-dd"));
        pagina.WaitForAssertion(() => Assert.Equal(2, Linhas(pagina).Count));
        Clicar(pagina, () => pagina.FindAll("tbody tr")[0], duplo: true);
        EsperarToast("Você só pode editar suas reservas.");
        Assert.Equal("http://localhost/", Endereco);

        Clicar(pagina, () => pagina.FindAll("tbody tr")[1].QuerySelector(".btn-warning"));
        EsperarEndereco("/editarReserva/3");
    }

    [Fact]
    public void Falha_ao_carregar_a_reserva_vira_um_toast()
    {
        Reservado(1, 2, 1, Hoje, 9, 10);
        // Only the fetch of reservation 1 fails, so the list still loads. The failure on
        // double-click becomes a toast, unlike the delete failure in the space tests, which
        // escapes the click.
        FalharQuando(r => r.RequestUri.AbsolutePath.EndsWith("/reserva/1"));
        var pagina = Listar("maria", 1);

        Clicar(pagina, () => pagina.Find("tbody tr"), duplo: true);

        EsperarToast("Falha ao carregar reserva. Tente novamente!");
    }

    [Fact]
    public void Admin_edita_reserva_de_outro_usuario()
    {
        Reservado(1, 2, 1, Amanha, 9, 10);
        Entrar("admin");
        var pagina = Render<ReservaPrincipal>();
        // The admin starts on today, which is empty; after moving to tomorrow, another user's
        // reservation opens for editing.
        pagina.WaitForAssertion(() => Assert.Contains("Reservas (0)", pagina.Markup));
        Mudar(pagina, () => pagina.Find("input[type=date]"), Amanha.ToString("yyyy-MM-dd"));

        pagina.WaitForAssertion(() => Assert.Single(Linhas(pagina)));
        Clicar(pagina, () => pagina.Find("tbody tr"), duplo: true);

        EsperarEndereco("/editarReserva/1");
    }

    [Fact]
    public void Exclui_da_lista()
    {
        Reservado(1, 2, 1, Hoje, 9, 10);
        var pagina = Listar("maria", 1);

        Clicar(pagina, () => pagina.Find("tbody .btn-danger"));
        // The modal names the reservation as id and space; after confirming, both the row and the
        // stored entry are gone.
        pagina.WaitForAssertion(() => Assert.Contains("1 - Sala Azul", pagina.Find(".modal-body").TextContent));
        Clicar(pagina, () => pagina.Find(".modal-footer .btn-danger"));

        EsperarToast("Reserva 1 excluída");
        pagina.WaitForAssertion(() => Assert.Empty(Linhas(pagina)));
        Assert.Empty(Banco.Reservas);
    }

    /// <summary>
    /// Matches the whole trimmed button text and takes the first match.
    /// </summary>
    private static IElement Botao(IRenderedComponent<ReservaEdicao> p, string texto)
        => p.FindAll("button").First(b => b.TextContent.Trim() == texto);

    /// <summary>
    /// The wizard hides inactive cards with display: none. Single fails if zero or two cards are
    /// visible, so this also checks that exactly one step shows.
    /// </summary>
    private static IElement Card(IRenderedComponent<ReservaEdicao> p)
        => p.FindAll(".card-group > .card").Single(c => !c.GetAttribute("style").Contains("display: none"));

    /// <summary>
    /// Reads the step title from the first card header h6 in the markup.
    /// </summary>
    private static string Passo(IRenderedComponent<ReservaEdicao> p) => p.Find(".card-header h6").TextContent;

    private static void Avancar(IRenderedComponent<ReservaEdicao> p, string proximoPasso)
    {
        // Waits for Avançar to become enabled, then clicks it and waits for the next step's title.
        p.WaitForAssertion(() => Assert.False(Botao(p, "Avançar").HasAttribute("disabled")));
        Clicar(p, () => Botao(p, "Avançar"));
        p.WaitForAssertion(() => Assert.Equal(proximoPasso, Passo(p)));
    }

    /// <summary>
    /// Modal index 0 lists spaces, 1 parking spaces and 2 reservations. It waits until the name is
    /// listed, then double-clicks its row.
    /// </summary>
    private static void Escolher(IRenderedComponent<ReservaEdicao> p, int modal, string nome)
    {
        p.WaitForAssertion(() => Assert.Contains(nome, p.Find("#modais").Children[modal].QuerySelector("tbody").TextContent));
        Clicar(p, () => p.Find("#modais").Children[modal].QuerySelectorAll("tbody tr").First(tr => tr.TextContent.Contains(nome)), duplo: true);
    }

    /// <summary>
    /// The toast is either the success text or one of the API's validation messages.
    /// </summary>
    private void Verificar(IRenderedComponent<ReservaEdicao> p, string resposta)
    {
        Clicar(p, () => Card(p).QuerySelectorAll("button").First(b => b.TextContent == "Verificar Disponibilidade"));
        EsperarToast(resposta);
    }

    /// <summary>
    /// With a null space (an edit) the loaded space is kept. A new reservation gets tomorrow's
    /// date, while an edit keeps its stored date. It ends on step 3.
    /// </summary>
    private IRenderedComponent<ReservaEdicao> AteOPasso3(string login, string espaco, long id = 0)
    {
        Entrar(login);
        var p = Render<ReservaEdicao>(ps => ps.Add(x => x.Id, id));
        p.WaitForAssertion(() => Botao(p, "Iniciar"));
        Clicar(p, () => Botao(p, "Iniciar"));
        p.WaitForAssertion(() => Assert.Equal("Selecione o Espaço", Passo(p)));
        if (espaco != null)
            Escolher(p, 0, espaco);
        p.WaitForAssertion(() => Assert.Contains("Alterar Espaço", Card(p).TextContent));
        Avancar(p, "Selecione a Data");
        if (id == 0)
            Mudar(p, () => p.Find("input[type=date]"), Amanha.ToString("yyyy-MM-dd"));
        Avancar(p, "Escolha a Hora / Periodo");
        return p;
    }

    private IRenderedComponent<ReservaEdicao> AteOEstacionamento()
    {
        // Estação 12 is a workstation, so its period is forced and only the morning box is ticked.
        // Vaga 7 is then picked from modal 1 as parking.
        var p = AteOPasso3("maria", "Estação 12");
        Mudar(p, () => p.Find("#periodoManha"), true);
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Reservar Estacionamento");

        Mudar(p, () => p.Find("#usaEstacionamento"), true);
        Escolher(p, 1, "Vaga 7");
        p.WaitForAssertion(() => Assert.Contains("Alterar Estacionamento", Card(p).TextContent));
        return p;
    }

    private void Reservar(IRenderedComponent<ReservaEdicao> p)
    {
        // Waits for both the success toast and the "Ir para Reservas" button that follows it.
        Clicar(p, () => Botao(p, "Reservar"));
        EsperarToast("Reserva realizada com sucesso!");
        p.WaitForAssertion(() => Botao(p, "Ir para Reservas"));
    }

    [Fact]
    public void Data_passada_e_recusada_no_passo_2()
    {
        Entrar("maria");
        var p = Render<ReservaEdicao>(ps => ps.Add(x => x.Id, 0));
        p.WaitForAssertion(() => Botao(p, "Iniciar"));
        Clicar(p, () => Botao(p, "Iniciar"));
        Escolher(p, 0, "Sala Azul");
        Avancar(p, "Selecione a Data");

        // Yesterday is refused with a toast, and Avançar stays disabled.
        Mudar(p, () => p.Find("input[type=date]"), Hoje.AddDays(-1).ToString("yyyy-MM-dd"));

        EsperarToast("Data deve ser maior ou no mínimo hoje.");
        Assert.True(Botao(p, "Avançar").HasAttribute("disabled"));
    }

    [Fact]
    public void Sala_de_reuniao_por_horario()
    {
        var p = AteOPasso3("maria", "Sala Azul");
        // The room is booked 09:00 to 11:00 with nothing else stored, so it is valid. It is saved
        // as user 2, space 1, tomorrow, hours 9 and 11.
        Mudar(p, () => p.FindAll("input[type=time]")[0], "09:00:00");
        Mudar(p, () => p.FindAll("input[type=time]")[1], "11:00:00");
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Reservar Estacionamento");
        Avancar(p, "Resumo");
        Assert.Contains("Sala Azul", Card(p).TextContent);

        Reservar(p);

        var reserva = Banco.Reservas.Single();
        Assert.Equal((2L, 1L, Amanha, 9, 11), (reserva.UsuarioId, reserva.EspacoId, reserva.Data, reserva.HoraInicio.Hour, reserva.HoraFim.Hour));
    }

    [Fact]
    public void Sala_de_reuniao_por_periodo_mostra_as_reservas_e_o_conflito()
    {
        // Sala Azul is held 8 to 12 tomorrow. The morning (8 to 12) overlaps because 8 < 12 and 8
        // < 12. The afternoon (13 to 18) passes because 13 < 12 fails, and it is saved as Periodo
        // 2, 13h to 18h.
        Reservado(1, 1, 1, Amanha, 8, 12);
        var p = AteOPasso3("maria", "Sala Azul");

        Clicar(p, () => Card(p).QuerySelectorAll("button").First(b => b.TextContent.Contains("Mostrar Reservas")));
        p.WaitForAssertion(() => Assert.Contains("Reservas (1)", p.Find("#modais").Children[2].TextContent));

        Mudar(p, () => p.Find("#autorizado"), true);
        Mudar(p, () => p.Find("#periodoManha"), true);
        Verificar(p, "Já existe reserva para esse espaço nesse horário");
        Assert.True(Botao(p, "Avançar").HasAttribute("disabled"));

        Mudar(p, () => p.Find("#periodoManha"), false);
        Mudar(p, () => p.Find("#periodoTarde"), true);
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Reservar Estacionamento");
        Avancar(p, "Resumo");
        Reservar(p);

        var reserva = Banco.Reservas.Last();
        Assert.Equal((true, 2, 13, 18), (reserva.PorPeriodo, reserva.Periodo, reserva.HoraInicio.Hour, reserva.HoraFim.Hour));
    }

    [Fact]
    public void Estacao_de_trabalho_com_estacionamento()
    {
        // Auditório holds Vaga 7 (space 3) as parking in period 2, so modal 2 lists it under that
        // parking space. An afternoon parking period clashes with the same period. Morning, period
        // 1, passes because neither period is 3. The save stores workstation 2, parking 3, parking
        // period 1 and Periodo 1.
        Reservado(1, 1, 4, Amanha, 8, 12, 3, 2);
        var p = AteOEstacionamento();
        Clicar(p, () => Card(p).QuerySelectorAll("button").First(b => b.TextContent.Contains("Estacionamentos Reservados")));
        p.WaitForAssertion(() => Assert.Contains("Auditório", p.Find("#modais").Children[2].TextContent));
        Mudar(p, () => p.Find("#periodoTardeEstacionamento"), true);
        Verificar(p, "Estacionamento já reservado nesse período");
        Mudar(p, () => p.Find("#periodoTardeEstacionamento"), false);
        Mudar(p, () => p.Find("#periodoManhaEstacionamento"), true);
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Resumo");
        Assert.Contains("Estacionamento: Manhã", Card(p).TextContent);

        Reservar(p);

        var reserva = Banco.Reservas.Last();
        Assert.Equal((2L, true, 3L, 1, 1), (reserva.EspacoId, reserva.UsaEstacionamento, reserva.EstacionamentoId, reserva.PeriodoEstacionamento, reserva.Periodo));
    }

    [Fact]
    public void Desmarcar_um_periodo_do_estacionamento_deixa_o_outro()
    {
        // Ticking both parking boxes and unticking morning leaves afternoon rather than none. The
        // reverse, after going back, leaves morning.
        var p = AteOEstacionamento();
        Mudar(p, () => p.Find("#periodoManhaEstacionamento"), true);
        Mudar(p, () => p.Find("#periodoTardeEstacionamento"), true);
        Mudar(p, () => p.Find("#periodoManhaEstacionamento"), false);
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Resumo");
        Assert.Contains("Estacionamento: Tarde", Card(p).TextContent);

        Clicar(p, () => Botao(p, "Voltar"));
        p.WaitForAssertion(() => Assert.Equal("Reservar Estacionamento", Passo(p)));
        Mudar(p, () => p.Find("#periodoManhaEstacionamento"), true);
        Mudar(p, () => p.Find("#periodoTardeEstacionamento"), false);
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Resumo");
        Assert.Contains("Estacionamento: Manhã", Card(p).TextContent);
    }

    [Fact]
    public void Trocar_o_espaco_pede_nova_verificacao()
    {
        // Auditório is held 9 to 11 tomorrow by user 1. After a valid check for Sala Azul at those
        // hours, going back to choose Auditório disables Avançar again, and the new check hits the
        // overlap 9 < 11 and 9 < 11.
        Reservado(1, 1, 4, Amanha, 9, 11);
        var p = AteOPasso3("maria", "Sala Azul");
        Mudar(p, () => p.FindAll("input[type=time]")[0], "09:00:00");
        Mudar(p, () => p.FindAll("input[type=time]")[1], "11:00:00");
        Verificar(p, "A reserva está válida!");

        Clicar(p, () => Botao(p, "Voltar"));
        Clicar(p, () => Botao(p, "Voltar"));
        Escolher(p, 0, "Auditório");
        Avancar(p, "Selecione a Data");
        Avancar(p, "Escolha a Hora / Periodo");

        Assert.True(Botao(p, "Avançar").HasAttribute("disabled"));
        Verificar(p, "Já existe reserva para esse espaço nesse horário");
    }

    [Fact]
    public void Vaga_de_estacionamento_pula_o_passo_4()
    {
        // With the parking space itself chosen as the space, Avançar from step 3 goes straight to
        // Resumo, and Voltar returns to step 3.
        var p = AteOPasso3("maria", "Vaga 7");
        Mudar(p, () => p.Find("#periodoTarde"), true);
        Verificar(p, "A reserva está válida!");

        Avancar(p, "Resumo");
        Clicar(p, () => Botao(p, "Voltar"));
        p.WaitForAssertion(() => Assert.Equal("Escolha a Hora / Periodo", Passo(p)));
        Avancar(p, "Resumo");
        Reservar(p);

        Assert.Equal(3, Banco.Reservas.Single().EspacoId);
    }

    [Fact]
    public void Edita_a_propria_reserva()
    {
        Reservado(7, 2, 2, Amanha, 8, 12);
        // The helper always writes Periodo 3 and leaves PorPeriodo false, so the stored object is
        // changed here into a morning-period booking.
        Banco.Reservas[0].PorPeriodo = true;
        Banco.Reservas[0].Periodo = 1;
        var p = AteOPasso3("maria", null, 7);
        Assert.True(p.Find("#periodoManha").HasAttribute("checked"));

        // Ticking afternoon adds to the checked morning, so the edit saves Periodo 3 from 8h to
        // 18h under the same Id 7.
        Mudar(p, () => p.Find("#periodoTarde"), true);
        Verificar(p, "A reserva está válida!");
        Avancar(p, "Reservar Estacionamento");
        Avancar(p, "Resumo");
        Reservar(p);

        var reserva = Banco.Reservas.Single();
        Assert.Equal((7L, 3, 8, 18), (reserva.Id, reserva.Periodo, reserva.HoraInicio.Hour, reserva.HoraFim.Hour));
    }
}
