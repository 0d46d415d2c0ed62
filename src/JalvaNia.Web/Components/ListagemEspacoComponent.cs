/*
 * Shows a filterable table of spaces loaded from EspacoService, built by hand as a render tree. On
 * initialization it loads every space, and until that list arrives it renders only a Loading
 * component. The text, type and minimum-capacity inputs each replace one predicate field, and
 * every render chains all three with Where, so the filters combine and survive a reload.
 * Double-clicking a row passes that space's id to the parent through AcaoDbClickLinha. With
 * MostrarActions on, the edit buttons navigate away and the delete buttons open a confirmation
 * modal whose confirm button deletes the space and reloads the list.
 */
using JalvaNia.Web.Components.Layouts;
using JalvaNia.Web.Models;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace JalvaNia.Web.Components
{
    [Authorize]
    public class ListagemEspacoComponent : ComponentBase
    {
        /// <summary>
        /// Starts as a placeholder instance; the reference capture in BuildRenderTree replaces it
        /// with the ModalComponent actually rendered once the list has loaded.
        /// </summary>
        private ModalComponent modalExclusao = new ();
        /// <summary>
        /// Holds the space the modal describes and that Excluir deletes; AbrirModal sets it. It
        /// starts as an empty Espaco so the modal body can render before any row is chosen.
        /// </summary>
        private Espaco espacoExclusao = new();
        /// <summary>
        /// Stays null until CarregarInformacoes assigns the service result, and BuildRenderTree
        /// treats null as the loading state.
        /// </summary>
        private IEnumerable<Espaco> Espacos;
        /// <summary>
        /// Each of the three predicates starts as accept-all, and a handler clears its own filter
        /// by resetting it to x =&gt; true. Every render applies all three together.
        /// </summary>
        private Func<Espaco, bool> predicate = x => true;
        private Func<Espaco, bool> predicateTipoEspaco = x => true;
        private Func<Espaco, bool> predicateQuantidade = x => true;

        /// <summary>
        /// Receives the Id of the double-clicked row; because the call is null-conditional, a
        /// parent may leave this unset.
        /// </summary>
        [Parameter]
        public Action<long> AcaoDbClickLinha { get; set; }

        [Parameter]
        public bool SomenteEstacionamentos { get; set; }

        [Parameter]
        public bool MostrarActions { get; set; }

        void InvokeParentMethod(long espacoId) => AcaoDbClickLinha?.Invoke(espacoId);

        [Inject]
        private NavigationManager _navManager { get; set; }

        [Inject]
        private EspacoService _espacoService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early means neither the table nor the modal exists during loading, so
            // modalExclusao still holds its placeholder at that point.
            if (Espacos == null)
            {
                builder.OpenComponent<Loading>(0);
                builder.CloseComponent();
                return;
            }

            // The query is lazy and runs twice, once for Count and once for the rows. For example,
            // search "sala", type Reuniao and capacity 10 keep only SalaReuniao spaces with "sala"
            // in Nome or Descricao and Capacidade of at least 10.
            var espacosFiltrados = Espacos.Where(predicate).Where(predicateTipoEspaco).Where(predicateQuantidade);

            // Sequence numbers are fixed literals per source position because render-tree diffing
            // matches frames by them. A new frame needs an unused literal, while frames inside the
            // loop reuse the same numbers on every iteration.
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row align-items-center");

            builder.OpenElement(3, "h4");
            builder.AddAttribute(4, "class", "col");
            builder.AddAttribute(5, "style", "padding-top: 30px");
            builder.AddMarkupContent(6, "Espaços (");
            // The header count reflects the filtered rows, not the loaded total.
            builder.AddContent(7, espacosFiltrados.Count());
            builder.AddContent(8, ")");
            builder.CloseElement();

            // Both branches fall through to the CloseElement that ends the row div opened above.
            if (!SomenteEstacionamentos)
            {
                if (MostrarActions)
                {
                    builder.OpenElement(9, "div");
                    builder.AddAttribute(10, "class", "col text-center");
                    builder.AddAttribute(11, "style", "margin-top: 25px");
                    builder.OpenElement(12, "button");
                    builder.AddAttribute(13, "type", "submit");
                    builder.AddAttribute(14, "class", "btn btn-success");
                    // Passes 0 as the id, which gives the route /editarEspaco/0 for creating a new
                    // space.
                    builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editar(0)));
                    builder.AddMarkupContent(16, "Criar Novo Espaço");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "col");
                builder.AddMarkupContent(19, "<label>Busca</label>");
                builder.OpenElement(20, "input");
                builder.AddAttribute(21, "class", "form-control col");
                // Fires on every keystroke, so the table narrows as the user types.
                builder.AddAttribute(22, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => Filtrar(args)));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "col");
                builder.AddMarkupContent(26, "<label class>Selecione o Tipo: </label>");
                builder.OpenElement(27, "select");
                builder.AddAttribute(28, "class", "form-control");
                // The option values below are the exact strings FiltrarTipoEspaco compares
                // against.
                builder.AddAttribute(29, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => FiltrarTipoEspaco(args)));

                builder.OpenElement(30, "option");
                builder.AddAttribute(31, "selected");
                builder.AddAttribute(32, "value", "Todos");
                builder.AddContent(33, " Todos");
                builder.CloseElement();

                builder.OpenElement(35, "option");
                builder.AddAttribute(36, "value", "Estacao");
                builder.AddMarkupContent(37, " Estações de Trabalho");
                builder.CloseElement();

                builder.OpenElement(39, "option");
                builder.AddAttribute(40, "value", "Reuniao");
                builder.AddMarkupContent(41, " Salas de Reunião");
                builder.CloseElement();

                builder.OpenElement(43, "option");
                builder.AddAttribute(44, "value", "Treinamento");
                builder.AddContent(45, " Salas de Treinamento");
                builder.CloseElement();

                builder.OpenElement(47, "option");
                builder.AddAttribute(48, "value", "Estacionamento");
                builder.AddContent(49, " Estacionamento");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "col");
                builder.AddMarkupContent(53, "<label class>Capacidade: </label>");
                builder.OpenElement(54, "input");
                builder.AddAttribute(55, "class", "form-control");
                builder.AddAttribute(56, "type", "number");
                // Clearing the box or typing something that is not a number fails the parse in
                // FiltrarCapacidade and removes the capacity filter.
                builder.AddAttribute(57, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, args => FiltrarCapacidade(args)));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(58, "<br>\n    <br>");

            builder.OpenElement(59, "table");
            builder.AddAttribute(60, "class", "table table-striped table-sm");

            builder.OpenElement(61, "thead");
            builder.OpenElement(62, "tr");
            builder.AddMarkupContent(63, "<th scope=\"col\">#</th>");
            builder.AddMarkupContent(64, "<th scope=\"col\">Nome</th>");
            builder.AddMarkupContent(65, "<th scope=\"col\">Descricao</th>");
            builder.AddMarkupContent(66, "<th scope=\"col\">Disponivel</th>");
            builder.AddMarkupContent(67, "<th scope=\"col\">Capacidade</th>");
            builder.AddMarkupContent(68, "<th scope=\"col\">Tipo</th>");
            if (MostrarActions)
            {
                builder.AddMarkupContent(69, "<th scope=\"col\">Ação</th>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(71, "tbody");
            builder.AddAttribute(72, "title", "Dois cliques para selecionar o espaço");
            // Each iteration gets its own espaco variable, so every row's double-click, edit and
            // delete callbacks capture that row's space rather than the last one.
            foreach (var espaco in espacosFiltrados)
            {
                builder.OpenElement(73, "tr");
                builder.AddAttribute(74, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InvokeParentMethod(espaco.Id)));

                builder.OpenElement(75, "th");
                builder.AddAttribute(76, "scope", "row");
                builder.AddContent(77, espaco.Id);
                builder.CloseElement();

                builder.OpenElement(79, "td");
                builder.AddContent(80, espaco.Nome);
                builder.CloseElement();

                builder.OpenElement(82, "td");
                builder.AddContent(83, espaco.Descricao);
                builder.CloseElement();

                builder.OpenElement(85, "td");
                builder.AddContent(86, espaco.Disponivel ? "Sim" : "Não");
                builder.CloseElement();

                builder.OpenElement(88, "td");
                builder.AddContent(89, espaco.Capacidade);
                builder.CloseElement();

                builder.OpenElement(91, "td");
                builder.AddContent(92, EnumExtensions.ObterNome(espaco.TipoEspaco));
                builder.CloseElement();

                if (MostrarActions)
                {
                    builder.OpenElement(93, "td");
                    builder.AddAttribute(94, "scope", "col");
                    builder.OpenElement(95, "div");
                    builder.AddAttribute(96, "class", "btn-group btn-group-sm");
                    builder.AddAttribute(97, "role", "group");

                    builder.OpenElement(98, "button");
                    builder.AddAttribute(99, "type", "button");
                    builder.AddAttribute(100, "class", "btn btn-warning");
                    builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editar(espaco.Id)));
                    builder.AddMarkupContent(102, "<span class=\"oi oi-pencil\"></span>");
                    builder.CloseElement();

                    builder.OpenElement(104, "button");
                    builder.AddAttribute(105, "type", "button");
                    builder.AddAttribute(106, "class", "btn btn-danger");
                    // Selecting the space for deletion only opens the modal; nothing is deleted
                    // until Confirmar Exclusão is clicked.
                    builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AbrirModal(espaco)));
                    builder.AddMarkupContent(108, "<span class=\"oi oi-trash\"></span>");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The fragments read espacoExclusao when they run, so the render that follows
            // AbrirModal shows the space just chosen.
            builder.OpenComponent<ModalComponent>(109);
            builder.AddAttribute(110, "Title", (RenderFragment)(titulo =>
            {
                titulo.AddMarkupContent(111, "Atenção!");
            }));
            builder.AddAttribute(112, "Body", (RenderFragment)(corpo =>
            {
                corpo.AddMarkupContent(113, "<p><b>Deseja realmente excluir?</b></p>");
                corpo.OpenElement(114, "p");
                corpo.AddContent(115, espacoExclusao.Id);
                corpo.AddContent(116, " - ");
                corpo.AddContent(117, espacoExclusao.Nome);
                corpo.CloseElement();
                corpo.OpenElement(119, "p");
                corpo.AddContent(120, espacoExclusao.Descricao);
                corpo.CloseElement();
                corpo.OpenElement(122, "small");
                corpo.AddContent(123, "Capacidade: ");
                corpo.AddContent(124, espacoExclusao.Capacidade);
                corpo.CloseElement();
            }));
            builder.AddAttribute(125, "Footer", (RenderFragment)(rodape =>
            {
                rodape.OpenElement(126, "button");
                rodape.AddAttribute(127, "type", "button");
                rodape.AddAttribute(128, "class", "btn btn-danger");
                rodape.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Excluir()));
                rodape.AddMarkupContent(130, "Confirmar Exclusão");
                rodape.CloseElement();
                rodape.OpenElement(132, "button");
                rodape.AddAttribute(133, "type", "button");
                rodape.AddAttribute(134, "class", "btn btn-info");
                // The delegate binds to whichever instance modalExclusao holds when this footer
                // fragment runs. The lambda callbacks elsewhere read the field only at click time.
                rodape.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(modalExclusao.Close)));
                rodape.AddContent(136, "Cancelar");
                rodape.CloseElement();
            }));
            // Stores the live modal so that AbrirModal and Excluir open and close the dialog that
            // is actually displayed.
            builder.AddComponentReferenceCapture(137, referencia => modalExclusao = (ModalComponent)referencia);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // While this await is pending the component renders with Espacos still null, and it
            // renders again once loading completes.
            await CarregarInformacoes();
        }
        /// <summary>
        /// Runs both at initialization and after each deletion; it reassigns Espacos but leaves the
        /// predicate fields as they are.
        /// </summary>
        private async Task CarregarInformacoes()
        {
            Espacos = await _espacoService.ObterTodos();
            // Builds a change event by hand with "Estacionamento", which falls into the final else
            // branch of FiltrarTipoEspaco and selects parking spaces.
            if (SomenteEstacionamentos == true)
            {
                ChangeEventArgs args = new ChangeEventArgs();
                args.Value = "Estacionamento";
                FiltrarTipoEspaco(args);
            }
        }
        /// <summary>
        /// Matching lowercases both sides, so "Sala" matches the name "sala 3". An empty string is
        /// contained in every text, so clearing the box shows all rows again. Nome and Descricao
        /// are dereferenced here and are expected to be non-null.
        /// </summary>
        private void Filtrar(ChangeEventArgs args)
        {
            if (args?.Value != null)
                predicate = x => x.Nome.ToLower().Contains(args.Value.ToString().ToLower()) ||
                    x.Descricao.ToLower().Contains(args.Value.ToString().ToLower());
            else
                predicate = x => true;
            StateHasChanged();
        }
        private void FiltrarCapacidade(ChangeEventArgs args)
        {
            // For example, "12" keeps spaces with Capacidade of 12 or more, while "" or "abc"
            // fails TryParse and removes the filter.
            if (args?.Value != null && int.TryParse(args.Value.ToString(), out var qt))
                predicateQuantidade = x => x.Capacidade >= qt;
            else
                predicateQuantidade = x => true;
            StateHasChanged();
        }
        /// <summary>
        /// The value is compared against the option strings in order. Any value not matched,
        /// including "Estacionamento", ends in the final else and selects parking, and "Estacao"
        /// maps to TipoEspaco.Operacao.
        /// </summary>
        private void FiltrarTipoEspaco(ChangeEventArgs args)
        {
            if(args?.Value != null)
            {
                if (args.Value.ToString().Equals("Todos"))
                {
                    predicateTipoEspaco = x => true;
                }
                else if (args.Value.ToString().Equals("Estacao"))
                {
                    predicateTipoEspaco = x => x.TipoEspaco == TipoEspaco.Operacao;
                }
                else if (args.Value.ToString().Equals("Reuniao"))
                {
                    predicateTipoEspaco = x => x.TipoEspaco == TipoEspaco.SalaReuniao;
                }
                else if (args.Value.ToString().Equals("Treinamento"))
                {
                    predicateTipoEspaco = x => x.TipoEspaco == TipoEspaco.SalaTreinamento;
                }
                else
                {
                    predicateTipoEspaco = x => x.TipoEspaco == TipoEspaco.Estacionamento;
                }
            }else
                predicateTipoEspaco = x => true;
            // The handlers run as event callbacks, so this call mostly serves the synthetic call
            // from CarregarInformacoes.
            StateHasChanged();
        }

        void Editar(long id)
        {
            _navManager.NavigateTo($"/editarEspaco/{id}");
        }

        /// <summary>
        /// espacoExclusao is set before Open so that the render triggered by this callback fills
        /// the modal body with the chosen space.
        /// </summary>
        private void AbrirModal(Espaco espaco)
        {
            espacoExclusao = espaco;
            modalExclusao.Open();
        }

        /// <summary>
        /// Runs as an event-callback lambda that returns this task, so the renderer awaits it and
        /// any exception from Excluir or the reload is surfaced through the callback.
        /// </summary>
        async Task Excluir()
        {
            // If the service call throws, the Close and the reload below are skipped and the modal
            // stays open.
            await _espacoService.Excluir(espacoExclusao.Id);
            // The modal is closed before the reload so it does not wait on the second service
            // call.
            modalExclusao.Close();
            // Reloads Espacos and re-renders, since this runs after the event's own render; the
            // text, capacity and type predicates the user set are kept because they live in fields.
            await CarregarInformacoes();
            StateHasChanged();
        }

    }
}
