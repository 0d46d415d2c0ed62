/*
 * Renders the user list and edit pages as different signed-in users and checks counting,
 * filtering, editing, deletion and the access rules against the rows in Banco. Inputs go through
 * Mudar, Clicar and Enviar, and results are awaited with WaitForAssertion because the pages load
 * data asynchronously. The last test uses separate Sessao instances sharing Api, so an
 * authorization granted in the admin's session is seen when joao signs in again.
 */
using Bunit;
using JalvaNia.Web.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace JalvaNia.Web.Tests;

public class UsuariosPaginasTests : ContextoTeste
{
    /// <summary>
    /// Reads the first cell of every body row, keeping the table's order.
    /// </summary>
    private static List<string> Nomes(IRenderedComponent<UsuarioPrincipal> pagina)
        => pagina.FindAll("tbody tr td:nth-of-type(1)").Select(td => td.TextContent).ToList();

    [Fact]
    public void Admin_ve_a_lista_com_a_contagem()
    {
        Entrar("admin");

        var pagina = Render<UsuarioPrincipal>();

        // The header shows the number of users, two in the seeded data.
        pagina.WaitForAssertion(() => Assert.Contains("Usuarios (2)", pagina.Find("h3").TextContent));
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin", "maria" }, Nomes(pagina)));
    }

    [Fact]
    public void Filtros_por_texto_status_e_admin()
    {
        // Autorizado and Admin stay false for joao, which is why he alone matches NaoAutorizado
        // and appears among Normal users.
        Banco.Usuarios.Add(new SpacesApi.Usuario { Id = 3, IdAuth = "joao", Nome = "joao", Email = "joao@example.com", Empresa = "ACME", Torre = "C" });
        Entrar("admin");
        var pagina = Render<UsuarioPrincipal>();
        pagina.WaitForAssertion(() => Assert.Equal(3, Nomes(pagina).Count));

        // Lowercase acme still finds the company ACME, so the text filter ignores case.
        Mudar(pagina, () => pagina.Find("input"), "acme", digitando: true);
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "joao" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.Find("input"), "torre-que-nao-existe", digitando: true);
        pagina.WaitForAssertion(() => Assert.Empty(Nomes(pagina)));
        Mudar(pagina, () => pagina.Find("input"), "", digitando: true);

        Mudar(pagina, () => pagina.FindAll("select")[0], "NaoAutorizado");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "joao" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.FindAll("select")[0], "Autorizado");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin", "maria" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.FindAll("select")[0], "Todos");

        Mudar(pagina, () => pagina.FindAll("select")[1], "Admin");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin" }, Nomes(pagina)));
        Mudar(pagina, () => pagina.FindAll("select")[1], "Normal");
        // The expected order maria then joao follows their Ids.
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "maria", "joao" }, Nomes(pagina)));
    }

    [Fact]
    public void Quem_nao_e_admin_volta_ao_inicio()
    {
        Entrar("maria");

        // Navigating first lets the redirect back to the root be observed.
        Servico<NavigationManager>().NavigateTo("/usuarios");
        Render<UsuarioPrincipal>();
        EsperarToast("você não tem permissão para acessar essa pagina");
        EsperarEndereco("localhost/");

        Servico<NavigationManager>().NavigateTo("/editarUsuario/1");
        Render<UsuarioEdicao>(p => p.Add(x => x.Id, 1));
        EsperarEndereco("localhost/");
    }

    [Fact]
    public void Admin_edita_um_usuario()
    {
        Entrar("admin");
        var lista = Render<UsuarioPrincipal>();
        lista.WaitForAssertion(() => Assert.Equal(2, lista.FindAll("tbody tr").Count));
        // A double click on the second row, maria, opens the edit route for Id 2.
        Clicar(lista, () => lista.FindAll("tbody tr")[1], duplo: true);
        lista.WaitForAssertion(() => Assert.EndsWith("/editarUsuario/2", Endereco));

        var pagina = Render<UsuarioEdicao>(p => p.Add(x => x.Id, 2));
        // Input 1 holds the name; inputs 2 and 3 hold company and tower, as the stored values
        // checked below confirm.
        pagina.WaitForAssertion(() => Assert.Equal("maria", pagina.FindAll("input")[1].GetAttribute("value")));
        Mudar(pagina, () => pagina.FindAll("input")[1], "Maria Souza");
        Mudar(pagina, () => pagina.FindAll("input")[2], "ACME");
        Mudar(pagina, () => pagina.FindAll("input")[3], "D");
        Mudar(pagina, () => pagina.Find("#autorizado"), false);
        Mudar(pagina, () => pagina.Find("#admin"), true);
        Enviar(pagina);

        EsperarToast("Usuário atualizado com sucesso!!");
        var maria = Banco.Usuarios.Single(u => u.Id == 2);
        Assert.Equal(("Maria Souza", "ACME", "D", false, true), (maria.Nome, maria.Empresa, maria.Torre, maria.Autorizado, maria.Admin));

        // A fresh render of the list reads the updated name back from the API.
        var listaDepois = Render<UsuarioPrincipal>();
        listaDepois.WaitForAssertion(() => Assert.Contains("Maria Souza", listaDepois.Markup));
    }

    [Fact]
    public void Admin_exclui_um_usuario()
    {
        Entrar("admin");
        var pagina = Render<UsuarioPrincipal>();
        pagina.WaitForAssertion(() => Assert.Equal(2, Nomes(pagina).Count));
        // The delete button in maria's row opens a confirmation modal showing her email; the real
        // delete runs from the modal footer.
        Clicar(pagina, () => pagina.FindAll("tbody tr")[1].QuerySelector(".btn-danger"));

        pagina.WaitForAssertion(() => Assert.Contains("maria@example.com", pagina.Find(".modal-body").TextContent));
        Clicar(pagina, () => pagina.Find(".modal-footer .btn-danger"));

        EsperarToast("Usuário 2 excluído");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin" }, Nomes(pagina)));
        // After confirming, the modal is hidden by style instead of being removed.
        Assert.Contains("display: none", pagina.Find(".modal").GetAttribute("style"));
    }

    [Fact]
    public void Usuario_autorizado_pelo_admin_passa_a_reservar()
    {
        // joao's first sign-in creates his row unauthorized, so the reservations page sends him
        // back to the root; his Id can only be read after this.
        using (var joao = new Sessao(Api))
        {
            joao.Entrar("joao");
            joao.Services.GetRequiredService<NavigationManager>().NavigateTo("/reservas");
            joao.Render<ReservaPrincipal>();
            joao.EsperarToast("Você não está autorizado");
            joao.EsperarEndereco("localhost/");
        }
        var id = Banco.Usuarios.Single(u => u.IdAuth == "joao").Id;

        Entrar("admin");
        var pagina = Render<UsuarioEdicao>(p => p.Add(x => x.Id, id));
        pagina.WaitForAssertion(() => Assert.Equal("joao", pagina.FindAll("input")[1].GetAttribute("value")));
        Mudar(pagina, () => pagina.Find("#autorizado"), true);
        Enviar(pagina);
        EsperarToast("Usuário atualizado com sucesso!!");

        // A new session is needed because the first one was disposed, and it must load joao's now
        // authorized record.
        using var joaoDepois = new Sessao(Api);
        joaoDepois.Entrar("joao");
        var reserva = joaoDepois.Render<ReservaEdicao>(p => p.Add(x => x.Id, 0));
        // The Iniciar button and the space selection step after it show joao can now start a
        // reservation.
        reserva.WaitForAssertion(() => Assert.Single(reserva.FindAll("button"), b => b.TextContent == "Iniciar"));
        Clicar(reserva, () => reserva.FindAll("button").Single(b => b.TextContent == "Iniciar"));
        reserva.WaitForAssertion(() => Assert.Equal("Selecione o Espaço", reserva.Find(".card-header h6").TextContent));
    }
}
