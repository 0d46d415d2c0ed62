using Bunit;
using JalvaNia.Web.Pages;
using Microsoft.AspNetCore.Components;

namespace JalvaNia.Web.Tests;

public class UsuariosPaginasTests : ContextoTeste
{
    private static List<string> Nomes(IRenderedComponent<UsuarioPrincipal> pagina)
        => pagina.FindAll("tbody tr td:nth-of-type(1)").Select(td => td.TextContent).ToList();

    [Fact]
    public void Admin_ve_a_lista_com_a_contagem()
    {
        Entrar("admin");

        var pagina = Render<UsuarioPrincipal>();

        pagina.WaitForAssertion(() => Assert.Contains("Usuarios (2)", pagina.Find("h3").TextContent));
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin", "maria" }, Nomes(pagina)));
    }

    [Fact]
    public void Filtros_por_texto_status_e_admin()
    {
        Banco.Usuarios.Add(new SpacesApi.Usuario { Id = 3, IdAuth = "joao", Nome = "joao", Email = "joao@example.com", Empresa = "ACME", Torre = "C" });
        Entrar("admin");
        var pagina = Render<UsuarioPrincipal>();
        pagina.WaitForAssertion(() => Assert.Equal(3, Nomes(pagina).Count));

        pagina.Find("input").Input("acme");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "joao" }, Nomes(pagina)));
        pagina.Find("input").Input("torre-que-nao-existe");
        pagina.WaitForAssertion(() => Assert.Empty(Nomes(pagina)));
        pagina.Find("input").Input("");

        pagina.FindAll("select")[0].Change("NaoAutorizado");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "joao" }, Nomes(pagina)));
        pagina.FindAll("select")[0].Change("Autorizado");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin", "maria" }, Nomes(pagina)));
        pagina.FindAll("select")[0].Change("Todos");

        pagina.FindAll("select")[1].Change("Admin");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin" }, Nomes(pagina)));
        pagina.FindAll("select")[1].Change("Normal");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "maria", "joao" }, Nomes(pagina)));
    }

    [Fact]
    public void Quem_nao_e_admin_volta_ao_inicio()
    {
        Entrar("maria");

        Render<UsuarioPrincipal>();
        EsperarToast("você não tem permissão para acessar essa pagina");
        Assert.Equal("http://localhost/", Endereco);

        Servico<NavigationManager>().NavigateTo("/editarUsuario/1");
        var edicao = Render<UsuarioEdicao>(p => p.Add(x => x.Id, 1));
        edicao.WaitForAssertion(() => Assert.Equal("http://localhost/", Endereco));
    }

    [Fact]
    public void Admin_edita_um_usuario()
    {
        Entrar("admin");
        var lista = Render<UsuarioPrincipal>();
        lista.WaitForAssertion(() => lista.FindAll("tbody tr")[1].DoubleClick());
        lista.WaitForAssertion(() => Assert.EndsWith("/editarUsuario/2", Endereco));

        var pagina = Render<UsuarioEdicao>(p => p.Add(x => x.Id, 2));
        pagina.WaitForAssertion(() => Assert.Equal("maria", pagina.FindAll("input")[1].GetAttribute("value")));
        pagina.FindAll("input")[1].Change("Maria Souza");
        pagina.FindAll("input")[2].Change("ACME");
        pagina.FindAll("input")[3].Change("D");
        pagina.Find("#autorizado").Change(false);
        pagina.Find("#admin").Change(true);
        pagina.Find("form").Submit();

        EsperarToast("Usuário atualizado com sucesso!!");
        var maria = Banco.Usuarios.Single(u => u.Id == 2);
        Assert.Equal(("Maria Souza", "ACME", "D", false, true), (maria.Nome, maria.Empresa, maria.Torre, maria.Autorizado, maria.Admin));

        var listaDepois = Render<UsuarioPrincipal>();
        listaDepois.WaitForAssertion(() => Assert.Contains("Maria Souza", listaDepois.Markup));
    }

    [Fact]
    public void Admin_exclui_um_usuario()
    {
        Entrar("admin");
        var pagina = Render<UsuarioPrincipal>();
        pagina.WaitForAssertion(() => pagina.FindAll("tbody tr")[1].QuerySelector(".btn-danger").Click());

        pagina.WaitForAssertion(() => Assert.Contains("maria@example.com", pagina.Find(".modal-body").TextContent));
        pagina.Find(".modal-footer .btn-danger").Click();

        EsperarToast("Usuário 2 excluído");
        pagina.WaitForAssertion(() => Assert.Equal(new[] { "admin" }, Nomes(pagina)));
        Assert.Contains("display: none", pagina.Find(".modal").GetAttribute("style"));
    }

    [Fact]
    public void Usuario_autorizado_pelo_admin_passa_a_reservar()
    {
        using (var joao = new Sessao(Api))
        {
            joao.Entrar("joao");
            joao.Render<ReservaPrincipal>();
            joao.EsperarToast("Você não está autorizado");
        }
        var id = Banco.Usuarios.Single(u => u.IdAuth == "joao").Id;

        Entrar("admin");
        var pagina = Render<UsuarioEdicao>(p => p.Add(x => x.Id, id));
        pagina.WaitForAssertion(() => Assert.Equal("joao", pagina.FindAll("input")[1].GetAttribute("value")));
        pagina.Find("#autorizado").Change(true);
        pagina.Find("form").Submit();
        EsperarToast("Usuário atualizado com sucesso!!");

        using var joaoDepois = new Sessao(Api);
        joaoDepois.Entrar("joao");
        var reservas = joaoDepois.Render<ReservaPrincipal>();
        reservas.WaitForAssertion(() => Assert.Contains("Reservas (0)", reservas.Markup));
        Assert.DoesNotContain("Você não está autorizado", joaoDepois.Toasts.Markup);
        Assert.EndsWith("/", joaoDepois.Endereco);
    }
}
