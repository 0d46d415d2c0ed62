/*
 * Base for the API clients: it points a shared HttpClient at the "UrlApi" configuration value,
 * adds a fresh bearer token before each request, sends bodies as JSON and unwraps the API's
 * response envelopes. Callers get the client through HttpClient(), send the request, and pass the
 * response to DesserializeObjeto or ObterMensagemRespostaApi. Successful bodies are read as a
 * SuccessResponse whose Data holds the payload. Failed bodies are read as a FailResponse, and each
 * of its Errors is written to the console and shown as an error toast. A failed call yields null
 * or an empty string.
 */
using Blazored.Toast.Services;
using JalvaNia.Web.Models.ApiReponse;
using JalvaNia.Web.OAuth0.Services;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace JalvaNia.Web.Services
{
    public abstract class ApiService
    {
        private readonly IToastService _toastService;
        private readonly HttpClient _httpClient;
        private readonly OAuth0Service _auth;
        /// <summary>
        /// Relative prefix that subclasses put in front of each endpoint path; it resolves against
        /// the base address set in the constructor.
        /// </summary>
        protected readonly string BaseUrlApiVersion = "/api/v1";
        protected ApiService(HttpClient httpClient, OAuth0Service auth, IToastService toastService, IConfiguration configuration)
            {
                var urlApi = new Uri(configuration["UrlApi"]);

                _httpClient = httpClient;

                // An HttpClient throws if BaseAddress is set after it has sent a request, so the
                // address is assigned only when it differs from the configured one.
                if (_httpClient.BaseAddress != urlApi)
                    _httpClient.BaseAddress = urlApi;

                _auth = auth;

                _toastService = toastService;
            }
        protected async Task<HttpClient> HttpClient()
        {
            string token = await _auth.ObterToken();

            // Clearing first stops the Accept values from piling up on each call and replaces any
            // earlier token with the one just obtained.
            _httpClient.DefaultRequestHeaders.Clear();

            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/json"));
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
                token);

            return _httpClient;
        }
        protected StringContent ObterStringContent(object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Returns null both when a successful response has null Data and when the response failed,
        /// so the result alone cannot tell the two apart.
        /// </summary>
        protected async Task<T> DesserializeObjeto<T>(HttpResponseMessage response) where T : class
        {
            string jsonString = await response.Content.ReadAsStringAsync();


            if (response.IsSuccessStatusCode)
            {
                var obj = JsonConvert.DeserializeObject<SuccessResponse>(jsonString);
                
                if (obj.Data == null)
                    return null;

                // Data is turned back into JSON text and deserialized a second time into T; for
                // example, a Data of {"id":3} gives a T whose Id is 3.
                return JsonConvert.DeserializeObject<T>(obj.Data.ToString());
            }
            try
            {

                var obj = JsonConvert.DeserializeObject<FailResponse>(jsonString);


                foreach (var item in obj.Errors)
                {
                    Console.WriteLine(item);
                    NotificarErro(item);
                }
            }
            catch (Exception error) 
            {
                Console.WriteLine(error.Message);
                NotificarErro("Aconteceu algo inesperado");
            }
            return null;
        }

        protected async Task<string> ObterMensagemRespostaApi(HttpResponseMessage response) 
        {
            string jsonString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                var obj = JsonConvert.DeserializeObject<SuccessResponse>(jsonString);

                // Yields "" when the envelope or its Data is null, the same value a failed call
                // returns.
                return obj?.Data?.ToString() ?? "";
            }

            try
            {
                var obj = JsonConvert.DeserializeObject<FailResponse>(jsonString);
                foreach (var item in obj.Errors)
                {
                    Console.WriteLine(item);
                    NotificarErro(item);
                }
            }
            catch (Exception error)
            {
                Console.WriteLine(error.Message);
                NotificarErro("Aconteceu algo inesperado");
            }

            return "";
        }

        /// <summary>
        /// Shows an error toast with the title "Ops"; NotificarSucesso below does the same for
        /// success toasts, titled "Ok".
        /// </summary>
        protected void NotificarErro(string msgErro)
        {
            _toastService.ShowError(msgErro, "Ops");
        }
        protected void NotificarSucesso(string msgSucesso)
        {
            _toastService.ShowSuccess(msgSucesso, "Ok");
        }
    }
}
