/*
 * Drives the space list and edit pages with bUnit against the in-memory API, logging in as an
 * admin or a non-admin and checking both the markup and the stored Banco afterwards. A test clicks
 * on the list, asserts the address the click led to, then renders EspacoEdicao itself with the
 * matching Id. The seed holds five spaces shown in Id order, so a row index plus one is that
 * space's Id.
 */
using Bunit;
using JalvaNia.Web.Components;
using JalvaNia.Web.Pages;
using Microsoft.AspNetCore.Components;

namespace JalvaNia.Web.Tests;

public class EspacosPaginasTests : ContextoTeste
{
    /// <summary>
    /// Reads the first cell of each body row, the name, both to count rows and to compare filtered
    /// names in order.
    /// </summary>
    private static List<string> Nomes(IRenderedComponent<EspacoPrincipal> pagina)
        => pagina.FindAll("tbody tr td:nth-of-type(1)").Select(td => td.TextContent).ToList();

    /// <summary>
    /// Waits until all five seeded spaces are listed, so every filter check starts from a fully
    /// loaded list.
    /// </summary>
    private IRenderedComponent<EspacoPrincipal> Listar(string login)
    {
        Entrar(login);
        var pagina = Render<EspacoPrincipal>();
        pagina.WaitForAssertion(() => Assert.Equal(5, Nomes(pagina).Count));
        return pagina;
    }

    [Fact]
    public void Filtros_por_texto_tipo_e_capacidade()
    {
        var pagina = Listar("admin");
        Assert.Contains("Espaços (5)", pagina.Find("h4").TextContent);

        // The uppercase text leaves only Sala Azul and Sala Verde. Clearing the box before the
        // next filter means each filter is checked on its own.
        Mudar(pagina, () => pagina.Find("input.col"), "REUNIÃO", digitando: true);
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "Sala Azul", "Sala Verde" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.Find("input.col"), "", digitando: true);

        // Select values are the enum names; Estacao and Estacionamento each leave a single space.
        Mudar(pagina, () => pagina.Find("select"), "Estacao");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "Estação 12" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.Find("select"), "Estacionamento");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "Vaga 7" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.Find("select"), "Todos");

        // Capacity 8 keeps two spaces and the heading count drops from 5 to 2 with them; emptying
        // the box brings all five back.
        Mudar(pagina, () => pagina.Find("input[type=number]"), "8", digitando: true);
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "Sala Azul", "Auditório" }, Nomes(pagina)));
        Assert.Contains("Espaços (2)", pagina.Find("h4").TextContent);
        Mudar(pagina, () => pagina.Find("input[type=number]"), "", digitando: true);
        pagina.WaitForAssertion(() => Assert.Equal(5, Nomes(pagina).Count));
    }

    [Fact]
    public void Admin_cria_um_espaco()
    {
        var lista = Listar("admin");
        Clicar(lista, () => lista.Find("button.btn-success"));
        // The create button leads to Id 0, which EspacoEdicao treats as a new space.
        lista.WaitForAssertion(() => Assert.EndsWith("/editarEspaco/0", Endereco));

        var pagina = Render<EspacoEdicao>(p => p.Add(x => x.Id, 0));
        pagina.WaitForAssertion(() => pagina.Find("form"));
        // The inputs are taken by position: 0 name, 1 description, 2 capacity.
        Mudar(pagina, () => pagina.FindAll("input")[0], "Sala Laranja");
        Mudar(pagina, () => pagina.FindAll("input")[1], "Nova");
        Mudar(pagina, () => pagina.FindAll("input")[2], "5");
        Mudar(pagina, () => pagina.Find("select"), "SalaTreinamento");
        Mudar(pagina, () => pagina.Find("#disponivel"), true);
        Enviar(pagina);

        EsperarToast("Espaço salvo com sucesso!!");
        var criado = Banco.Espacos.Single(e => e.Nome == "Sala Laranja");
        // Id 6 is one above the highest seeded Id, 5, and SalaTreinamento is stored as TipoEspaco
        // 4.
        Assert.Equal((6L, 5, 4, true), (criado.Id, criado.Capacidade, criado.TipoEspaco, criado.Disponivel));
    }

    [Fact]
    public void Admin_edita_um_espaco()
    {
        var lista = Listar("admin");
        // Row 3 is Auditório, Id 4; the form first shows its stored values, and then only the
        // capacity changes.
        Clicar(lista, () => lista.FindAll("tbody tr")[3].QuerySelector(".btn-warning"));
        lista.WaitForAssertion(() => Assert.EndsWith("/editarEspaco/4", Endereco));

        var pagina = Render<EspacoEdicao>(p => p.Add(x => x.Id, 4));
        pagina.WaitForAssertion(() => Assert.Equal("Auditório", pagina.Find("input").GetAttribute("value")));
        Assert.Equal("SalaTreinamento", pagina.Find("select").GetAttribute("value"));
        Mudar(pagina, () => pagina.FindAll("input")[2], "50");
        Enviar(pagina);

        EsperarToast("Espaço salvo com sucesso!!");
        Assert.Equal(50, Banco.Espacos.Single(e => e.Id == 4).Capacidade);
    }

    [Fact]
    public void Admin_exclui_um_espaco()
    {
        var pagina = Listar("admin");
        // Row 4 is Sala Verde, Id 5. Deleting it waits for the modal confirmation, and the toast
        // shows the API's own message text.
        Clicar(pagina, () => pagina.FindAll("tbody tr")[4].QuerySelector(".btn-danger"));
        pagina.WaitForAssertion(() => Assert.Contains("Sala Verde", pagina.Find(".modal-body").TextContent));

        Clicar(pagina, () => pagina.Find(".modal-footer .btn-danger"));

        EsperarToast("Espaço 5 excluído");
        pagina.WaitForAssertion(() => Assert.Equal(4, Nomes(pagina).Count));
        Assert.EndsWith("/espacos", Endereco);
        Assert.DoesNotContain(Banco.Espacos, e => e.Id == 5);
    }

    [Fact]
    public void Falha_ao_excluir_chega_ao_clique()
    {
        // Every DELETE fails here. The exception escapes the confirm click rather than becoming a
        // toast, and the list keeps all five rows.
        FalharQuando(r => r.Method == HttpMethod.Delete);
        var pagina = Listar("admin");
        Clicar(pagina, () => pagina.FindAll("tbody tr")[4].QuerySelector(".btn-danger"));

        Assert.Throws<HttpRequestException>(() => Clicar(pagina, () => pagina.Find(".modal-footer .btn-danger")));
        Assert.Equal(5, Nomes(pagina).Count);
    }

    [Fact]
    public void Nome_vazio_ou_capacidade_zero_nao_salvam()
    {
        Entrar("admin");
        var pagina = Render<EspacoEdicao>(p => p.Add(x => x.Id, 1));
        pagina.WaitForAssertion(() => Assert.Equal("Sala Azul", pagina.Find("input").GetAttribute("value")));

        // An empty name and zero capacity stop the submit at form validation: both messages appear
        // in that order, and the stored space keeps its name and capacity 8.
        Mudar(pagina, () => pagina.FindAll("input")[0], "");
        Mudar(pagina, () => pagina.FindAll("input")[2], "0");
        Enviar(pagina);

        pagina.WaitForAssertion(() => Assert.Equal(new[] { "É necessário informar o nome do Espaço", "A capacidade deve ser no minimo um." },
            pagina.FindAll(".validation-message").Select(m => m.TextContent)));
        Assert.Equal(("Sala Azul", 8), (Banco.Espacos[0].Nome, Banco.Espacos[0].Capacidade));
    }

    [Fact]
    public void Quem_nao_e_admin_ve_a_lista_sem_acoes_e_nao_edita()
    {
        // A non-admin gets the list without the action column or any buttons. Opening the edit
        // page directly lands them on the root with the permission toast.
        var pagina = Listar("maria");
        Assert.DoesNotContain("Ação", pagina.Find("thead").TextContent);
        Assert.Empty(pagina.FindAll("table button"));
        Assert.DoesNotContain("Criar Novo Espaço", pagina.Markup);

        Servico<NavigationManager>().NavigateTo("/editarEspaco/1");
        Render<EspacoEdicao>(p => p.Add(x => x.Id, 1));
        EsperarEndereco("localhost/");
        EsperarToast("você não tem permissão para acessar essa pagina");
    }
}
