/*
 * Client for the API's reservation endpoints, built on the shared ApiService helpers: each method
 * gets an HTTP client, calls a URL under BaseUrlApiVersion and deserializes the reply. Fetching
 * one reservation also loads its parking space through EspacoService, and validation, saving and
 * deletion raise success toasts.
 */
using System.Globalization;
using System.Net;
using Blazored.Toast.Services;
using JalvaNia.Web.Models;
using JalvaNia.Web.Models.ApiReponse;
using JalvaNia.Web.OAuth0.Services;

namespace JalvaNia.Web.Services;
public class ReservaService: ApiService {
    private readonly EspacoService _espacoService;

    public ReservaService(HttpClient httpClient, OAuth0Service auth, IToastService toastService, EspacoService espacoService, IConfiguration configuration) : base(httpClient, auth, toastService, configuration) {
        _espacoService = espacoService;
    }

    public async Task<Reserva> ObterReservaPorId(long id) {
        var client = await HttpClient();
        var response = await client.GetAsync($"{BaseUrlApiVersion}/reserva/{id}");
        var reserva = await DesserializeObjeto<Reserva>(response);
        // The parking space object is filled in only when the reservation uses parking and the
        // lookup finds it; otherwise Estacionamento stays as deserialized.
        if (reserva != null && reserva.UsaEstacionamento) {
            var espaco = await _espacoService.ObterEspacoPorId(reserva.EstacionamentoId);
            if (espaco != null) {
                    reserva.DefinirEstacionamento(espaco);
            }
        }

        return reserva;
    }

    public async Task<IEnumerable<Reserva>> ObterReservasPorDataEspaco(DateTime data, long espacoId) {
        var client = await HttpClient();

        // The date goes in the invariant culture's format, which the API reads, whatever the
        // current culture.
        var response = await client.GetAsync($"{BaseUrlApiVersion}/reserva/dia/espaco/{espacoId}?data={data.ToString(CultureInfo.InvariantCulture)}");
        return await DesserializeObjeto<IEnumerable<Reserva>>(response);
    }

    public async Task<IEnumerable<Reserva>> ObterReservasPorData(DateTime data) {
        var client = await HttpClient();

        // Same invariant-culture date format as the per-space query.
        var response = await client.GetAsync($"{BaseUrlApiVersion}/reserva/dia?data={data.ToString(CultureInfo.InvariantCulture)}");
        return await DesserializeObjeto<IEnumerable<Reserva>>(response);
    }

        public async Task<IEnumerable<Reserva>> ObterReservasUsuarioPorData(long usuarioId, DateTime data) {
        var client = await HttpClient();

        var response = await client.GetAsync($"{BaseUrlApiVersion}/reserva/usuario/{usuarioId}/dia?data={data.ToString(CultureInfo.InvariantCulture)}");
        return await DesserializeObjeto<IEnumerable<Reserva>>(response);
    }

    /// <summary>
    /// The success toast depends only on a non-null deserialized body, while the result is true
    /// only for status 200; any other code, including other 2xx ones, returns false.
    /// </summary>
    public async Task<bool> ReservaEhValida(Reserva reserva) {
        var client = await HttpClient();
        var response = await client.PostAsync(BaseUrlApiVersion + $"/reserva/validar",ObterStringContent(reserva));
        var result = await DesserializeObjeto<Reserva>(response);
        if(result is not null){
            NotificarSucesso($"A reserva está válida!");
        }
        if(response.StatusCode != HttpStatusCode.OK) {
            return false;
        }
        return true;
    }

    public async Task<Reserva> EfetivarReserva(Reserva reserva) {
        var client = await HttpClient();
        HttpResponseMessage response;
        // Id 0 means a new reservation, sent by POST; any other Id, including a negative one,
        // updates it by PUT.
        if(reserva.Id == 0){
            response = await client.PostAsync(BaseUrlApiVersion+$"/reserva",ObterStringContent(reserva));
        }else{
            response = await client.PutAsync(BaseUrlApiVersion+$"/reserva",ObterStringContent(reserva));
        }
        var resposta = await DesserializeObjeto<Reserva>(response);
        // A null deserialized reply means the save gave no reservation back, so null is returned
        // and no toast is shown.
        if(resposta is not null){
            NotificarSucesso($"Reserva realizada com sucesso!");
            return resposta;
        }
        return null;
    }
     public async Task Excluir(long reservaId) {
        var client = await HttpClient();
        var response = await client.DeleteAsync($"{BaseUrlApiVersion}/reserva?id={reservaId}");
        var result = await ObterMensagemRespostaApi(response); //Ao excluir, a api retorna a descrição da exclusão
        // A toast appears only when the API sent a non-empty message; nothing is returned either
        // way.
        if(!string.IsNullOrEmpty(result))
            NotificarSucesso(result);
    }
}
