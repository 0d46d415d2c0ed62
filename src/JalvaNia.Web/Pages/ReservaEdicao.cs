/*
 * Drives a five-step reservation wizard as a routed, authorized Blazor component whose markup is
 * built by hand in BuildRenderTree. OnInitializedAsync may load an existing reservation into the
 * shared Reserva object. Iniciar checks the logged-in user and moves to step 1, after which
 * Avancar and Voltar walk PassoAtual while Configurar shows the matching card. Property setters
 * bound to the inputs write straight into Reserva, update their step's Passo status and toggle the
 * two availability-check flags. The Avançar button is enabled from PassoAtualEhValido each time it
 * is rendered, and EfetivarReserva submits the reservation from the last step.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using JalvaNia.Web.Components;
using JalvaNia.Web.Components.Listagens;
using JalvaNia.Web.Models;
using JalvaNia.Web.ObjectValue;
using JalvaNia.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace JalvaNia.Web.Pages
{
    /// <summary>
    /// Reached at /editarReserva/{Id}. The route constraint only accepts values that parse as long,
    /// and an Id of 0 or below skips the lookup and starts a blank reservation.
    /// </summary>
    [Authorize]
    [Route("/editarReserva/{Id:long}")]
    public class ReservaEdicao : ComponentBase
    {
        [Inject] NavigationManager _navManager { get; set; }
        [Inject] private IToastService toastService { get; set; }
        /// <summary>
        /// _espacoService loads both ordinary spaces and parking areas by id, so the same
        /// ObterEspacoPorId call serves both pickers; _reservaService loads, checks and submits the
        /// reservation.
        /// </summary>
        [Inject] private ReservaService _reservaService { get; set; }
        [Inject] private EspacoService _espacoService { get; set; }
        [Inject] private UsuarioService _usuarioService { get; set; }
        [Parameter]public long Id { get; set; }

        /// <summary>
        /// Loads the reservation for a positive Id. When the lookup returns null, a warning toast
        /// is shown and the blank Reserva from the field initializer stays in place, so the wizard
        /// continues as a new reservation.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (Id > 0)
            {
                var reserva = await _reservaService.ObterReservaPorId(Id);
                if(reserva == null)
                {
                    toastService.ShowWarning("Reserva não localizada, iniciando uma nova");
                    return;
                }
                Reserva = reserva;
                // A saved reservation that already has a parking area gets its parking step reset
                // to not validated and its check button enabled, so the user can verify
                // availability again without reselecting the area.
                if(reserva.UsaEstacionamento && reserva.EstacionamentoId > 0)
                {
                    PassoEstacionamento.Status = PassoStatus.NaoValidado;
                    PossoValidarDisponibilidadeEstacionamento = true;
                }
                // The checkbox backing fields are written directly instead of through PeriodoManha
                // and PeriodoTarde. Those setters would redefine the period, overwrite HoraInicio
                // and HoraFim with the standard hours and possibly raise toasts. A Periodo value
                // outside the three cases leaves both boxes unchecked.
                if (Reserva.PorPeriodo)
                {
                    switch (Reserva.Periodo)
                    {
                        case Periodo.Ambos:
                            _periodoManha = true;
                            _periodoTarde = true;
                            break;
                        case Periodo.Manha:
                            _periodoManha = true;
                            _periodoTarde = false;
                            break;
                        case Periodo.Tarde:
                            _periodoManha = false;
                            _periodoTarde = true;
                            break;
                    }
                    // Enables the step 3 availability check at once, without the user having to
                    // touch a checkbox first.
                    PossoValidarDisponibilidade = true;

                }                
            }
        }


        /// <summary>
        /// These component fields are overwritten by AddComponentReferenceCapture in
        /// BuildRenderTree, so the Open, Close and FiltrarEspaco calls elsewhere reach the rendered
        /// instances.
        /// </summary>
        private ModalComponent modalEspaco = new ModalComponent();
        private ModalComponent modalEspacoEstacionamento = new ModalComponent();
        private ModalComponent modalReservas = new ModalComponent();
        private ListagemReservaComponent listagemReservasComponent = new ListagemReservaComponent();
        /// <summary>
        /// Reserva is the single model that every setter, handler and render method reads and
        /// writes. It is never null: it starts as a new instance and is replaced only by a loaded
        /// reservation that passed the null check.
        /// </summary>
        private Reserva Reserva = new Reserva();

        /// <summary>
        /// Set only after Iniciar's checks pass, and handed to the reservations listing inside the
        /// third modal.
        /// </summary>
        private Usuario UsuarioLogado = new Usuario();

        private string NomeDoStep = "Iniciar Reserva";

        /// <summary>
        /// TotalPassos equals the number of cards and step badges. It caps Avancar and identifies
        /// the summary step in Configurar and in the button row.
        /// </summary>
        private readonly int TotalPassos = 5;

        /// <summary>
        /// Integer arithmetic happens before the conversion to decimal. Step 3 gives 3 * 100 / 5 =
        /// 60, step 0 gives 0 and step 5 gives 100, so the bar moves in jumps of 20 points.
        /// </summary>
        private decimal PercentualProgresso => PassoAtual * 100 / TotalPassos;

        /// <summary>
        /// 0 means the wizard has not started, and the button row then shows only Iniciar. After
        /// that, steps run from 1 through TotalPassos.
        /// </summary>
        private int PassoAtual = 0;
        /// <summary>
        /// Becomes true only after EfetivarReserva gets a non-null result. It replaces the button
        /// row with a link to /reservas and changes the final card's title.
        /// </summary>
        private bool Finalizado = false;

        /// <summary>
        /// One Passo per step, each starting not validated. Its Status drives the badge in the step
        /// indicator row and, for steps 1 to 4, whether Avançar is enabled.
        /// </summary>
        private Passo PassoEspaco = new Passo(1 , PassoStatus.NaoValidado);
        private Passo PassoData = new Passo(1, PassoStatus.NaoValidado);
        private Passo PassoPeriodoHorario = new Passo(1, PassoStatus.NaoValidado);
        private Passo PassoEstacionamento = new Passo(1, PassoStatus.NaoValidado);
        private Passo PassoFinal = new Passo(1, PassoStatus.NaoValidado);

        /// <summary>
        /// Card references that Configurar uses to show one card per step. BuildRenderTree assigns
        /// the rendered cards to them.
        /// </summary>
        private CardComponent CardEspaco = new CardComponent();
        private CardComponent CardData = new CardComponent();
        private CardComponent CardPeriodoHorario = new CardComponent();
        private CardComponent CardEstacionamento = new CardComponent();
        private CardComponent CardFinal = new CardComponent();



        /// <summary>
        /// Bound to the date input. The value is stored even when it lies before today, but the
        /// step is then marked invalid and an error toast is shown. Comparing .Date on both sides
        /// means any time of day today still counts as valid.
        /// </summary>
        private DateTime Data
        {
            get => Reserva.Data;
            set
            {
                Reserva.Data = value;

                if (value.Date < DateTime.Now.Date)
                {
                    PassoData.Status = PassoStatus.Invalido;
                    toastService.ShowError("Data deve ser maior ou no mínimo hoje.", "Oops");
                    return;
                }
                else
                {
                    PassoData.Status = PassoStatus.Valido;
                }
            }
        }

        /// <summary>
        /// Called with the id picked in the space modal. It loads the space by id through the
        /// service, and on a null result it shows an error and returns with the modal still open.
        /// Because it is async void, the continuation runs after the caller has returned, which is
        /// why StateHasChanged is called explicitly at the end.
        /// </summary>
        private async void SelecionarEspaco(long espacoId)
        {
            var espaco = await _espacoService.ObterEspacoPorId(espacoId);
            if(espaco == null)
            {
                toastService.ShowError("Falha ao carregar espaco. Tente novamente!");
                return;
            }

            Reserva.DefinirEspaco(espaco);
            // The step becomes valid only if DefinirEspaco left the reservation pointing at the
            // requested id. If Reserva still holds another space, the step goes back to not
            // validated.
            PassoEspaco.Status = Reserva.EspacoId != espacoId ? PassoStatus.NaoValidado : PassoStatus.Valido;

            // A new space makes an earlier period check stale: step 3 must be checked again, and
            // in period mode the user has to touch the period before checking availability.
            PassoPeriodoHorario.Status = PassoStatus.NaoValidado;
            if (Reserva.PorPeriodo)
            {
                PossoValidarDisponibilidade = false;
            }
            modalEspaco.Close();
            StateHasChanged();
        }

        /// <summary>
        /// Called with the id picked in the parking modal, whose listing is restricted to parking
        /// areas. A null lookup shows an error and leaves the modal open.
        /// </summary>
        private async void SelecionarEstacionamento(long estacionamentoId)
        {
            var estacionamento = await _espacoService.ObterEspacoPorId(estacionamentoId);
            if (estacionamento == null)
            {
                toastService.ShowError("Falha ao carregar Estacionamento. Tente novamente!");
                return;
            }

            // Picking a different parking area disables its availability check until a parking
            // period checkbox changes, because those setters turn it back on. Reselecting the same
            // area keeps the current state.
            if(Reserva.EstacionamentoId !=  estacionamento.Id)
            {
                PossoValidarDisponibilidadeEstacionamento = false;
            }

            Reserva.DefinirEstacionamento(estacionamento);
            modalEspacoEstacionamento.Close();
            StateHasChanged();
        }

        /// <summary>
        /// Handles the hour/period switch. The event carries the checkbox state as text, which
        /// bool.TryParse reads; a null or unparsable value is ignored with no change.
        /// </summary>
        private void AlterarFlagPeriodo(ChangeEventArgs args)
        {
            if (args?.Value != null && bool.TryParse(args.Value.ToString(), out var Flag))
            {
                // Only a space that allows the choice may switch modes. Otherwise the reservation
                // is forced back to hour mode and an error toast is shown.
                if (Reserva.PossoEscolherPeriodoOuHorario)
                    {
                        Reserva.PorPeriodo = Flag;

                        // Switching to period mode disables the check until a period box is
                        // touched, because those setters assign the hours. Switching to hour mode
                        // validates the hours already stored.
                        if (Reserva.PorPeriodo)
                        {
                            PossoValidarDisponibilidade = false;
                        }
                        else
                        {
                             ValidarHorarios();
                        }

                        // Either mode change leaves step 3 waiting for a new availability check.
                        PassoPeriodoHorario.Status = PassoStatus.EmValidacao;
                        StateHasChanged();
                    }
                    else
                    {
                        Reserva.PorPeriodo = false;
                    toastService.ShowError("No espaço selecionado, você não pode escolher por hora.");
                        return;
                    }
            }
        }

        /// <summary>
        /// Checkbox states for the reservation's own period. OnInitializedAsync writes the fields
        /// directly to avoid the setters' side effects.
        /// </summary>
        private bool _periodoManha = false;
        /// <summary>
        /// Runs on every morning checkbox change. It enables the check, marks step 3 as being
        /// validated when the value really changes, then maps the pair of boxes to a Periodo with
        /// standard hours. For example, morning checked while afternoon is already checked gives
        /// Ambos, 08:00 to 18:00. Morning alone gives 08:00 to 12:00, and afternoon alone gives
        /// 13:00 to 18:00.
        /// </summary>
        private bool PeriodoManha
        {
            get => _periodoManha;
            set
            {
                PossoValidarDisponibilidade = true;
               

                if(value != _periodoManha)
                {
                    PassoPeriodoHorario.Status = PassoStatus.EmValidacao;
                    _periodoManha = value;

                }

                // The hours are assigned through HoraInicio and HoraFim. Each assignment therefore
                // pins the time to today's date and runs ValidarHorarios.
                if (value && PeriodoTarde) {
                    Reserva.DefinirPeriodo(Periodo.Ambos);
                    HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0);
                    HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);

                }

                if (value && !PeriodoTarde) {
                    Reserva.DefinirPeriodo(Periodo.Manha);
                    HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 08, 0, 0);
                    HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);
                }

                if (!value && PeriodoTarde) {
                    Reserva.DefinirPeriodo(Periodo.Tarde);
                    HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 13, 0, 0);
                    HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);

                }

                // Clearing both boxes counts as an error only in period mode. In hour mode the
                // user's hours are left alone and the check stays enabled.
                if (!value && !PeriodoTarde && Reserva.PorPeriodo)
                {
                    PassoPeriodoHorario.Status = PassoStatus.Invalido;
                    toastService.ShowError("É necessário selecionar pelo menos uma opção do Periodo");
                    PossoValidarDisponibilidade = false;
                }

                StateHasChanged();
            }
        }

        private bool _periodoTarde = false;
        /// <summary>
        /// Mirrors PeriodoManha for the afternoon box, with the same mapping to Ambos, Tarde or
        /// Manha and the same hours. Each setter reads the other box's current state, so the final
        /// period depends only on which boxes end up checked, not on the order of clicks.
        /// </summary>
        private bool PeriodoTarde
        {
            get => _periodoTarde;
            set
            {
                PossoValidarDisponibilidade=true;
                if (value != _periodoTarde)
                {
                    PassoPeriodoHorario.Status = PassoStatus.EmValidacao;
                    _periodoTarde = value;
                }

                if (value && PeriodoManha)
                {
                    Reserva.DefinirPeriodo(Periodo.Ambos);
                    HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 08, 0, 0);
                    HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);

                }

                if (value && !PeriodoManha)
                {
                    Reserva.DefinirPeriodo(Periodo.Tarde);
                    HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 13, 0, 0);
                    HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0);

                }

                if (!value && PeriodoManha)
                {
                    Reserva.DefinirPeriodo(Periodo.Manha);
                    HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0);
                    HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);
                }

                if (!value && !PeriodoManha && Reserva.PorPeriodo)
                {
                    PassoPeriodoHorario.Status = PassoStatus.Invalido;
                    toastService.ShowError("É necessário selecionar pelo menos uma opção do Periodo");
                    PossoValidarDisponibilidade = false;
                }

            }
        }

        /// <summary>
        /// Keeps only the hour of the entered time and anchors it to today's date. For example,
        /// 09:45 becomes today at 09:00, and an info toast says the minutes are ignored.
        /// ValidarHorarios runs after every change, including those made by the period setters.
        /// </summary>
        private DateTime HoraInicio
        {
            get => Reserva.HoraInicio;
            set
            {
                Reserva.HoraInicio = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, value.Hour, 0, 0);
                if (value.Minute>0)
                {
                    toastService.ShowInfo("Os minutos são desconsiderados");
                }
                ValidarHorarios();

            }
        }

        /// <summary>
        /// Applies the same hour-only truncation and validation as HoraInicio, for the end time.
        /// </summary>
        private DateTime HoraFim
        {
            get => Reserva.HoraFim;
            set
            {
                Reserva.HoraFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, value.Hour, 0, 0);
                if (value.Minute > 0)
                {
                    toastService.ShowInfo("Os minutos são desconsiderados");
                }
                ValidarHorarios();
            }
        }

        /// <summary>
        /// Enables the step 3 check first, then compares hours only. Equal hours also fail: a start
        /// of 10 and an end of 10 marks step 3 invalid and disables the check, while 8 and 12 leave
        /// it enabled. A valid pair does not mark the step valid; only the availability check does
        /// that.
        /// </summary>
        private void ValidarHorarios()
        {
            PossoValidarDisponibilidade = true;
            if (Reserva.HoraInicio.Hour >= Reserva.HoraFim.Hour)
            {
                PassoPeriodoHorario.Status = PassoStatus.Invalido;
                PossoValidarDisponibilidade = false;
                toastService.ShowError("a hora inicial deve ser maior que a final", "ops");
            }
        }

        /// <summary>
        /// Opens the reservations modal filtered to the chosen space and the reservation date.
        /// Without a space, only an error toast is shown.
        /// </summary>
        private void MostrarReservasDoEspaco()
        {
            if(Reserva.EspacoId <= 0 || Reserva.Espaco == null)
            {
                toastService.ShowError("É necessário escolher um espaço");
                return;
            }
            listagemReservasComponent.FiltrarEspaco(Reserva.Data, Reserva.EspacoId);
            modalReservas.Open();
        }

        /// <summary>
        /// Shows the same listing as for the space, filtered by the parking area's id through the
        /// same FiltrarEspaco call.
        /// </summary>
        private void MostrarReservasDoEstacionento()
        {
            if (Reserva.EstacionamentoId <= 0)
            {
                toastService.ShowError("É necessário escolher um estacionamento");
                return;
            }
            listagemReservasComponent.FiltrarEspaco(Reserva.Data, Reserva.EstacionamentoId);
            modalReservas.Open();
        }

        /// <summary>
        /// Checkbox states for the parking period. Unlike the main period setters, these only call
        /// DefinirPeriodoEstacionamento and set no hours, and clearing both boxes is an error in
        /// either reservation mode.
        /// </summary>
        private bool _periodoManhaEstacionamento;
        /// <summary>
        /// A real change marks step 4 as being validated. Both boxes checked gives Ambos, morning
        /// alone gives Manha and afternoon alone gives Tarde. With neither checked, the check
        /// button is disabled and step 4 is marked invalid.
        /// </summary>
        private bool PeriodoManhaEstacionamento
        {
            get => _periodoManhaEstacionamento;
            set
            {
                PossoValidarDisponibilidadeEstacionamento = true;

                if (value != _periodoManhaEstacionamento)
                {
                    PassoEstacionamento.Status = PassoStatus.EmValidacao;
                    _periodoManhaEstacionamento = value;

                }

                if (value && PeriodoTardeEstacionamento)
                {
                    Reserva.DefinirPeriodoEstacionamento(Periodo.Ambos);
                }

                if (value && !PeriodoTardeEstacionamento)
                {
                    Reserva.DefinirPeriodoEstacionamento(Periodo.Manha);
                }

                if (!value && PeriodoTardeEstacionamento)
                {
                    Reserva.DefinirPeriodoEstacionamento(Periodo.Tarde);
                }

                if (!value && !PeriodoTardeEstacionamento)
                {
                    PossoValidarDisponibilidadeEstacionamento = false;
                    PassoEstacionamento.Status = PassoStatus.Invalido;
                    toastService.ShowError("É necessário selecionar pelo menos uma opção do Periodo"); return;
                }

            }
        }

        private bool _periodoTardeEstacionamento = false;
        /// <summary>
        /// Mirrors PeriodoManhaEstacionamento for the afternoon box. It reads the morning box's
        /// current state, so the resulting parking period depends only on which boxes end up
        /// checked.
        /// </summary>
        private bool PeriodoTardeEstacionamento
        {
            get => _periodoTardeEstacionamento;
            set
            {
                PossoValidarDisponibilidadeEstacionamento = true;
                if (value != _periodoTardeEstacionamento)
                {
                    PassoEstacionamento.Status = PassoStatus.EmValidacao;
                    _periodoTardeEstacionamento = value;
                }

                if (value && PeriodoManhaEstacionamento)
                {
                    Reserva.DefinirPeriodoEstacionamento(Periodo.Ambos);
                }

                if (value && !PeriodoManhaEstacionamento)
                {
                    Reserva.DefinirPeriodoEstacionamento(Periodo.Tarde);
                }

                if (!value && PeriodoManhaEstacionamento)
                {
                    Reserva.DefinirPeriodoEstacionamento(Periodo.Manha);
                }
                 
                if (!value && !PeriodoManhaEstacionamento)
                {
                    PossoValidarDisponibilidadeEstacionamento = false;
                    PassoEstacionamento.Status = PassoStatus.Invalido;
                    toastService.ShowError("É necessário selecionar pelo menos uma opção do Periodo"); return;
                }

            }
        }

        /// <summary>
        /// Parking switch. Choosing to use parking puts step 4 into validation, so Avançar stays
        /// disabled until the availability check passes. Declining parking marks step 4 valid
        /// immediately.
        /// </summary>
        private void AlterarFlagEstacionamento(ChangeEventArgs args)
        {
            
            if (args?.Value != null && bool.TryParse(args.Value.ToString(), out var Flag))
            {
                Reserva.UsaEstacionamento = Flag;
                PassoEstacionamento.Status = Reserva.UsaEstacionamento ? PassoStatus.EmValidacao : PassoStatus.Valido;
                                
                StateHasChanged();
            }
        }

        /// <summary>
        /// Asks the service whether the whole Reserva is valid and writes the answer to step 3 or
        /// step 4, chosen by the passo argument; any other number changes no status. Because it is
        /// async void, StateHasChanged renders the result once the answer arrives.
        /// </summary>
        private async void ValidarDisponibilidadeDaReserva(int passo)
        {
            if (await _reservaService.ReservaEhValida(Reserva))
            {
                if (passo == 3)
                {
                    PassoPeriodoHorario.Status = PassoStatus.Valido;
                }
                
                if (passo == 4)
                {
                    PassoEstacionamento.Status = PassoStatus.Valido;
                }
            }
            else
            {
                if (passo == 3)
                {
                    PassoPeriodoHorario.Status = PassoStatus.Invalido;
                }

                if (passo == 4)
                {
                    PassoEstacionamento.Status = PassoStatus.Invalido;
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// Enable flags for the two Verificar Disponibilidade buttons, on steps 3 and 4. Setters
        /// and handlers turn them off when an input is incomplete or contradictory.
        /// </summary>
        private bool PossoValidarDisponibilidade = false;
        private bool PossoValidarDisponibilidadeEstacionamento = false;


        /// <summary>
        /// Guards the start of the wizard. A missing user, a user without authorization, or a
        /// loaded reservation belonging to another user each stop with an error toast and leave
        /// PassoAtual at 0. A reservation whose UsuarioId is 0 passes the ownership check.
        /// </summary>
        private async Task Iniciar()
        {
            var usuarioLogado = await _usuarioService.ObterUsuarioLogado();
            if (usuarioLogado == null)
            {
                toastService.ShowError("Falha ao obter usuario, logue novamente.");
                return;
            }
            if (!usuarioLogado.Autorizado)
            {
                toastService.ShowError("Sem autorização do administrador para realizar reserva.");
                return;
            }

            if (Reserva.UsuarioId != 0 && (Reserva.UsuarioId != usuarioLogado.Id))
            {
                toastService.ShowError("Essa reserva não é sua.");
                return;
            }

            // The user is stored and attached to the reservation only after all three checks pass.
            UsuarioLogado = usuarioLogado;
            Reserva.DefinirUsuario(usuarioLogado);

            // Restores the parking checkboxes through their setters so that
            // DefinirPeriodoEstacionamento runs. In each case the box that ends up checked is
            // assigned first, so the second assignment never reaches the both-cleared error
            // branch. For Ambos, setting morning first gives Manha, then setting afternoon gives
            // Ambos.
            if (Reserva.UsaEstacionamento)
            {
                switch (Reserva.PeriodoEstacionamento)
                {
                    case Periodo.Ambos:
                        PeriodoManhaEstacionamento = true;
                        PeriodoTardeEstacionamento = true;
                        break;
                    case Periodo.Manha:
                        PeriodoManhaEstacionamento = true;
                        PeriodoTardeEstacionamento = false;
                        break;
                    case Periodo.Tarde:
                        PeriodoTardeEstacionamento = true;
                        PeriodoManhaEstacionamento = false;
                        break;

                }

                // Overrides the validating status left by the setters, so a restored parking
                // choice shows as not validated until it is checked again.
                PassoEstacionamento.Status = PassoStatus.NaoValidado;
            }

            Avancar();

        }

        /// <summary>
        /// Moves forward one step, never past TotalPassos, updating the header and the visible
        /// card. When the new step is 4 and the chosen space is itself a parking space, it recurses
        /// once more. From step 3 that lands on step 5 and skips the parking card.
        /// </summary>
        private void Avancar()
        {
            if (PassoAtual < TotalPassos)  
            { 
                PassoAtual++;
                DefinirNomeDoStep();
                Configurar();
            }

            if (PassoAtual == 4 && Reserva.Espaco != null && Reserva.EspacoId > 0 && Reserva.Espaco.TipoEspaco == TipoEspaco.Estacionamento)
            {
                Avancar();
            }
            
        }

        /// <summary>
        /// Moves back one step but never below 1, so the Iniciar screen cannot be reached again.
        /// The same parking-space rule skips step 4: from 5 it goes to 4 and then recurses to 3.
        /// </summary>
        private void Voltar()
        {
            if (PassoAtual > 1)
            {
                PassoAtual--;
                DefinirNomeDoStep();
                Configurar();
            }

            if (PassoAtual == 4 && Reserva.Espaco != null && Reserva.EspacoId > 0 && Reserva.Espaco.TipoEspaco == TipoEspaco.Estacionamento)
            {
                Voltar();
            }


        }

        /// <summary>
        /// Maps PassoAtual to the header text. Any value outside 0 to 5 gives an empty header.
        /// </summary>
        private void DefinirNomeDoStep()
        {
            switch (PassoAtual)
            {
                case 0:
                    NomeDoStep = "Iniciar processo de Reserva";
                    break;
                case 1:
                    NomeDoStep = "Selecione o Espaço";
                    break;
                case 2:
                    NomeDoStep = "Selecione a Data";
                    break;
                case 3:
                    NomeDoStep = "Escolha a Hora / Periodo";
                    break;
                case 4:
                    NomeDoStep = "Reservar Estacionamento";
                    break;
                case 5:
                    NomeDoStep = "Resumo";
                    break;
                default:
                    NomeDoStep = "";
                    break;
            }
        }

        /// <summary>
        /// Shows the card for PassoAtual and hides the other four. Step 0 matches no branch, so no
        /// card changes there.
        /// </summary>
        private void Configurar()
        {
            if (PassoAtual == 1)
            {
                CardEspaco.Show();

                CardData.Hide();
                CardPeriodoHorario.Hide();
                CardEstacionamento.Hide();
                CardFinal.Hide();
            }
            if (PassoAtual == 2)
            {
                CardData.Show();

                CardEspaco.Hide();
                CardPeriodoHorario.Hide();
                CardEstacionamento.Hide();
                CardFinal.Hide();
            }

            if (PassoAtual == 3)
            {
                // Hour mode needs no further input, so the check button is enabled as soon as step
                // 3 appears. Period mode waits for a checkbox.
                if (!Reserva.PorPeriodo)
                {
                    PossoValidarDisponibilidade = true;
                }
                CardPeriodoHorario.Show();

                CardData.Hide();
                CardEspaco.Hide();
                CardEstacionamento.Hide();
                CardFinal.Hide();
            }

            if (PassoAtual == 4)
            {
                CardEstacionamento.Show();

                // Without parking there is nothing to check, so step 4 is valid and Avançar is
                // enabled at once.
                if (!Reserva.UsaEstacionamento)
                {
                    PassoEstacionamento.Status = PassoStatus.Valido;
                }

                CardPeriodoHorario.Hide();
                CardData.Hide();
                CardEspaco.Hide();
                CardFinal.Hide();
            }

            if (PassoAtual == TotalPassos)
            {
                CardFinal.Show();

                CardEstacionamento.Hide();
                CardPeriodoHorario.Hide();
                CardData.Hide();
                CardEspaco.Hide();
            }
        }


        /// <summary>
        /// Evaluated while the Avançar button is rendered, so it runs on each render of steps 1 to
        /// 4. Steps 1 and 2 can promote their status to Valido here from the current Reserva. Steps
        /// 3 and 4 only report the status set by the availability check or the parking switch. Any
        /// other step returns false.
        /// </summary>
        private bool PassoAtualEhValido()
        {
            switch (PassoAtual)
            {
                case 1:
                    if(Reserva.Espaco != null && Reserva.EspacoId > 0)
                    {
                        PassoEspaco.Status = PassoStatus.Valido;
                    }
                    return  PassoEspaco.Status == PassoStatus.Valido;
                case 2:
                    // Applies the same date rule as the Data setter: today or later is valid.
                    if (Reserva.Data.Date >= DateTime.Now.Date)
                    {
                        PassoData.Status = PassoStatus.Valido;
                    }
                    return PassoData.Status == PassoStatus.Valido;
                case 3:
                    return PassoPeriodoHorario.Status == PassoStatus.Valido;
                case 4:
                    return PassoEstacionamento.Status == PassoStatus.Valido;
                default:
                    return false;
            }

        }

        /// <summary>
        /// Submits the reservation, and a non-null result completes the wizard and renders the
        /// final state. A null result leaves the page unchanged and shows no message.
        /// </summary>
        private async void EfetivarReserva()
        {
            var reservaResultado = await _reservaService.EfetivarReserva(Reserva);
            if (reservaResultado != null)
            {
                Finalizado = true;

                PassoFinal.Status = PassoStatus.Valido;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Builds the page by hand with fixed sequence numbers, which the renderer uses to match
        /// elements between renders, so a number must stay the same whichever branch is taken.
        /// Helper calls are wrapped in OpenRegion and CloseRegion so each helper's own numbering
        /// from 0 lives in a separate scope.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(0, "JalvaNia - Reserva")));
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n\n<h3>Reserva</h3>\n\n");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card card-header text-center");
            builder.AddAttribute(5, "style", "margin-top: 20px");
            builder.OpenElement(6, "h6");
            builder.AddContent(7, NomeDoStep);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "progress");
            builder.AddAttribute(10, "style", "margin-top: 20px; height: 5px");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "progress-bar progress-bar-striped bg-success progress-bar-animated");
            builder.AddAttribute(13, "role", "progressbar");
            // The bar width follows PercentualProgresso, for example 60% on step 3.
            builder.AddAttribute(14, "style", "width: " + PercentualProgresso.ToString() + "%");
            builder.AddAttribute(15, "aria-valuenow", "0");
            builder.AddAttribute(16, "aria-valuemin", "0");
            builder.AddAttribute(17, "aria-valuemax", "100");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.OpenElement(19, "nav");
            builder.AddAttribute(20, "class");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex justify-content-around");
            // Renders one badge per step, styled from each Passo's status.
            builder.OpenRegion(23);
            RenderizarIndicadorPasso(builder, PassoEspaco, "1");
            builder.CloseRegion();
            builder.OpenRegion(24);
            RenderizarIndicadorPasso(builder, PassoData, "2");
            builder.CloseRegion();
            builder.OpenRegion(25);
            RenderizarIndicadorPasso(builder, PassoPeriodoHorario, "3");
            builder.CloseRegion();
            builder.OpenRegion(26);
            RenderizarIndicadorPasso(builder, PassoEstacionamento, "4");
            builder.CloseRegion();
            builder.OpenRegion(27);
            RenderizarIndicadorPasso(builder, PassoFinal, "5");
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "row");
            builder.AddMarkupContent(30, "<div class=\"col-xs-1 col-sm-1 col-md-2 col-lg-3 col-xl-4\"></div>");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "card-group col-xs-10 col-md-8 col-lg-6 col-xl-4");
            builder.AddAttribute(33, "style", "margin-top: 20px");

            // Each card captures its rendered instance into the matching field, which Configurar
            // then shows or hides.
            builder.OpenComponent<CardComponent>(34);
            builder.AddAttribute(35, "Title", (RenderFragment)(b => b.AddMarkupContent(0, "Espaço")));
            builder.AddAttribute(36, "Body", (RenderFragment)CorpoCardEspaco);
            builder.AddAttribute(37, "Footer", (RenderFragment)RodapeCardEspaco);
            builder.AddComponentReferenceCapture(38, valor => CardEspaco = (CardComponent)valor);
            builder.CloseComponent();

            builder.OpenComponent<CardComponent>(39);
            builder.AddAttribute(40, "BodyClass", "row align-items-center justify-content-center");
            builder.AddAttribute(41, "Title", (RenderFragment)(b => b.AddContent(0, "Dia da Reserva")));
            builder.AddAttribute(42, "Body", (RenderFragment)CorpoCardData);
            builder.AddAttribute(43, "Footer", (RenderFragment)(b => b.AddMarkupContent(0, "<p class=\"card-text text-muted\"><small>a data não pode ser menor que hoje.</small></p>")));
            builder.AddComponentReferenceCapture(44, valor => CardData = (CardComponent)valor);
            builder.CloseComponent();

            builder.OpenComponent<CardComponent>(45);
            // The title is read from Reserva.DescricaoPeriodoOuHorario on every render.
            builder.AddAttribute(46, "Title", (RenderFragment)(b => b.AddContent(0, Reserva.DescricaoPeriodoOuHorario)));
            builder.AddAttribute(47, "Body", (RenderFragment)CorpoCardPeriodoHorario);
            builder.AddAttribute(48, "Footer", (RenderFragment)RodapeCardPeriodoHorario);
            builder.AddComponentReferenceCapture(49, valor => CardPeriodoHorario = (CardComponent)valor);
            builder.CloseComponent();

            builder.OpenComponent<CardComponent>(50);
            builder.AddAttribute(51, "Title", (RenderFragment)(b => b.AddContent(0, "Estacionamento")));
            builder.AddAttribute(52, "Body", (RenderFragment)CorpoCardEstacionamento);
            builder.AddAttribute(53, "Footer", (RenderFragment)RodapeCardEstacionamento);
            builder.AddComponentReferenceCapture(54, valor => CardEstacionamento = (CardComponent)valor);
            builder.CloseComponent();

            builder.OpenComponent<CardComponent>(55);
            // The title switches once Finalizado is set.
            builder.AddAttribute(56, "Title", (RenderFragment)(b => b.AddContent(0, Finalizado ? "Reserva Realizada" : "Finalizar Reserva")));
            builder.AddAttribute(57, "Body", (RenderFragment)CorpoCardFinal);
            builder.AddAttribute(58, "Footer", (RenderFragment)(b => b.AddMarkupContent(0, "<small>confira se as informações da reserva estão corretas.</small>")));
            builder.AddComponentReferenceCapture(59, valor => CardFinal = (CardComponent)valor);
            builder.CloseComponent();

            builder.CloseElement();
            builder.AddMarkupContent(60, "<div class=\"col-xs-1 col-sm-1 col-md-2 col-lg-3 col-xl-4\"></div>");
            builder.CloseElement();

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "id", "modais");

            // Space picker modal. The listing receives SelecionarEspaco as its AcaoDbClickLinha
            // action, and the text above it tells the user to double-click a row.
            builder.OpenComponent<ModalComponent>(63);
            builder.AddAttribute(64, "Title", (RenderFragment)(b =>
            {
                b.AddContent(0, "Selecione o ");
                b.AddMarkupContent(1, "<b>Espaço!</b>");
            }));
            builder.AddAttribute(65, "Body", (RenderFragment)(b =>
            {
                b.AddMarkupContent(0, "<p><small>Dê um duplo clique para selecionar.</small></p>");
                b.OpenComponent<ListagemEspacoComponent>(1);
                b.AddAttribute(2, "AcaoDbClickLinha", new Action<long>(SelecionarEspaco));
                b.CloseComponent();
            }));
            builder.AddAttribute(66, "Footer", (RenderFragment)(b => RenderizarBotaoFechar(b, () => modalEspaco.Close())));
            builder.AddComponentReferenceCapture(67, valor => modalEspaco = (ModalComponent)valor);
            builder.CloseComponent();

            // Parking picker modal. It uses the same listing restricted by SomenteEstacionamentos
            // and wired to SelecionarEstacionamento.
            builder.OpenComponent<ModalComponent>(68);
            builder.AddAttribute(69, "Title", (RenderFragment)(b =>
            {
                b.AddContent(0, "Selecione o ");
                b.AddMarkupContent(1, "<b>Estacionamento!</b>");
            }));
            builder.AddAttribute(70, "Body", (RenderFragment)(b =>
            {
                b.AddMarkupContent(0, "<p>Dê um duplo clique para selecionar.</p>");
                b.OpenComponent<ListagemEspacoComponent>(1);
                b.AddAttribute(2, "AcaoDbClickLinha", new Action<long>(SelecionarEstacionamento));
                b.AddAttribute(3, "SomenteEstacionamentos", true);
                b.CloseComponent();
            }));
            builder.AddAttribute(71, "Footer", (RenderFragment)(b => RenderizarBotaoFechar(b, () => modalEspacoEstacionamento.Close())));
            builder.AddComponentReferenceCapture(72, valor => modalEspacoEstacionamento = (ModalComponent)valor);
            builder.CloseComponent();

            // Reservations modal. The listing reference is captured so that
            // MostrarReservasDoEspaco and MostrarReservasDoEstacionento can filter it before
            // opening.
            builder.OpenComponent<ModalComponent>(73);
            builder.AddAttribute(74, "Title", (RenderFragment)TituloModalReservas);
            builder.AddAttribute(75, "Body", (RenderFragment)(b =>
            {
                b.OpenComponent<ListagemReservaComponent>(0);
                b.AddAttribute(1, "EstaRealizandoReserva", true);
                b.AddAttribute(2, "UsuarioLogado", UsuarioLogado);
                b.AddComponentReferenceCapture(3, valor => listagemReservasComponent = (ListagemReservaComponent)valor);
                b.CloseComponent();
            }));
            builder.AddAttribute(76, "Footer", (RenderFragment)(b => RenderizarBotaoFechar(b, () => modalReservas.Close())));
            builder.AddComponentReferenceCapture(77, valor => modalReservas = (ModalComponent)valor);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "col text-center");
            builder.AddAttribute(80, "style", "margin-top: 20px");
            // The button row has three states. After a successful submission it shows only the
            // link to /reservas, and before Iniciar it shows only the start button. Otherwise it
            // shows Voltar plus either Reservar on the last step or Avançar.
            if (Finalizado)
            {
                builder.OpenElement(81, "button");
                builder.AddAttribute(82, "class", "btn btn-success");
                builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navManager.NavigateTo("/reservas")));
                builder.AddContent(84, "Ir para Reservas");
                builder.CloseElement();
            }
            else if (PassoAtual == 0)
            {
                builder.OpenElement(85, "button");
                builder.AddAttribute(86, "class", "btn btn-success");
                builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Iniciar));
                builder.AddContent(88, "Iniciar");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(89, "button");
                builder.AddAttribute(90, "class", "btn btn-warning");
                // Voltar is disabled on step 1, matching the guard inside Voltar itself.
                builder.AddAttribute(91, "disabled", PassoAtual <= 1);
                builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Voltar));
                builder.AddContent(93, "Voltar");
                builder.CloseElement();

                if (PassoAtual == TotalPassos)
                {
                    builder.OpenElement(94, "button");
                    builder.AddAttribute(95, "class", "btn btn-success");
                    builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EfetivarReserva));
                    builder.AddContent(97, "Reservar");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(98, "button");
                    builder.AddAttribute(99, "class", "btn btn-success");
                    // Avançar's disabled state is recomputed from PassoAtualEhValido on each
                    // render, and that call may itself update the status of steps 1 and 2.
                    builder.AddAttribute(100, "disabled", !PassoAtualEhValido());
                    builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Avancar));
                    builder.AddContent(102, "Avançar");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Shows the chosen space's name, type and description, or a hint when no space is
        /// selected.
        /// </summary>
        private void CorpoCardEspaco(RenderTreeBuilder builder)
        {
            if (Reserva.EspacoEstaSelecionado)
            {
                builder.OpenElement(0, "h5");
                builder.AddAttribute(1, "class", "card-title");
                builder.AddContent(2, Reserva.Espaco.Nome);
                builder.CloseElement();
                builder.OpenElement(3, "h6");
                builder.AddContent(4, Reserva.Espaco.TipoEspaco);
                builder.CloseElement();
                builder.AddContent(5, Reserva.Espaco.Descricao);
                return;
            }
            builder.AddMarkupContent(6, "<h5 class=\"card-title\">Espaço</h5>\n<p class=\"card-text\"><small class=\"text-muted\">duplo clique na tela que irá abrir para escolher o espaço</small></p>");
        }

        /// <summary>
        /// With a space selected, shows its capacity and a button to change it; otherwise it shows
        /// a button to pick one. Both buttons open the same modal.
        /// </summary>
        private void RodapeCardEspaco(RenderTreeBuilder builder)
        {
            if (Reserva.EspacoEstaSelecionado)
            {
                builder.OpenElement(0, "p");
                builder.AddAttribute(1, "class", "card-text");
                builder.OpenElement(2, "small");
                builder.AddAttribute(3, "class", "text-muted");
                builder.AddContent(4, "Capacidade: ");
                builder.AddContent(5, Reserva.Espaco.Capacidade);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenRegion(6);
                RenderizarBotaoEmLinha(builder, "btn btn-warning btn-sm btn-block", "Alterar Espaço", modalEspaco.Open);
                builder.CloseRegion();
                return;
            }
            builder.OpenRegion(7);
            RenderizarBotaoEmLinha(builder, "btn btn-primary btn-sm btn-block", "Selecionar Espaço", modalEspaco.Open);
            builder.CloseRegion();
        }

        /// <summary>
        /// Date input bound in both directions. The yyyy-MM-dd invariant format is the value format
        /// of an HTML date input, and CreateBinder parses changes back through the Data setter so
        /// the date rule runs.
        /// </summary>
        private void CorpoCardData(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "class", "form-control text-center ");
            builder.AddAttribute(2, "type", "date");
            builder.AddAttribute(3, "value", BindConverter.FormatValue(Data, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime valor) => Data = valor, Data, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }

        /// <summary>
        /// Shows the mode switch only for spaces that allow the choice. Below it comes either the
        /// two period checkboxes or the two time inputs, depending on Reserva.PorPeriodo.
        /// </summary>
        private void CorpoCardPeriodoHorario(RenderTreeBuilder builder)
        {
            if (Reserva.PossoEscolherPeriodoOuHorario)
            {
                builder.OpenRegion(0);
                RenderizarChave(builder, "Por Horario", "Por Periodo", "autorizado", Reserva.PorPeriodo, AlterarFlagPeriodo);
                builder.CloseRegion();
                builder.AddMarkupContent(1, "<br>\n<hr>\n<br>");
            }

            if (Reserva.PorPeriodo)
            {
                builder.AddMarkupContent(2, "<label class>Selecione o(s) Periodo(s): </label>");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "align-items-center justify-content-center");
                builder.OpenRegion(5);
                // The checked state comes from the backing field while writes go through the
                // property, so the setter's side effects run on every click.
                RenderizarCaixaPeriodo(builder, "periodoManha", "Manha", _periodoManha, PeriodoManha, valor => PeriodoManha = valor);
                builder.CloseRegion();
                builder.OpenRegion(6);
                RenderizarCaixaPeriodo(builder, "periodoTarde", "Tarde", _periodoTarde, PeriodoTarde, valor => PeriodoTarde = valor);
                builder.CloseRegion();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row align-items-center justify-content-center");
            builder.OpenRegion(9);
            RenderizarCampoHora(builder, "Horário Inicio: ", HoraInicio, valor => HoraInicio = valor);
            builder.CloseRegion();
            builder.OpenRegion(10);
            RenderizarCampoHora(builder, "Horário Fim: ", HoraFim, valor => HoraFim = valor);
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Footer for step 3. It lists the space's reservations for the chosen date and offers the
        /// availability check, enabled by PossoValidarDisponibilidade.
        /// </summary>
        private void RodapeCardPeriodoHorario(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "col-6 btn btn-primary btn-sm btn-block");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MostrarReservasDoEspaco));
            builder.AddContent(5, " Mostrar Reservas");
            builder.CloseElement();
            builder.OpenRegion(6);
            RenderizarBotaoVerificar(builder, PossoValidarDisponibilidade, 3);
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Parking card body, which always shows the switch. With parking on, it shows either the
        /// chosen area with its period checkboxes or a hint to select one.
        /// </summary>
        private void CorpoCardEstacionamento(RenderTreeBuilder builder)
        {
            builder.OpenRegion(0);
            RenderizarChave(builder, "Não Quero Reservar", "Quero Usar", "usaEstacionamento", Reserva.UsaEstacionamento, AlterarFlagEstacionamento);
            builder.CloseRegion();
            builder.AddMarkupContent(1, "<br>\n<hr>\n<br>");

            if (!Reserva.UsaEstacionamento)
            {
                return;
            }

            if (Reserva.EstacionamentoId > 0)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "col");
                builder.AddMarkupContent(6, "<h5 class=\"card-title\">Estacionamento</h5>");
                builder.OpenElement(7, "h6");
                builder.AddContent(8, Reserva.Estacionamento?.TipoEspaco);
                builder.CloseElement();
                builder.AddContent(9, Reserva.Estacionamento?.Descricao);
                builder.CloseElement();
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "col");
                builder.AddMarkupContent(12, "<label class>Selecione o(s) Periodo(s): </label>");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "align-items-center justify-content-center");
                builder.OpenRegion(15);
                RenderizarCaixaPeriodo(builder, "periodoManhaEstacionamento", "Manha", PeriodoManhaEstacionamento, PeriodoManhaEstacionamento, valor => PeriodoManhaEstacionamento = valor);
                builder.CloseRegion();
                builder.OpenRegion(16);
                RenderizarCaixaPeriodo(builder, "periodoTardeEstacionamento", "Tarde", PeriodoTardeEstacionamento, PeriodoTardeEstacionamento, valor => PeriodoTardeEstacionamento = valor);
                builder.CloseRegion();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            builder.AddMarkupContent(17, "<h5 class=\"card-title\">Estacionamento</h5>\n<p class=\"card-text\"><small class=\"text-muted\">Clique em selecionar estacionamento e depois duplo clique na tela que irá abrir para escolher o estacionamento</small></p>");
        }

        /// <summary>
        /// Footer for step 4, rendered only when parking is used. It shows capacity and a change
        /// button for a chosen area, or a select button otherwise. Either way it adds the
        /// reserved-parking row with its own availability check.
        /// </summary>
        private void RodapeCardEstacionamento(RenderTreeBuilder builder)
        {
            if (!Reserva.UsaEstacionamento)
            {
                return;
            }

            if (Reserva.EstacionamentoId > 0)
            {
                builder.OpenElement(0, "p");
                builder.AddAttribute(1, "class", "card-text");
                builder.OpenElement(2, "small");
                builder.AddAttribute(3, "class", "text-muted");
                builder.AddContent(4, "Capacidade: ");
                builder.AddContent(5, Reserva.Estacionamento.Capacidade);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenRegion(6);
                RenderizarBotaoEmLinha(builder, "btn btn-warning btn-sm btn-block", "Alterar Estacionamento", modalEspacoEstacionamento.Open);
                builder.CloseRegion();
                builder.AddMarkupContent(7, "<br>");
                builder.OpenRegion(8);
                RenderizarLinhaReservasEstacionamento(builder, "col-6 btn btn-info btn-sm btn-block", " Estacionamentos Reservados");
                builder.CloseRegion();
                return;
            }

            builder.OpenRegion(9);
            RenderizarBotaoEmLinha(builder, "btn btn-primary btn-sm btn-block", "Selecionar Estacionamento", modalEspacoEstacionamento.Open);
            builder.CloseRegion();
            builder.AddMarkupContent(10, "<br>");
            builder.OpenRegion(11);
            RenderizarLinhaReservasEstacionamento(builder, "col-6 btn btn-info btn-sm btn-block ", "Estacionementos Reservados");
            builder.CloseRegion();
        }

        /// <summary>
        /// Summary for the last step. A missing space or user is shown as fallback text, and dates
        /// and times use the current culture's short formats.
        /// </summary>
        private void CorpoCardFinal(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h5 class=\"card-title\">Resumo da Reserva</h5>");
            builder.OpenElement(1, "p");
            builder.AddAttribute(2, "class", "card-text");
            builder.AddContent(3, "Espaço: [ ");
            builder.AddContent(4, Reserva.Espaco != null ? EnumExtensions.ObterNome(Reserva.Espaco.TipoEspaco) : "indefinido");
            builder.AddContent(5, " ]  ");
            builder.AddContent(6, Reserva.Espaco != null ? Reserva.Espaco.Nome : "não definido");
            builder.AddMarkupContent(7, " <br>\nPessoa: ");
            builder.AddContent(8, Reserva.Usuario != null ? Reserva.Usuario.Nome : "não definido");
            builder.AddMarkupContent(9, " <br>\nData  : ");
            builder.AddContent(10, Reserva.Data.ToShortDateString());
            builder.AddMarkupContent(11, " <br>\nInicio: ");
            builder.AddContent(12, Reserva.HoraInicio.ToShortTimeString());
            builder.AddMarkupContent(13, " <br>\nFinal : ");
            builder.AddContent(14, Reserva.HoraFim.ToShortTimeString());
            builder.AddMarkupContent(15, " <br>");
            if (Reserva.UsaEstacionamento)
            {
                builder.AddContent(16, "Estacionamento: ");
                builder.AddContent(17, EnumExtensions.ObterNome(Reserva.PeriodoEstacionamento));
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Adds a space-and-date line under the modal heading only on step 3 with a space chosen,
        /// or on step 4 with a parking area chosen.
        /// </summary>
        private void TituloModalReservas(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<b>Reservas!</b>");
            if (PassoAtual == 3 && Reserva != null && Reserva.Espaco != null)
            {
                builder.OpenRegion(1);
                RenderizarFiltroReservas(builder, Reserva?.Espaco?.Nome, Reserva?.Data.ToShortDateString());
                builder.CloseRegion();
            }
            if (PassoAtual == 4 && Reserva != null && Reserva.Estacionamento != null)
            {
                builder.OpenRegion(2);
                RenderizarFiltroReservas(builder, Reserva?.Estacionamento?.Nome, Reserva?.Data.ToShortDateString());
                builder.CloseRegion();
            }
        }

        /// <summary>
        /// Static because it uses only its arguments; it renders the filter line shown under the
        /// reservations modal title.
        /// </summary>
        private static void RenderizarFiltroReservas(RenderTreeBuilder builder, string nomeEspaco, string data)
        {
            builder.OpenElement(0, "p");
            builder.AddContent(1, "Espaço: ");
            builder.OpenElement(2, "strong");
            builder.AddContent(3, nomeEspaco);
            builder.CloseElement();
            builder.AddContent(4, " - Data: ");
            builder.OpenElement(5, "strong");
            builder.AddContent(6, data);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The Passo's CssBage supplies the badge class, and the step number is shown as its text.
        /// </summary>
        private static void RenderizarIndicadorPasso(RenderTreeBuilder builder, Passo passo, string numero)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "nav-link");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", passo.CssBage);
            builder.AddContent(4, numero);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Full-width row button that runs the given action through an EventCallback bound to this
        /// component.
        /// </summary>
        private void RenderizarBotaoEmLinha(RenderTreeBuilder builder, string classe, string texto, Action acao)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", classe);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, acao));
            builder.AddContent(5, texto);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Row holding the reserved-parking listing button and the step 4 availability check,
        /// enabled by PossoValidarDisponibilidadeEstacionamento.
        /// </summary>
        private void RenderizarLinhaReservasEstacionamento(RenderTreeBuilder builder, string classe, string texto)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", classe);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MostrarReservasDoEstacionento));
            builder.AddContent(5, texto);
            builder.CloseElement();
            builder.OpenRegion(6);
            RenderizarBotaoVerificar(builder, PossoValidarDisponibilidadeEstacionamento, 4);
            builder.CloseRegion();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared availability button. The lambda captures passo, so each instance writes to the
        /// status of its own step, 3 or 4.
        /// </summary>
        private void RenderizarBotaoVerificar(RenderTreeBuilder builder, bool habilitado, int passo)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "col-6 btn btn-success btn-sm btn-block");
            builder.AddAttribute(2, "disabled", !habilitado);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ValidarDisponibilidadeDaReserva(passo)));
            builder.AddContent(4, "Verificar Disponibilidade");
            builder.CloseElement();
        }

        /// <summary>
        /// Close button for the modals, which runs the given action to close that modal.
        /// </summary>
        private void RenderizarBotaoFechar(RenderTreeBuilder builder, Action fechar)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-secondary");
            builder.AddAttribute(3, "data-dismiss", "modal");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, fechar));
            builder.AddContent(5, "Close");
            builder.CloseElement();
        }

        /// <summary>
        /// Switch-style checkbox with a label on each side. The checked attribute reflects the
        /// current flag, and changes reach the handler as ChangeEventArgs, which the handler parses
        /// itself.
        /// </summary>
        private void RenderizarChave(RenderTreeBuilder builder, string textoDesligado, string textoLigado, string id, bool ligado, Action<ChangeEventArgs> aoAlterar)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex justify-content-around");
            builder.OpenElement(4, "div");
            builder.AddContent(5, textoDesligado);
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "nav-link");
            builder.AddAttribute(8, "aria-current", "page");
            builder.AddAttribute(9, "href", "#");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "form-check form-switch");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "class", "form-check-input");
            builder.AddAttribute(14, "type", "checkbox");
            builder.AddAttribute(15, "id", id);
            builder.AddAttribute(16, "checked", ligado);
            builder.AddAttribute(17, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, aoAlterar));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddContent(19, textoLigado);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Period checkbox. The checked attribute shows marcado, while the binder turns each change
        /// into a bool and passes it to definir, which assigns one of the period properties.
        /// </summary>
        private void RenderizarCaixaPeriodo(RenderTreeBuilder builder, string id, string rotulo, bool marcado, bool valor, Action<bool> definir)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-check");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            builder.AddAttribute(4, "class", "form-check-input");
            builder.AddAttribute(5, "id", id);
            builder.AddAttribute(6, "checked", marcado);
            builder.AddAttribute(7, "value", BindConverter.FormatValue(valor));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, definir, valor));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(9, "label");
            builder.AddAttribute(10, "class", "form-check-label");
            builder.AddAttribute(11, "for", id);
            builder.AddContent(12, rotulo);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Time input showing hora as HH:mm:ss in the invariant culture. The binder parses changes
        /// back and passes them to definir, where the setters drop the minutes.
        /// </summary>
        private void RenderizarCampoHora(RenderTreeBuilder builder, string rotulo, DateTime hora, Action<DateTime> definir)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenElement(2, "label");
            builder.AddContent(3, rotulo);
            builder.CloseElement();
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "class", "form-control text-center ");
            builder.AddAttribute(6, "type", "time");
            builder.AddAttribute(7, "value", BindConverter.FormatValue(hora, "HH:mm:ss", CultureInfo.InvariantCulture));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, definir, hora, "HH:mm:ss", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
