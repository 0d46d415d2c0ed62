/*
 * Unit-tests the client-side reservation rules without rendering. It covers how DefinirEspaco and
 * DefinirPeriodo fill a Reserva, the selection flags and label derived from it, enum display
 * names, a step's badge class and the Ordene sort helper.
 */
using JalvaNia.Web.Extensions;
using JalvaNia.Web.Models;
using JalvaNia.Web.ObjectValue;

namespace JalvaNia.Web.Tests;

public class RegrasTests
{
    [Theory]
    [InlineData(TipoEspaco.Operacao, true)]
    [InlineData(TipoEspaco.Estacionamento, true)]
    [InlineData(TipoEspaco.SalaReuniao, false)]
    [InlineData(TipoEspaco.SalaTreinamento, false)]
    public void DefinirEspaco_forca_periodo_para_estacao_e_estacionamento(TipoEspaco tipo, bool porPeriodo)
    {
        // Each case starts with the opposite flag, which proves DefinirEspaco writes PorPeriodo
        // both ways: it sets it for workstations and parking and clears it for rooms.
        var reserva = new Reserva { PorPeriodo = !porPeriodo };

        reserva.DefinirEspaco(new Espaco { Id = 7, TipoEspaco = tipo });

        Assert.Equal(7, reserva.EspacoId);
        Assert.Equal(porPeriodo, reserva.PorPeriodo);
    }

    [Theory]
    [InlineData(Periodo.Manha, 8, 12)]
    [InlineData(Periodo.Tarde, 13, 18)]
    [InlineData(Periodo.Ambos, 8, 18)]
    public void DefinirPeriodo_poe_as_horas_do_periodo_no_dia_da_reserva(Periodo periodo, int inicio, int fim)
    {
        // The hours are placed on the reservation's own Data rather than today, so each expected
        // value is that day at the given hour with zero minutes.
        var reserva = new Reserva { Data = new DateTime(2030, 3, 5) };

        reserva.DefinirPeriodo(periodo);

        Assert.Equal(new DateTime(2030, 3, 5, inicio, 0, 0), reserva.HoraInicio);
        Assert.Equal(new DateTime(2030, 3, 5, fim, 0, 0), reserva.HoraFim);
    }

    [Fact]
    public void Selecao_e_descricao_dependem_do_espaco()
    {
        var reserva = new Reserva();
        Assert.False(reserva.EspacoEstaSelecionado);

        reserva.DefinirEspaco(new Espaco { Id = 1, TipoEspaco = TipoEspaco.SalaReuniao });
        Assert.True(reserva.EspacoEstaSelecionado);
        // After a meeting room the label reads Periodo even though the theory above shows
        // PorPeriodo cleared, so the label does not follow the flag alone. After a workstation the
        // choice is locked, and clearing PorPeriodo turns the label into Horário.
        Assert.True(reserva.PossoEscolherPeriodoOuHorario);
        Assert.Equal("Periodo", reserva.DescricaoPeriodoOuHorario);

        reserva.DefinirEspaco(new Espaco { Id = 2, TipoEspaco = TipoEspaco.Operacao });
        Assert.False(reserva.PossoEscolherPeriodoOuHorario);
        Assert.Equal("Periodo", reserva.DescricaoPeriodoOuHorario);

        reserva.PorPeriodo = false;
        Assert.Equal("Horário", reserva.DescricaoPeriodoOuHorario);

        // Only Espaco is cleared while EspacoId keeps 2, so selection depends on the Espaco
        // object. The label then becomes the unaccented Horario.
        reserva.Espaco = null;
        Assert.False(reserva.EspacoEstaSelecionado);
        Assert.False(reserva.PossoEscolherPeriodoOuHorario);
        Assert.Equal("Horario", reserva.DescricaoPeriodoOuHorario);
    }

    [Fact]
    public void ObterNome_da_os_rotulos_e_vazio_fora_do_enum()
    {
        Assert.Equal("Estação de Trabalho", TipoEspaco.Operacao.ObterNome());
        Assert.Equal("Treinamento", TipoEspaco.SalaTreinamento.ObterNome());
        // Values outside the enums, 9 and 0, give an empty name instead of throwing.
        Assert.Equal("", ((TipoEspaco)9).ObterNome());
        Assert.Equal("Dia", Periodo.Ambos.ObterNome());
        Assert.Equal("Manhã", Periodo.Manha.ObterNome());
        Assert.Equal("", ((Periodo)0).ObterNome());
    }

    [Theory]
    [InlineData(PassoStatus.NaoValidado, "secondary")]
    [InlineData(PassoStatus.EmValidacao, "warning")]
    [InlineData(PassoStatus.Valido, "success")]
    [InlineData(PassoStatus.Invalido, "danger")]
    [InlineData((PassoStatus)0, "primary")]
    public void CssBage_segue_o_status(PassoStatus status, string cor)
    {
        Assert.Equal("badge rounded-pill bg-" + cor, new Passo(1, status).CssBage);
    }

    [Fact]
    public void Ordene_ordena_nos_dois_sentidos()
    {
        var numeros = new[] { 3, 1, 2 };

        // Ordene sorts ascending by the key by default and descending when the second argument is
        // true.
        Assert.Equal(new[] { 1, 2, 3 }, numeros.Ordene(x => x));
        Assert.Equal(new[] { 3, 2, 1 }, numeros.Ordene(x => x, true));
    }
}
