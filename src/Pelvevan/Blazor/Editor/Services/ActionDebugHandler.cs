/*
 * Runs a user action or a method action under debugging and passes the action handler's debug
 * events on to the editor through callback properties and events. RunDebug picks the run path from
 * the runtime type of StartingAction. Each path builds its input data from the action's
 * DebugConfiguration, subscribes its relay methods to an ActionHandler, awaits the run, and
 * unsubscribes in a finally block. When a breakpoint is hit, the paused action, its position and
 * its TaskCompletionSource are stored. The public stepping methods then complete that source with
 * a BreakpointResult, which resumes the paused run. ActionRunning, BreakPointActive and DebugMode
 * are shared state, and the run and stepping methods raise OnDebugStatusChange after they change
 * it.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelvevan.Application;
using Pelvevan.BusinessEntities;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using System.Runtime.CompilerServices;

namespace Pelvevan.Blazor.Editor.Services
{
    public class ActionDebugHandler
    {
        /// <summary>
        /// Raised from HandleBreakpointHit only after DebuggingAction, BreakpointPosition and
        /// TaskCompletionSource are stored, so a subscriber can already read them.
        /// </summary>
        public System.Action<IAction, BreakpointPosition, CancellationTokenSource> OnBreakpointHit { get; set; }
        /// <summary>
        /// Raised by every stepping method and by StopAction with the paused action, just before
        /// the stored completion source is completed.
        /// </summary>
        public System.Action<IAction> OnBreakpointContinue { get; set; }
        /// <summary>
        /// Gets the handler's step-into request with its ActionHandler, completion source and
        /// cancellation source passed through unchanged.
        /// </summary>
        public System.Action<IAction, ActionHandler, TaskCompletionSource<bool>, CancellationTokenSource> OnStepIntoInitated { get; set; }
        public System.Action<TaskCompletionSource<bool>, CancellationTokenSource> OnStepOut { get; set; }

        private readonly IValueEvaluatorService valueEvaluator;
        private readonly IActionService actionService;

        /// <summary>
        /// Set by the second constructor or created during a run. RunUserAction always replaces it
        /// with a new handler, while RunMethodAction reuses it if one already exists.
        /// </summary>
        private ActionHandler actionHandler;
        private readonly PelvevanSolution solution;
        public ActionHandler DebugActionHandler { get; private set; }

        /// <summary>
        /// Only UserAction and MethodAction start a run in RunDebug; for any other type RunDebug
        /// only raises OnActionFinished.
        /// </summary>
        public IAction StartingAction { get; set; }
        readonly JsonSerializerSettings jsonSerializerSettings;

        public IServiceProvider ServiceProvider { get; }
        private readonly IMathService mathService;

        public IAction DebuggingAction { get; set; }
        public BreakpointPosition BreakpointPosition { get; set; }
        public bool DebugMode { get; set; }
        public ActionDebugHandler Parent { get; set; }
        /// <summary>
        /// Set to true before the relays are subscribed and cleared in the run's finally block;
        /// StopAction clears it earlier.
        /// </summary>
        public bool ActionRunning;
        public bool BreakPointActive;
        /// <summary>
        /// Holds the source from the latest breakpoint and is never reset. A second stepping call
        /// on the same pause therefore reaches TrySetResult on an already completed source, which
        /// returns false and changes nothing.
        /// </summary>
        public TaskCompletionSource<BreakpointResult> TaskCompletionSource { get; set; }

        public System.Action OnDebugStatusChange { get; set; }
        public System.Action OnActionFinished { get; set; }

        public event System.Action<InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
        public event System.Action<PelvevanActionRequest, TaskCompletionSource<PelvevanActionResult>, CancellationTokenSource> OnSbeFormSubmit;

        /// <summary>
        /// GetRequiredService throws if any of the four services is not registered. This
        /// constructor leaves actionHandler null and DebugMode false.
        /// </summary>
        public ActionDebugHandler(IAction startingAction, IServiceProvider serviceProvider, PelvevanSolution solution)
        {
            ServiceProvider = serviceProvider;
            this.valueEvaluator = serviceProvider.GetRequiredService<IValueEvaluatorService>();
            this.actionService = serviceProvider.GetRequiredService<IActionService>();
            this.solution = solution;
            this.jsonSerializerSettings = serviceProvider.GetRequiredService<JsonSerializerSettings>();
            this.mathService = serviceProvider.GetRequiredService<IMathService>();
            StartingAction = startingAction;
        }

        /// <summary>
        /// A method action run on this instance uses the given handler instead of creating one, but
        /// a user action run still replaces it.
        /// </summary>
        public ActionDebugHandler(IAction startingAction, IServiceProvider serviceProvider, PelvevanSolution solution, ActionHandler actionHandler)
           : this(startingAction, serviceProvider, solution)
        {
            this.actionHandler = actionHandler;
            this.DebugMode = true;
        }

        /// <summary>
        /// isSubAction only affects method actions. An exception from either run path is caught
        /// here and not rethrown.
        /// </summary>
        public async Task RunDebug(bool isSubAction = false)
        {
            try
            {
                switch (StartingAction)
                {
                    case UserAction userAction:
                        await RunUserAction(userAction);
                        break;
                    case MethodAction methodAction:
                        await RunMethodAction(methodAction, isSubAction);
                        break;
                }
            }
            catch (Exception e)
            {

            }
            finally
            {
                // Raised whether the run finished normally or threw.
                OnActionFinished?.Invoke();
            }
        }

        private async Task RunUserAction(UserAction incomingUserAction)
        {
            // The JSON round trip gives the run a separate UserAction instance rather than the one
            // held in StartingAction.
            var methodSerilized = JsonConvert.SerializeObject(incomingUserAction, jsonSerializerSettings);
            var userAction = JsonConvert.DeserializeObject<UserAction>(methodSerilized, jsonSerializerSettings);

            var requireActionVariables = new List<ActionVariable>();
            PelvevanBusinessEntity Sbe = null;
            // BusinessEntity mode loads one record using only the first debug parameter, its Value
            // and its Result as a string; any further parameters are not read.
            switch (userAction.DebugConfiguration.DebugSourceMode)
            {
                case DebugSourceModes.BusinessEntity:
                    var controllerService = ServiceProvider.GetRequiredService<IControllerService>();
                    Sbe = await controllerService.GetSbeAsync(userAction.DebugConfiguration.Parameters.FirstOrDefault().Value, userAction.DebugConfiguration.Parameters.FirstOrDefault().Result.ToString());
                    break;
                case DebugSourceModes.Input:
                    break;
            }

            this.ActionRunning = true;
            OnDebugStatusChange?.Invoke();
            // Each user action run gets a new handler with a fresh Guid, which replaces any
            // handler set earlier.
            this.actionHandler = actionService.GetNewActionHandler(Guid.NewGuid());
            this.actionHandler.OnStepIntoInitiated += HandleStepIntoInitiation;
            this.actionHandler.OnStepOut += HandleStepOut;
            this.actionHandler.OnInputRequest += HandleInputRequest;
            this.actionHandler.OnSbeFormSubmit += HandlerSbeFormSubmit;
            this.actionHandler.OnBreakpointHit += HandleBreakpointHit;

            try
            {
                // In Input mode Sbe stays null and the run gets no record data.
                await this.actionHandler.RunUserAction(solution, userAction, Sbe?.Data);
            }

            catch (Exception e)
            {
            }
            finally
            {
                // Unsubscribing is needed because the handler stays in the field and
                // RunMethodAction subscribes again on a reused handler; otherwise every event
                // would reach these relays more than once.
                this.actionHandler.OnInputRequest -= HandleInputRequest;
                this.actionHandler.OnSbeFormSubmit -= HandlerSbeFormSubmit;
                this.actionHandler.OnStepIntoInitiated -= HandleStepIntoInitiation;
                this.actionHandler.OnStepOut -= HandleStepOut;
                this.actionHandler.OnBreakpointHit -= HandleBreakpointHit;
                ActionRunning = false;
                OnDebugStatusChange?.Invoke();
            }
        }

        /// <summary>
        /// Passes the request through unchanged; if nothing subscribes to OnSbeFormSubmit, nothing
        /// here completes the source.
        /// </summary>
        private void HandlerSbeFormSubmit(PelvevanActionRequest request, TaskCompletionSource<PelvevanActionResult> source, CancellationTokenSource ct)
        {
            OnSbeFormSubmit?.Invoke(request, source, ct);
        }

        void HandleInputRequest(InputAction action, TaskCompletionSource<bool> source, CancellationTokenSource ct)
        {
            OnInputActionRequest?.Invoke(action, source, ct);
        }

        private void HandleStepIntoInitiation(IAction action, ActionHandler ah, TaskCompletionSource<bool> taskCompelationSource, CancellationTokenSource ct)
        {
            OnStepIntoInitated?.Invoke(action, ah, taskCompelationSource, ct);
        }

        private void HandleStepOut(TaskCompletionSource<bool> tc, CancellationTokenSource ct)
        {
            OnStepOut?.Invoke(tc, ct);
        }

        /// <summary>
        /// The state is stored before the events are raised so that subscribers see the paused
        /// action. The cancellation source is passed on but not kept.
        /// </summary>
        private void HandleBreakpointHit(IAction action, BreakpointPosition breakpointPosition, TaskCompletionSource<BreakpointResult> taskSource, CancellationTokenSource ct)
        {
            this.DebuggingAction = action;
            this.BreakpointPosition = breakpointPosition;
            TaskCompletionSource = taskSource;
            this.BreakPointActive = true;
            OnDebugStatusChange?.Invoke();
            OnBreakpointHit?.Invoke(action, breakpointPosition, ct);
        }

        /// <summary>
        /// Returns the handler's ReturnAction, or null if the run threw; RunDebug does not use the
        /// result.
        /// </summary>
        private async Task<ReturnAction?> RunMethodAction(MethodAction methodAction, bool isSubAction = false)
        {
            ReturnAction? returnAction = null;

            // A top-level run works on a JSON copy, while a sub-action run uses the instance it
            // was given.
            if (!isSubAction)
            {
                var methodSerilized = JsonConvert.SerializeObject(methodAction, jsonSerializerSettings);
                methodAction = JsonConvert.DeserializeObject<MethodAction>(methodSerilized, jsonSerializerSettings);
            }

            var requireActionVariables = new List<ActionVariable>();
            // Only BusinessEntity mode builds incoming variables; in any other mode the handler
            // gets an empty list.
            switch (methodAction.DebugConfiguration.DebugSourceMode)
            {
                case DebugSourceModes.BusinessEntity:

                    foreach (var requiredAvm in methodAction.RequiredIncomingVariablesMeta)
                    {
                        switch (requiredAvm.Type)
                        {
                            case ActionVariableTypes.BusinessEntity:
                                var controllerService = ServiceProvider.GetRequiredService<IControllerService>();
                                // requiredAvm.Variable serves as the record key within
                                // BusinessEntityName. A record that is null or NotFound is
                                // skipped, so that variable is left out of the list instead of
                                // added empty.
                                var sbe = await controllerService.GetSbeAsync(requiredAvm.BusinessEntityName, requiredAvm.Variable);
                                if (sbe == null || sbe.NotFound)
                                {
                                    continue;
                                }
                                requireActionVariables.Add(new ActionVariable(methodAction, requiredAvm.Name, sbe.Data, (ActionVariableTypes)requiredAvm.Type));
                                continue;

                            case ActionVariableTypes.NotDefined:
                            case ActionVariableTypes.CalculatedValue:
                            case ActionVariableTypes.Text:
                            case ActionVariableTypes.String:
                            case ActionVariableTypes.Number:
                            case ActionVariableTypes.Integer:
                            case ActionVariableTypes.Decimal:
                            case ActionVariableTypes.Boolean:
                            case ActionVariableTypes.Date:
                                // For scalar types, the Variable text is evaluated as a
                                // ValueAtCode parameter in the context of this method action.
                                var value = this.valueEvaluator.GetParameterValue(new PelvevanParameter()
                                {
                                    ParameterType = PelvevanParameterType.ValueAtCode,
                                    Value = requiredAvm.Variable.ToString()
                                }, methodAction);

                                // A CalculatedValue is passed through CalculateExpression. Only on
                                // Success does the result's string replace the value; any other
                                // result keeps the evaluated text.
                                if (requiredAvm.Type == ActionVariableTypes.CalculatedValue)
                                {
                                    var res = mathService.CalculateExpression(value);

                                    if (res.Result == PelvevanActionResult.PelvevanActionsResults.Success)
                                    {
                                        value = res.ResultObject.ToString();
                                    }
                                }

                                requireActionVariables.Add(new ActionVariable(methodAction, requiredAvm.Name, value, (ActionVariableTypes)requiredAvm.Type));
                                continue;

                            // Types not listed above add no variable.
                            default:
                                continue;
                        }
                    }
                    break;
            }

            this.ActionRunning = true;
            OnDebugStatusChange?.Invoke();
            // The handler is created only if neither the constructor nor an earlier run has set
            // one.
            if (actionHandler == null) actionHandler = actionService.GetNewActionHandler(Guid.NewGuid());
            this.actionHandler.OnStepIntoInitiated += HandleStepIntoInitiation;
            this.actionHandler.OnStepOut += HandleStepOut;
            this.actionHandler.OnInputRequest += HandleInputRequest;
            this.actionHandler.OnSbeFormSubmit += HandlerSbeFormSubmit;
            this.actionHandler.OnBreakpointHit += HandleBreakpointHit;

            try
            {
                // The flag is set on the instance being run, which is the JSON copy for a
                // top-level run.
                methodAction.RunAsSubAction = isSubAction;
                returnAction = await this.actionHandler.RunMethodAction(solution, methodAction, requireActionVariables);
            }
            catch (Exception e)
            {
            }
            finally
            {
                this.actionHandler.OnInputRequest -= HandleInputRequest;
                this.actionHandler.OnStepIntoInitiated -= HandleStepIntoInitiation;
                this.actionHandler.OnSbeFormSubmit -= HandlerSbeFormSubmit;
                this.actionHandler.OnStepOut -= HandleStepOut;
                this.actionHandler.OnBreakpointHit -= HandleBreakpointHit;
                ActionRunning = false;
                OnDebugStatusChange?.Invoke();
            }
            return returnAction;
        }

        /// <summary>
        /// All five resume methods follow one order: clear BreakPointActive, announce it, report
        /// the paused action, then complete the stored source. They differ only in the
        /// BreakpointResult they send. Before any breakpoint is hit the source is null and nothing
        /// is completed.
        /// </summary>
        public async Task ContinueDebugging()
        {
            BreakPointActive = false;
            OnDebugStatusChange?.Invoke();
            OnBreakpointContinue?.Invoke(DebuggingAction);
            TaskCompletionSource?.TrySetResult(BreakpointResult.Continue);
        }

        public async Task NextStep()
        {
            BreakPointActive = false;
            OnDebugStatusChange?.Invoke();
            OnBreakpointContinue?.Invoke(DebuggingAction);
            TaskCompletionSource?.TrySetResult(BreakpointResult.ToNextStep);
        }

        public async Task StepInto()
        {
            BreakPointActive = false;
            OnDebugStatusChange?.Invoke();
            OnBreakpointContinue?.Invoke(DebuggingAction);
            TaskCompletionSource?.TrySetResult(BreakpointResult.StepInto);
        }

        public async Task StepOut()
        {
            BreakPointActive = false;
            OnDebugStatusChange?.Invoke();
            OnBreakpointContinue?.Invoke(DebuggingAction);
            TaskCompletionSource?.TrySetResult(BreakpointResult.StepOut);
        }

        public async Task NextAction()
        {
            BreakPointActive = false;
            OnDebugStatusChange?.Invoke();
            OnBreakpointContinue?.Invoke(DebuggingAction);
            TaskCompletionSource?.TrySetResult(BreakpointResult.MoveToNextAction);
        }

        /// <summary>
        /// Unlike the stepping methods, this clears ActionRunning at once, ahead of the run's own
        /// finally block, and sends Cancel to the paused run.
        /// </summary>
        public async Task StopAction()
        {
            BreakPointActive = false;
            ActionRunning = false;
            OnDebugStatusChange?.Invoke();
            OnBreakpointContinue?.Invoke(DebuggingAction);
            TaskCompletionSource?.TrySetResult(BreakpointResult.Cancel);
        }

        /// <summary>
        /// Only sets the flag and announces it; a run starts only through RunDebug.
        /// </summary>
        public async Task StartDebug()
        {
            DebugMode = true;
            OnDebugStatusChange?.Invoke();
        }

        public async Task CancelDebug()
        {
            DebugMode = false;
            OnDebugStatusChange?.Invoke();
        }
    }
}
