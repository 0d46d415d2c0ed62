/*
 * Client for the API's "espaco" resource, built on ApiService. Each method gets an authenticated
 * client, calls one endpoint and unwraps the response through the base class, which already toasts
 * any API errors. InsereOuAtualiza chooses between create and update by Id. Excluir shows the
 * API's message and returns to the list page.
 */
using Blazored.Toast.Services;
using JalvaNia.Web.Models;
using JalvaNia.Web.OAuth0.Services;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace JalvaNia.Web.Services
{
    public class EspacoService : ApiService
    {
        private readonly NavigationManager _navManager;
        public EspacoService(HttpClient httpClient, OAuth0Service auth, IToastService toastService, NavigationManager navManager, IConfiguration configuration) : base(httpClient, auth, toastService, configuration)
        {
            _navManager = navManager;
        }

        public async Task<Espaco> ObterEspacoPorId(long id) 
        {
            var response = await (await HttpClient()).GetAsync($"{BaseUrlApiVersion}/Espaco/{id}");

            return await DesserializeObjeto<Espaco>(response);
        }

        public async Task<IEnumerable<Espaco>> ObterTodos()
        {
            var response = await (await HttpClient()).GetAsync($"{BaseUrlApiVersion}/espaco");

            return await DesserializeObjeto<IEnumerable<Espaco>>(response);
        }

        public async Task<Espaco> InsereOuAtualiza(Espaco espaco)
        {
            var client = await HttpClient();

            // An Id of zero or less marks a new record: Id 0 goes out as a POST, while Id 5 falls
            // through to the PUT below.
            if (espaco.Id <= 0)
            {
                var response = await client.PostAsync($"{BaseUrlApiVersion}/espaco", ObterStringContent(espaco));
                return await DesserializeObjeto<Espaco>(response);
            }
                

            var responseUpdate = await client.PutAsync($"{BaseUrlApiVersion}/espaco", ObterStringContent(espaco));

            // After a successful PUT the record is fetched again by Id. On failure the caller's
            // object comes back unchanged, and since this response is not passed to the base
            // class, no error toast is shown.
            if (responseUpdate.IsSuccessStatusCode)
                return await ObterEspacoPorId(espaco.Id);
            else
                return espaco;


        }

        public async Task Excluir(long espacoId) 
        {
            var client = await HttpClient();

            // The Id travels in the query string rather than in the path.
            var response = await client.DeleteAsync($"{BaseUrlApiVersion}/espaco?id={espacoId}");

            var resposta = await ObterMensagemRespostaApi(response);

            // A non-empty message counts as success. A failure, or a success with null Data, gives
            // "" and leaves the user on the current page.
            if (!string.IsNullOrEmpty(resposta))
            {
                NotificarSucesso(resposta);
                _navManager.NavigateTo("/espacos");
            }
        }
    }
}
