using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Pelvevan.Application;
using Pelvevan.BusinessControllers;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// Runs a user or method action step by step for the debugger. From the starting action it walks
/// the flow, following Action, SecondAction or ThirdAction as each step decides, and keeps on
/// every step the variables it received, made and passes on.
/// Before and after each step, and around the setup of a method caller, it stops where a
/// breakpoint is set or while the user steps: it raises OnBreakpointHit and waits for the
/// BreakpointResult. A method caller the user steps into (or whose method holds a breakpoint)
/// runs its method on a new handler announced by OnStepIntoInitiated, and OnStepOut follows when
/// the method returns. An Input step raises OnInputRequest and an entity form step OnSbeFormSubmit,
/// and wait for the answer. Each event hands over a token source whose cancellation (the editor
/// going away while it waits) ends the run; Cancel at a breakpoint ends it too.
/// </summary>
public class ActionHandler
{
    private const string ActionNameOutput = "ActionName";
    private const string ActionDescriptionOutput = "ActionDescription";

    private readonly IServiceProvider serviceProvider;

    private CancellationTokenSource cancellation;
    private bool isSubHandler;
    private PelvevanSolution solution;
    private EntityRecordStore records;
    private bool cancelOnError;
    private IBusinessEntity startRecord;
    private List<ActionVariable> startVariables = new();

    /// <summary>False for a called method the debugger does not show: it runs without stopping.</summary>
    private bool showsInDebugger = true;
    /// <summary>Stop at the next stop position, whether a breakpoint is set there or not.</summary>
    private bool stepping;
    /// <summary>While stepping, stop only before the next step (Next action).</summary>
    private bool toNextAction;
    private bool stepIntoRequested;
    private bool stepOutRequested;

    public ActionHandler(Guid handlerId, IServiceProvider serviceProvider)
    {
        HandlerId = handlerId;
        this.serviceProvider = serviceProvider;
    }

    public Guid HandlerId { get; }

    /// <summary>
    /// The run stopped at a step: the step, where at the step, the source to answer with how the
    /// run goes on, and the token source of the wait.
    /// </summary>
    public event Action<IAction, BreakpointPosition, TaskCompletionSource<BreakpointResult>, CancellationTokenSource> OnBreakpointHit;

    /// <summary>
    /// The run steps into the method (the instance that runs) on the given handler; the run waits
    /// until the source is completed.
    /// </summary>
    public event Action<IAction, ActionHandler, TaskCompletionSource<bool>, CancellationTokenSource> OnStepIntoInitiated;

    /// <summary>
    /// The stepped-into method returned (or its run ended); the run waits until the source is
    /// completed.
    /// </summary>
    public event Action<TaskCompletionSource<bool>, CancellationTokenSource> OnStepOut;

    /// <summary>
    /// An Input step asks for its values; true takes the values entered in its InputParameters
    /// (InputValue), false discards the form and ends the run.
    /// </summary>
    public event Action<InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputRequest;

    /// <summary>
    /// An entity form step shows its record (request parameters "PelvevanBusinessController",
    /// "PelvevanBusinessEntity" and "IEntityFormAction"); Success with the record in ResultObject
    /// goes on, any other result ends the run.
    /// </summary>
    public event Action<PelvevanActionRequest, TaskCompletionSource<PelvevanActionResult>, CancellationTokenSource> OnSbeFormSubmit;

    /// <summary>
    /// Runs the user action against the record of its business controller.
    /// </summary>
    public async Task RunUserAction(PelvevanSolution solution, UserAction userAction, IBusinessEntity data)
    {
        Begin(solution, userAction.CancelOnError);
        startRecord = data;
        await RunChain(userAction, new List<ActionVariable>(), new List<ActionVariable>());
    }

    /// <summary>
    /// Runs the method with the given inputs (matched to its inputs by name); the Return step that
    /// ended it, or null when the run ended without one.
    /// </summary>
    public async Task<ReturnAction> RunMethodAction(PelvevanSolution solution, MethodAction method, List<ActionVariable> variables)
    {
        Begin(solution, method.CancelOnError);
        startVariables = variables ?? new List<ActionVariable>();
        var result = await RunChain(method, new List<ActionVariable>(), new List<ActionVariable>());
        return result.Kind == FlowKind.Return ? result.ReturnAction : null;
    }

    private CancellationToken Token => cancellation.Token;

    private void Begin(PelvevanSolution solution, bool cancelOnError)
    {
        if (!isSubHandler)
        {
            if (cancellation == null || cancellation.IsCancellationRequested)
            {
                cancellation = new CancellationTokenSource();
            }
            showsInDebugger = true;
            stepping = false;
            toNextAction = false;
        }
        stepIntoRequested = false;
        stepOutRequested = false;
        this.solution = solution;
        this.cancelOnError = cancelOnError;
        records = new EntityRecordStore(serviceProvider, solution);
    }

    #region Flow

    /// <summary>
    /// Runs the steps from start on until the chain ends or a step leaves it (break, continue,
    /// return, stop).
    /// </summary>
    private async Task<FlowResult> RunChain(IAction start, List<ActionVariable> variables, List<ActionVariable> indexVariables)
    {
        var passed = new FlowResult { Kind = FlowKind.End, Variables = variables, IndexVariables = indexVariables };
        var current = start;
        while (current != null)
        {
            var result = await RunStep(current, passed.Variables, passed.IndexVariables);
            if (result.Kind != FlowKind.Next)
            {
                return result;
            }
            passed = result;
            current = result.Next;
        }
        passed.Kind = FlowKind.End;
        passed.Next = null;
        return passed;
    }

    private async Task<FlowResult> RunStep(IAction action, List<ActionVariable> variables, List<ActionVariable> indexVariables)
    {
        Token.ThrowIfCancellationRequested();
        Enter(action, variables, indexVariables);
        await Pause(action, BreakpointPosition.PreAction, action.PreActionBreakpoint);

        FlowResult result;
        try
        {
            result = await Execute(action);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            AddNote(action, "Error: " + e.Message);
            if (cancelOnError)
            {
                throw;
            }
            result = Next(action, action.Action);
        }

        await Pause(action, BreakpointPosition.PostAction, action.PostActionBreakpoint);
        return result;
    }

    /// <summary>
    /// The step receives the variables; until it makes its own it passes them on as they are.
    /// </summary>
    private void Enter(IAction action, List<ActionVariable> variables, List<ActionVariable> indexVariables)
    {
        action.IncomingCascadedVariables = new List<ActionVariable>(variables);
        action.IncomingIndexVariables = new List<ActionVariable>(indexVariables);
        action.OutgoingCascadedVariables = new List<ActionVariable>(variables);
        action.OutgoingIndexVariables = new List<ActionVariable>(indexVariables);
        action.LocalVariables = new List<ActionVariable>();

        foreach (var meta in OwnOutputs(action))
        {
            if (meta.LocalName == ActionNameOutput)
            {
                SetOutput(action, meta, action.Name);
            }
            else if (meta.LocalName == ActionDescriptionOutput)
            {
                SetOutput(action, meta, action.Description);
            }
        }
    }

    private async Task<FlowResult> Execute(IAction action)
    {
        switch (action)
        {
            case UserAction userAction:
                StartUserAction(userAction);
                return Next(userAction, userAction.Action);
            case MethodAction method:
                StartMethod(method);
                return Next(method, method.Action);
            case SetVariableAction setVariable:
                RunSetVariable(setVariable);
                return Next(setVariable, setVariable.Action);
            case IfAction ifAction:
                bool holds = ConstraintEvaluator.EvaluateOr(ifAction.OrConstraint, ifAction);
                return Next(ifAction, holds ? ifAction.Action : ifAction.SecondAction);
            case WhileLoopAction whileLoop:
                return await RunWhile(whileLoop);
            case LoopAction loop:
                return await RunLoop(loop);
            case BreakLoop breakLoop:
                return Leave(breakLoop, FlowKind.Break, breakLoop.LoopTarget);
            case ContinueLoop continueLoop:
                return Leave(continueLoop, FlowKind.Continue, continueLoop.LoopTarget);
            case ReturnAction returnAction:
                return RunReturn(returnAction);
            case DelayAction delay:
                await Task.Delay(TimeSpan.FromSeconds(Math.Max(0, delay.Seconds)), Token);
                return Next(delay, delay.Action);
            case MethodCallerAction caller:
                return await RunMethodCaller(caller);
            case InputAction input:
                return await RunInput(input);
            case CreateEntityFormAction createForm:
                return await RunEntityForm(createForm, createForm.TargetName, null, createForm.CreateParameters, createForm.UpsertOnConfirm);
            case UpdateEntityFormAction updateForm:
                return await RunEntityForm(updateForm, updateForm.TargetName, updateForm.TargetIdentifier, updateForm.UpdateParameters, updateForm.UpsertOnConfirm);
            case GetEntityAction getEntity:
                RunGetEntity(getEntity);
                return Next(getEntity, getEntity.Action);
            case GetEntityListAction getList:
                RunGetEntityList(getList);
                return Next(getList, getList.Action);
            case CreateEntityAction create:
                RunCreateEntity(create);
                return Next(create, create.Action);
            case UpdateEntityAction update:
                RunUpdateEntity(update);
                return Next(update, update.Action);
            case UpdateEntityListAction updateList:
                RunUpdateEntityList(updateList);
                return Next(updateList, updateList.Action);
            case DeleteEntityAction delete:
                RunDeleteEntity(delete);
                return Next(delete, delete.Action);
            case DeleteEntityListAction deleteList:
                RunDeleteEntityList(deleteList);
                return Next(deleteList, deleteList.Action);
            case GetLookupAction getLookup:
                RunGetLookup(getLookup);
                return Next(getLookup, getLookup.Action);
            case DataParserAction parser:
                RunDataParser(parser);
                return Next(parser, parser.Action);
        }

        var note = OutsideStepStandIn.Note(action);
        if (note != null)
        {
            AddNote(action, note);
            foreach (var meta in OwnOutputs(action).Where(m => !IsActionInfoOutput(m)))
            {
                SetOutput(action, meta, null);
            }
        }
        return Next(action, action.Action);
    }

    private static FlowResult Next(IAction action, IAction next)
    {
        return new FlowResult
        {
            Kind = FlowKind.Next,
            Next = next,
            Variables = action.OutgoingCascadedVariables,
            IndexVariables = action.OutgoingIndexVariables
        };
    }

    private static FlowResult Leave(IAction action, FlowKind kind, string loopTarget = null, ReturnAction returnAction = null)
    {
        return new FlowResult
        {
            Kind = kind,
            LoopTarget = loopTarget,
            ReturnAction = returnAction,
            Variables = action.OutgoingCascadedVariables,
            IndexVariables = action.OutgoingIndexVariables
        };
    }

    #endregion

    #region Debugger

    /// <summary>
    /// Stops when a breakpoint is set here or the user is stepping, and goes on as the answer says.
    /// </summary>
    private async Task Pause(IAction action, BreakpointPosition position, bool breakpointSet)
    {
        Token.ThrowIfCancellationRequested();
        // After Step into at a method caller its setup points are passed (unless a breakpoint is
        // set there), so the run goes straight into the method.
        bool passingSetup = stepIntoRequested && action is MethodCallerAction
            && position is BreakpointPosition.PreSetup or BreakpointPosition.PostSetup;
        bool stop = breakpointSet || (stepping && !passingSetup && (!toNextAction || position == BreakpointPosition.PreAction));
        var handlers = OnBreakpointHit;
        if (!showsInDebugger || !stop || handlers == null)
        {
            return;
        }

        var result = await WaitForAnswer<BreakpointResult>((source, waitCancellation) => handlers(action, position, source, waitCancellation));
        stepIntoRequested = false;
        switch (result)
        {
            case BreakpointResult.Continue:
                stepping = false;
                break;
            case BreakpointResult.ToNextStep:
                stepping = true;
                toNextAction = false;
                break;
            case BreakpointResult.MoveToNextAction:
                stepping = true;
                toNextAction = true;
                break;
            case BreakpointResult.StepInto:
                stepping = true;
                toNextAction = false;
                stepIntoRequested = action is MethodCallerAction && position != BreakpointPosition.PostAction;
                break;
            case BreakpointResult.StepOut:
                // The rest of a called method runs to its end (stopping only at breakpoints); the
                // caller then stops again.
                stepping = false;
                stepOutRequested = isSubHandler;
                break;
            case BreakpointResult.Cancel:
                cancellation.Cancel();
                Token.ThrowIfCancellationRequested();
                break;
        }
    }

    /// <summary>
    /// Raises an event with a new completion source and a token source for this wait, and waits
    /// for the answer. Cancelling the wait's token source, or the run's, ends the run.
    /// </summary>
    private async Task<T> WaitForAnswer<T>(Action<TaskCompletionSource<T>, CancellationTokenSource> raise)
    {
        var source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // One token source per wait: whoever keeps it can cancel only the wait it was given, not
        // a later one.
        var waitCancellation = new CancellationTokenSource();
        using (Token.Register(() => waitCancellation.Cancel()))
        {
            raise(source, waitCancellation);
            try
            {
                return await source.Task.WaitAsync(waitCancellation.Token);
            }
            catch (OperationCanceledException)
            {
                cancellation.Cancel();
                throw;
            }
        }
    }

    private static bool HasBreakpoints(IAction action)
    {
        return action.GetAllChildActions().Any(a => a.PreActionBreakpoint || a.PostActionBreakpoint
            || (a is MethodCallerAction caller && caller.PreSetupBreakpoint)
            || (a is ISetupDepandantAction setup && setup.PostSetupBreakpoint));
    }

    #endregion

    #region Variables

    /// <summary>
    /// The variables the step declares: outgoing (plain, cascaded, index) and local.
    /// </summary>
    private static List<ActionVariableMeta> OwnOutputs(IAction action) =>
        BaseAction.Union(action.GetAllOutGoingVariablesMetas(), action.GetLocalVariables());

    private static bool IsActionInfoOutput(ActionVariableMeta meta) => meta.LocalName is ActionNameOutput or ActionDescriptionOutput;

    private static bool Contains(List<ActionVariableMeta> metas, ActionVariableMeta meta) =>
        metas != null && metas.Any(m => BaseAction.SameVariable(m, meta));

    /// <summary>
    /// The step gives the variable of the definition a value: it shows among the step's local
    /// variables and is passed on as an index variable or a plain/cascaded one (a local-only
    /// definition is not passed on).
    /// </summary>
    private static ActionVariable SetOutput(IAction action, ActionVariableMeta meta, object value)
    {
        var variable = new ActionVariable
        {
            ID = meta.ID ?? Guid.NewGuid().ToString(),
            Name = meta.Name ?? meta.LocalName,
            Type = meta.Type ?? GuessType(value),
            Variable = value,
            SourceActionId = action.ActionId
        };
        Put(action.LocalVariables, variable);
        bool index = Contains(action.OutgoingIndexVariablesMeta, meta)
            || (meta.AccessType == ActionVariableAccessType.IndexItem && !Contains(action.OutgoingVariablesMeta, meta) && !Contains(action.OutgoingCascadedVariablesMeta, meta));
        bool localOnly = !index && action is BaseAction baseAction && Contains(baseAction.LocalVariablesMeta, meta)
            && !Contains(action.OutgoingVariablesMeta, meta) && !Contains(action.OutgoingCascadedVariablesMeta, meta);
        if (index)
        {
            Put(action.OutgoingIndexVariables, variable);
        }
        else if (!localOnly)
        {
            Put(action.OutgoingCascadedVariables, variable);
        }
        return variable;
    }

    /// <summary>
    /// The step's own outputs with this name (their local name, else their name).
    /// </summary>
    private static List<ActionVariableMeta> OutputsNamed(IAction action, string name)
    {
        return OwnOutputs(action).Where(m => !IsActionInfoOutput(m)
            && (string.Equals(m.LocalName, name, StringComparison.Ordinal) || string.Equals(m.Name, name, StringComparison.Ordinal))).ToList();
    }

    /// <summary>
    /// Gives the value to the outputs with this name; without such an output, to a local variable
    /// of that name that is passed on.
    /// </summary>
    private static void SetNamedOutput(IAction action, string name, object value, ActionVariableTypes? type)
    {
        name = string.IsNullOrEmpty(name) ? "Variable" : name;
        var metas = OutputsNamed(action, name);
        if (metas.Count == 0)
        {
            SetOutput(action, new ActionVariableMeta(action) { Name = name, Type = type ?? GuessType(value) }, value);
            return;
        }
        foreach (var meta in metas)
        {
            SetOutput(action, meta, ActionVariableResolver.Convert(value, meta.Type ?? type));
        }
    }

    /// <summary>
    /// Gives a variable the step received a new value; the step passes on the changed variable.
    /// </summary>
    private static void UpdateVariable(IAction action, ActionVariable existing, object value)
    {
        var updated = new ActionVariable
        {
            ID = existing.ID,
            Name = existing.Name,
            Type = existing.Type,
            Variable = ActionVariableResolver.Convert(value, existing.Type),
            SourceActionId = existing.SourceActionId
        };
        Put(action.LocalVariables, updated);
        bool inIndex = action.OutgoingIndexVariables.Any(v => v.ID == existing.ID);
        if (inIndex)
        {
            Put(action.OutgoingIndexVariables, updated);
        }
        if (!inIndex || action.OutgoingCascadedVariables.Any(v => v.ID == existing.ID))
        {
            Put(action.OutgoingCascadedVariables, updated);
        }
    }

    private static void Put(List<ActionVariable> variables, ActionVariable variable)
    {
        var index = variables.FindIndex(v => v.ID == variable.ID);
        if (index >= 0)
        {
            variables[index] = variable;
        }
        else
        {
            variables.Add(variable);
        }
    }

    /// <summary>
    /// Takes into the list the later values of its variables from the other list (a loop's
    /// variables after a round of its steps).
    /// </summary>
    private static void TakeChanges(List<ActionVariable> variables, List<ActionVariable> changed)
    {
        foreach (var variable in changed ?? new List<ActionVariable>())
        {
            var index = variables.FindIndex(v => v.ID == variable.ID);
            if (index >= 0 && !ReferenceEquals(variables[index], variable))
            {
                variables[index] = variable;
            }
        }
    }

    private static void AddNote(IAction action, string note)
    {
        action.LocalVariables ??= new List<ActionVariable>();
        action.LocalVariables.Add(new ActionVariable(action, OutsideStepStandIn.NoteName, note, ActionVariableTypes.Text));
    }

    private static ActionVariableTypes GuessType(object value) => value switch
    {
        null => ActionVariableTypes.Object,
        string => ActionVariableTypes.Text,
        bool => ActionVariableTypes.Boolean,
        int or long or short or byte => ActionVariableTypes.Integer,
        decimal or double or float => ActionVariableTypes.Decimal,
        DateTime => ActionVariableTypes.DateTime,
        DataTable => ActionVariableTypes.DataTable,
        IBusinessEntity or PelvevanBusinessEntity => ActionVariableTypes.BusinessEntity,
        PelvevanBusinessEntityList => ActionVariableTypes.BusinessEntityList,
        List<string> => ActionVariableTypes.StringList,
        List<decimal> => ActionVariableTypes.FloatList,
        _ => ActionVariableTypes.Object
    };

    #endregion

    #region Starting actions

    /// <summary>
    /// The record the user action runs on goes to its entity variables; its label and conditions
    /// are worked out against it for the debugger to show.
    /// </summary>
    private void StartUserAction(UserAction userAction)
    {
        if (startRecord == null)
        {
            return;
        }
        var entityOutputs = OwnOutputs(userAction)
            .Where(m => m.Type is ActionVariableTypes.BusinessEntity or ActionVariableTypes.ShortBusinessEntity).ToList();
        if (entityOutputs.Count == 0)
        {
            SetOutput(userAction, new ActionVariableMeta(userAction)
            {
                Name = startRecord.Configuration?.Name ?? userAction.TargetController,
                Type = ActionVariableTypes.BusinessEntity
            }, startRecord);
        }
        foreach (var meta in entityOutputs)
        {
            SetOutput(userAction, meta, startRecord);
        }

        if (userAction.DisplayLabel != null)
        {
            userAction.DisplayLabel.Result = ActionVariableResolver.GetText(userAction.DisplayLabel, userAction);
        }
        ConstraintEvaluator.EvaluateGroup(userAction.VisibleConstraints, userAction, startRecord);
        ConstraintEvaluator.EvaluateGroup(userAction.EnableConstraints, userAction, startRecord);
    }

    /// <summary>
    /// The inputs given to the method become its variables; a missing optional input takes its
    /// default value.
    /// </summary>
    private void StartMethod(MethodAction method)
    {
        var given = new List<ActionVariable>(startVariables.Where(v => v != null));
        foreach (var meta in method.RequiredIncomingVariablesMeta ?? new List<ActionVariableMeta>())
        {
            var input = given.FirstOrDefault(v => v.ID == meta.ID) ?? given.FirstOrDefault(v => v.Name == meta.Name);
            object value = null;
            if (input != null)
            {
                given.Remove(input);
                value = input.Variable;
            }
            else if (meta.DefaultValue != null && !string.IsNullOrEmpty(meta.DefaultValue.Value))
            {
                value = ActionVariableResolver.GetValue(meta.DefaultValue, method);
            }
            SetOutput(method, meta, ActionVariableResolver.Convert(value, meta.Type));
        }
        foreach (var input in given)
        {
            SetOutput(method, new ActionVariableMeta(method) { ID = input.ID, Name = input.Name, Type = input.Type }, input.Variable);
        }
    }

    #endregion

    #region Steps in memory

    private void RunSetVariable(SetVariableAction setVariable)
    {
        var mathService = serviceProvider.GetRequiredService<IMathService>();
        foreach (var item in setVariable.Items ?? new List<ISetVariableItem>())
        {
            if (item == null)
            {
                continue;
            }
            ActionVariable target = null;
            if (item.IsUpdate)
            {
                target = ActionVariableResolver.FindById(setVariable, item.TargetVariable);
                if (target == null && ActionVariableResolver.TryFind(setVariable, item.TargetVariable, out var named, out var member) && member.Length == 0)
                {
                    target = named;
                }
                if (target == null)
                {
                    throw new InvalidOperationException($"The variable '{item.TargetVariable}' to update does not reach this step.");
                }
            }

            var value = SetVariableItemRunner.Evaluate(item, setVariable, mathService, target, out var type);
            if (item.Input != null)
            {
                item.Input.Result = value;
            }
            if (target != null)
            {
                UpdateVariable(setVariable, target, value);
            }
            else
            {
                SetNamedOutput(setVariable, item.Input?.Name, value, type);
            }
        }
    }

    /// <summary>
    /// Runs the loop's steps once for each item of its list; Break Loop leaves the loop, Continue
    /// Loop goes on with the next item. The loop's exit Done gets the variables as the last round
    /// left them.
    /// </summary>
    private async Task<FlowResult> RunLoop(LoopAction loop)
    {
        var list = ActionVariableResolver.FindById(loop, loop.LoopTarget)?.Variable
            ?? ActionVariableResolver.GetReferencedValue(loop, loop.LoopTarget, out _);
        var items = ActionVariableResolver.Items(list).ToList();
        var variables = new List<ActionVariable>(loop.OutgoingCascadedVariables);
        var incomingIndex = new List<ActionVariable>(loop.IncomingIndexVariables);
        var indexOutputs = (loop.OutgoingIndexVariablesMeta ?? new List<ActionVariableMeta>()).Where(m => !IsActionInfoOutput(m)).ToList();

        for (int round = 0; round < items.Count; round++)
        {
            Token.ThrowIfCancellationRequested();
            loop.OutgoingIndexVariables = new List<ActionVariable>(incomingIndex);
            if (indexOutputs.Count == 0)
            {
                SetOutput(loop, new ActionVariableMeta(loop) { Name = "Item", AccessType = ActionVariableAccessType.IndexItem }, items[round]);
            }
            foreach (var meta in indexOutputs)
            {
                bool isCounter = meta.Type is ActionVariableTypes.Integer or ActionVariableTypes.Int or ActionVariableTypes.Number or ActionVariableTypes.Long
                    && ((meta.LocalName ?? meta.Name ?? "").Contains("Index", StringComparison.OrdinalIgnoreCase));
                SetOutput(loop, meta, isCounter ? round : ActionVariableResolver.Convert(items[round], meta.Type));
            }

            if (loop.Action != null)
            {
                var (leave, breaks) = await RunRound(loop, variables, loop.OutgoingIndexVariables);
                if (leave != null)
                {
                    return leave;
                }
                if (breaks)
                {
                    break;
                }
            }
            // Lets the circuit handle other work (such as Stop) between rounds of a loop that
            // does not stop.
            await Task.Yield();
        }

        loop.OutgoingCascadedVariables = variables;
        return new FlowResult { Kind = FlowKind.Next, Next = loop.SecondAction, Variables = variables, IndexVariables = incomingIndex };
    }

    /// <summary>
    /// Runs one round of a loop's steps and takes the changed variables. Leave is the result that
    /// ends the run of the loop (a Return, a Stop, or a Break or Continue aimed at an outer loop);
    /// Breaks tells that a Break of this loop ends it.
    /// </summary>
    private async Task<(FlowResult Leave, bool Breaks)> RunRound(IAction loop, List<ActionVariable> variables, List<ActionVariable> index)
    {
        var result = await RunChain(loop.Action, new List<ActionVariable>(variables), new List<ActionVariable>(index));
        TakeChanges(variables, result.Variables);
        bool mine = string.IsNullOrEmpty(result.LoopTarget) || result.LoopTarget == loop.ActionId;
        if (result.Kind is FlowKind.Return or FlowKind.Stop
            || (result.Kind is FlowKind.Break or FlowKind.Continue && !mine))
        {
            return (result, false);
        }
        return (null, result.Kind == FlowKind.Break);
    }

    /// <summary>
    /// Runs the loop's steps while its conditions hold (checked before each round).
    /// </summary>
    private async Task<FlowResult> RunWhile(WhileLoopAction whileLoop)
    {
        var variables = new List<ActionVariable>(whileLoop.OutgoingCascadedVariables);
        var index = new List<ActionVariable>(whileLoop.OutgoingIndexVariables);
        while (true)
        {
            Token.ThrowIfCancellationRequested();
            whileLoop.OutgoingCascadedVariables = new List<ActionVariable>(variables);
            if (!ConstraintEvaluator.EvaluateOr(whileLoop.OrConstraint, whileLoop))
            {
                break;
            }
            if (whileLoop.Action != null)
            {
                var (leave, breaks) = await RunRound(whileLoop, variables, index);
                if (leave != null)
                {
                    return leave;
                }
                if (breaks)
                {
                    break;
                }
            }
            await Task.Yield();
        }
        whileLoop.OutgoingCascadedVariables = variables;
        return new FlowResult { Kind = FlowKind.Next, Next = whileLoop.SecondAction, Variables = variables, IndexVariables = new List<ActionVariable>(whileLoop.IncomingIndexVariables) };
    }

    private static FlowResult RunReturn(ReturnAction returnAction)
    {
        foreach (var parameter in returnAction.ReturnParameters ?? new List<ActionVariableDynamicMeta>())
        {
            var value = ActionVariableResolver.Evaluate(parameter.Parameter, returnAction, parameter.Type);
            Put(returnAction.LocalVariables, new ActionVariable
            {
                ID = parameter.ID,
                Name = parameter.Name,
                Type = parameter.Type ?? GuessType(value),
                Variable = value,
                SourceActionId = returnAction.ActionId
            });
        }
        return Leave(returnAction, FlowKind.Return, returnAction: returnAction);
    }

    /// <summary>
    /// Sets up the method's inputs, runs the method (shown in the debugger when the user steps
    /// into it or it holds a breakpoint) and gives the values it returns to the caller's outputs
    /// of the same names.
    /// </summary>
    private async Task<FlowResult> RunMethodCaller(MethodCallerAction caller)
    {
        await Pause(caller, BreakpointPosition.PreSetup, caller.PreSetupBreakpoint);

        var method = serviceProvider.GetRequiredService<IActionService>().GetMethodAction(solution, caller.MethodId, true)
            ?? throw new InvalidOperationException($"The method '{caller.MethodName ?? caller.MethodId}' is not in the solution.");
        var inputs = new List<ActionVariable>();
        foreach (var parameter in caller.RequiredParameters ?? new List<ActionVariableDynamicMeta>())
        {
            var value = ActionVariableResolver.Evaluate(parameter.Parameter, caller, parameter.Type);
            inputs.Add(new ActionVariable(method, parameter.Name, value, parameter.Type ?? GuessType(value)));
        }

        await Pause(caller, BreakpointPosition.PostSetup, caller.PostSetupBreakpoint);

        bool userStepsInto = stepIntoRequested;
        stepIntoRequested = false;
        bool stepInto = showsInDebugger && (userStepsInto || HasBreakpoints(method));
        var sub = new ActionHandler(Guid.NewGuid(), serviceProvider)
        {
            isSubHandler = true,
            cancellation = cancellation,
            showsInDebugger = stepInto,
            stepping = stepInto && userStepsInto
        };
        Relay(sub, true);
        method.RunAsSubAction = true;

        var stepIntoHandlers = stepInto ? OnStepIntoInitiated : null;
        ReturnAction returned;
        try
        {
            if (stepIntoHandlers != null)
            {
                await WaitForAnswer<bool>((source, waitCancellation) => stepIntoHandlers(method, sub, source, waitCancellation));
            }
            returned = await sub.RunMethodAction(solution, method, inputs);
        }
        finally
        {
            Relay(sub, false);
            if (stepIntoHandlers != null)
            {
                await StepOut();
            }
        }

        if (stepIntoHandlers != null)
        {
            // Back in the caller: stepping goes on if the method was left stepping or by Step out.
            stepping = sub.stepping || sub.stepOutRequested;
            toNextAction = sub.stepping && sub.toNextAction;
        }

        if (returned == null && method.ReturnVariablesMeta?.Count > 0)
        {
            AddNote(caller, "The method ended without a Return step; its return values are empty.");
        }
        foreach (var value in returned?.ReturnParameters ?? new List<ActionVariableDynamicMeta>())
        {
            if (!string.IsNullOrEmpty(value.Name))
            {
                SetNamedOutput(caller, value.Name, value.Parameter?.Result, value.Type);
            }
        }
        return Next(caller, caller.Action);
    }

    /// <summary>
    /// Passes the called method's requests on to this handler's listeners (those there are now).
    /// </summary>
    private void Relay(ActionHandler sub, bool on)
    {
        if (on)
        {
            if (OnStepIntoInitiated != null) sub.OnStepIntoInitiated += RelayStepInto;
            if (OnStepOut != null) sub.OnStepOut += RelayStepOut;
            if (OnInputRequest != null) sub.OnInputRequest += RelayInputRequest;
            if (OnSbeFormSubmit != null) sub.OnSbeFormSubmit += RelaySbeFormSubmit;
        }
        else
        {
            sub.OnStepIntoInitiated -= RelayStepInto;
            sub.OnStepOut -= RelayStepOut;
            sub.OnInputRequest -= RelayInputRequest;
            sub.OnSbeFormSubmit -= RelaySbeFormSubmit;
        }
    }

    private void RelayStepInto(IAction action, ActionHandler handler, TaskCompletionSource<bool> source, CancellationTokenSource waitCancellation) =>
        OnStepIntoInitiated?.Invoke(action, handler, source, waitCancellation);

    private void RelayStepOut(TaskCompletionSource<bool> source, CancellationTokenSource waitCancellation) =>
        OnStepOut?.Invoke(source, waitCancellation);

    private void RelayInputRequest(InputAction action, TaskCompletionSource<bool> source, CancellationTokenSource waitCancellation) =>
        OnInputRequest?.Invoke(action, source, waitCancellation);

    private void RelaySbeFormSubmit(PelvevanActionRequest request, TaskCompletionSource<PelvevanActionResult> source, CancellationTokenSource waitCancellation) =>
        OnSbeFormSubmit?.Invoke(request, source, waitCancellation);

    /// <summary>
    /// Tells the debugger the stepped-into method is left. After the run was ended the debugger
    /// gets a few seconds to go back to the caller, so the end is not held up.
    /// </summary>
    private async Task StepOut()
    {
        var handlers = OnStepOut;
        if (handlers == null)
        {
            return;
        }
        if (!Token.IsCancellationRequested)
        {
            await WaitForAnswer<bool>((source, waitCancellation) => handlers(source, waitCancellation));
            return;
        }
        var left = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        handlers(left, new CancellationTokenSource());
        await Task.WhenAny(left.Task, Task.Delay(TimeSpan.FromSeconds(5)));
    }

    #endregion

    #region Steps waiting for the user

    private async Task<FlowResult> RunInput(InputAction input)
    {
        if (input.Label != null)
        {
            input.Label.Result = ActionVariableResolver.GetText(input.Label, input);
        }
        foreach (var parameter in input.InputParameters ?? new List<InputActionParameter>())
        {
            if (parameter.Label != null)
            {
                parameter.Label.Result = ActionVariableResolver.GetText(parameter.Label, input);
            }
            if (parameter.PlaceHolder != null)
            {
                parameter.PlaceHolder.Result = ActionVariableResolver.GetText(parameter.PlaceHolder, input);
            }
            if (parameter.InputValue == null && parameter.PredefinedValue != null && !string.IsNullOrEmpty(parameter.PredefinedValue.Value))
            {
                parameter.InputValue = ActionVariableResolver.GetValue(parameter.PredefinedValue, input);
            }
        }

        var handlers = OnInputRequest;
        bool confirmed = handlers == null
            || await WaitForAnswer<bool>((source, waitCancellation) => handlers(input, source, waitCancellation));
        if (!confirmed)
        {
            AddNote(input, "The input was discarded; the run ends here.");
            return Leave(input, FlowKind.Stop);
        }

        foreach (var parameter in input.InputParameters ?? new List<InputActionParameter>())
        {
            if (!string.IsNullOrEmpty(parameter.Name))
            {
                SetNamedOutput(input, parameter.Name, parameter.InputValue, null);
            }
        }
        return Next(input, input.Action);
    }

    /// <summary>
    /// Shows the record (a new one, or the one the identifier names) with the step's parameters
    /// applied; on confirmation the edited record goes to the step's entity variables and, with
    /// UpsertOnConfirm, into the records.
    /// </summary>
    private async Task<FlowResult> RunEntityForm(IAction action, string targetName, PelvevanParameter identifier, PelvevanParameters parameters, bool upsertOnConfirm)
    {
        var entityName = records.EntityName(targetName);
        BusinessEntityData record;
        if (identifier == null)
        {
            record = records.NewRecord(entityName);
        }
        else
        {
            var key = TargetKey(identifier, action);
            record = records.Read(entityName).FirstOrDefault(r => EntityRecordStore.HasKey(r, key))
                ?? throw new InvalidOperationException($"No record of {entityName} has the key '{key}'.");
        }
        ApplyParameters(record, parameters, action);

        var entity = new PelvevanBusinessEntity { Data = record };
        var request = new PelvevanActionRequest();
        request.Parameters["PelvevanBusinessController"] = new PelvevanBusinessController { MainBusinessEntity = entity };
        request.Parameters["PelvevanBusinessEntity"] = entity;
        request.Parameters["IEntityFormAction"] = action;

        var handlers = OnSbeFormSubmit;
        var answer = handlers == null
            ? new PelvevanActionResult { ResultObject = record }
            : await WaitForAnswer<PelvevanActionResult>((source, waitCancellation) => handlers(request, source, waitCancellation));
        if (answer == null || answer.Result != PelvevanActionResult.PelvevanActionsResults.Success)
        {
            AddNote(action, "The form was cancelled; the run ends here.");
            return Leave(action, FlowKind.Stop);
        }

        var edited = answer.ResultObject as IBusinessEntity ?? (answer.ResultObject as PelvevanBusinessEntity)?.Data ?? record;
        if (upsertOnConfirm)
        {
            edited = records.Upsert(entityName, edited);
        }
        SetEntityOutputs(action, entityName, new[] { edited }, false);
        return Next(action, action.Action);
    }

    #endregion

    #region Entity steps

    /// <summary>
    /// The record key a parameter gives: the key of a record it holds, else its text.
    /// </summary>
    private static string TargetKey(PelvevanParameter identifier, IAction action)
    {
        var value = ActionVariableResolver.Evaluate(identifier, action);
        return value switch
        {
            PelvevanBusinessEntity entity => entity.Data?.KeyProperty?.ValueToString,
            IBusinessEntity record => record.KeyProperty?.ValueToString,
            _ => ActionVariableResolver.ToText(value)
        };
    }

    private static void ApplyParameters(BusinessEntityData record, PelvevanParameters parameters, IAction action)
    {
        foreach (var parameter in parameters?.Parameters ?? new System.Collections.ObjectModel.ObservableCollection<PelvevanParameter>())
        {
            if (parameter == null || string.IsNullOrEmpty(parameter.Name))
            {
                continue;
            }
            var value = ActionVariableResolver.Evaluate(parameter, action);
            var field = ActionVariableResolver.GetField(record, parameter.Name);
            if (field == null)
            {
                record.Properties.Add(new BusinessEntityProperty { Name = parameter.Name, Value = value });
            }
            else
            {
                field.Value = FieldValue(value, field.MappingDataType);
            }
        }
    }

    /// <summary>
    /// The value in the shape of the field's data type; a value that does not convert stays as it
    /// is.
    /// </summary>
    private static object FieldValue(object value, string dataType)
    {
        var type = (dataType ?? "").ToLowerInvariant();
        ActionVariableTypes? variableType = type switch
        {
            "int" or "integer" or "long" or "short" or "byte" => ActionVariableTypes.Long,
            "decimal" or "double" or "float" or "number" or "money" => ActionVariableTypes.Decimal,
            "bool" or "boolean" or "bit" => ActionVariableTypes.Boolean,
            "date" or "datetime" => ActionVariableTypes.DateTime,
            "string" or "text" => ActionVariableTypes.Text,
            _ => null
        };
        return variableType == null ? value : ActionVariableResolver.Convert(value, variableType);
    }

    /// <summary>
    /// The records the where clause selects, skipped and limited as the step says.
    /// </summary>
    private List<BusinessEntityData> Select(EntityListAction action, string entityName)
    {
        var selected = records.Read(entityName)
            .Where(r => action.WhereConstraints == null || ConstraintEvaluator.EvaluateGroup(action.WhereConstraints, action, r))
            .ToList();
        return Page(selected, action, action.Skip, action.SkipParameter, action.Take, action.TakeParameter).ToList();
    }

    /// <summary>
    /// The items skipped and limited as the step says (a Take of 0 takes all); a parameter without
    /// a value gives way to the plain number.
    /// </summary>
    private static IEnumerable<T> Page<T>(IEnumerable<T> items, IAction action, int skip, PelvevanParameter skipParameter, int take, PelvevanParameter takeParameter)
    {
        int takeCount = Count(takeParameter, action, take);
        items = items.Skip(Math.Max(0, Count(skipParameter, action, skip)));
        return takeCount > 0 ? items.Take(takeCount) : items;
    }

    private static int Count(PelvevanParameter parameter, IAction action, int fallback)
    {
        if (parameter == null || (string.IsNullOrWhiteSpace(parameter.Value) && parameter.IntValue == null))
        {
            return fallback;
        }
        var value = ActionVariableResolver.Evaluate(parameter, action);
        return ActionVariableResolver.TryNumber(value, out var number) ? (int)number : fallback;
    }

    /// <summary>
    /// Gives the records to the step's entity variables: a list variable gets the list, an entity
    /// variable the first record (null for none). Without such variables they show as a local one.
    /// </summary>
    private static void SetEntityOutputs(IAction action, string entityName, IEnumerable<IBusinessEntity> found, bool isList)
    {
        var list = new PelvevanBusinessEntityList();
        list.Configuration.PelvevanBusinessEntityName = entityName;
        list.AddRange(found.Where(r => r != null).Select(r => new PelvevanBusinessEntity { Data = r }));
        var first = list.FirstOrDefault()?.Data;

        var metas = OwnOutputs(action).Where(m => !IsActionInfoOutput(m)
            && (m.Type == null || m.Type is ActionVariableTypes.BusinessEntity or ActionVariableTypes.ShortBusinessEntity
                or ActionVariableTypes.BusinessEntityList or ActionVariableTypes.BusinessEntityPagedList)).ToList();
        if (metas.Count == 0)
        {
            SetOutput(action, new ActionVariableMeta(action)
            {
                Name = entityName,
                Type = isList ? ActionVariableTypes.BusinessEntityList : ActionVariableTypes.BusinessEntity
            }, isList ? list : first);
            return;
        }
        foreach (var meta in metas)
        {
            bool listMeta = meta.Type is ActionVariableTypes.BusinessEntityList or ActionVariableTypes.BusinessEntityPagedList
                || (meta.Type == null && isList);
            SetOutput(action, meta, listMeta ? list : first);
        }
    }

    private void RunGetEntity(GetEntityAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        BusinessEntityData found;
        if (action.TargetType == TargetType.Identifier)
        {
            var key = TargetKey(action.TargetIdentifier, action);
            found = records.Read(entityName).FirstOrDefault(r => EntityRecordStore.HasKey(r, key));
            if (found == null)
            {
                AddNote(action, $"No record of {entityName} has the key '{key}'.");
            }
        }
        else
        {
            found = records.Read(entityName).FirstOrDefault(r => ConstraintEvaluator.EvaluateGroup(action.WhereConstraints, action, r));
            if (found == null)
            {
                AddNote(action, $"No record of {entityName} meets the conditions.");
            }
        }
        SetEntityOutputs(action, entityName, new[] { found }, false);
    }

    private void RunGetEntityList(GetEntityListAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        var found = Select(action, entityName);
        SetEntityOutputs(action, entityName, found, true);
    }

    private void RunCreateEntity(CreateEntityAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        var record = records.NewRecord(entityName);
        ApplyParameters(record, action.CreateParameters, action);
        SetEntityOutputs(action, entityName, new[] { records.Upsert(entityName, record) }, false);
    }

    private void RunUpdateEntity(UpdateEntityAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        var key = TargetKey(action.TargetIdentifier, action);
        var record = records.Read(entityName).FirstOrDefault(r => EntityRecordStore.HasKey(r, key));
        if (record == null)
        {
            AddNote(action, $"No record of {entityName} has the key '{key}'; nothing was updated.");
            SetEntityOutputs(action, entityName, Array.Empty<IBusinessEntity>(), false);
            return;
        }
        ApplyParameters(record, action.UpdateParameters, action);
        SetEntityOutputs(action, entityName, new[] { records.Upsert(entityName, record) }, false);
    }

    private void RunUpdateEntityList(UpdateEntityListAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        var selected = Select(action, entityName);
        foreach (var record in selected)
        {
            ApplyParameters(record, action.UpdateParameters, action);
        }
        var updated = records.Upsert(entityName, selected);
        AddNote(action, $"{updated.Count} record(s) of {entityName} updated.");
        SetEntityOutputs(action, entityName, updated, true);
    }

    private void RunDeleteEntity(DeleteEntityAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        var key = TargetKey(action.TargetIdentifier, action);
        int removed = records.Delete(entityName, new[] { key });
        AddNote(action, removed == 0
            ? $"No record of {entityName} has the key '{key}'; nothing was deleted."
            : $"The record of {entityName} with the key '{key}' was deleted.");
    }

    private void RunDeleteEntityList(DeleteEntityListAction action)
    {
        var entityName = records.EntityName(action.TargetName);
        var selected = Select(action, entityName);
        int removed = records.Delete(entityName, selected.Select(r => r.KeyProperty?.ValueToString));
        AddNote(action, $"{removed} record(s) of {entityName} deleted.");
    }

    #endregion

    #region Lookup and parser steps

    /// <summary>
    /// The rows of the lookup (Lookups/{lookup name}.json in the data folder, each row an object of
    /// column values) that meet the step's condition, skipped and limited as the step says, as a
    /// data table with the lookup's columns. The step's outputs get the table (a text or JSON
    /// output its JSON); without outputs it shows as a variable named after the lookup.
    /// </summary>
    private void RunGetLookup(GetLookupAction action)
    {
        var lookup = serviceProvider.GetRequiredService<ILookupEditService>().GetLookup(solution, action.TargetName)
            ?? throw new InvalidOperationException($"The lookup '{action.TargetName}' is not in the solution.");
        var store = serviceProvider.GetRequiredService<SolutionFileStore>();
        var table = new DataTable(lookup.Name);
        foreach (var column in lookup.Columns)
        {
            table.Columns.Add(column.Name, typeof(object));
        }
        var rows = new List<DataRow>();
        foreach (var values in store.ReadList<Dictionary<string, object>>(Path.Combine(store.LookupsFolder, lookup.Name + ".json")) ?? new List<Dictionary<string, object>>())
        {
            var row = table.NewRow();
            foreach (var column in lookup.Columns)
            {
                row[column.Name] = (values.TryGetValue(column.Name, out var value) ? FieldValue(value, column.DataType) : null) ?? DBNull.Value;
            }
            if (ConstraintEvaluator.EvaluateGroup(action.Constraints, action, null, row, true))
            {
                rows.Add(row);
            }
        }
        foreach (var row in Page(rows, action, action.Skip, action.SkipParameter, action.Take, action.TakeParameter))
        {
            table.Rows.Add(row);
        }

        var metas = OwnOutputs(action).Where(m => !IsActionInfoOutput(m)).ToList();
        if (metas.Count == 0)
        {
            SetOutput(action, new ActionVariableMeta(action) { Name = lookup.Name, Type = ActionVariableTypes.DataTable }, table);
        }
        foreach (var meta in metas)
        {
            SetOutput(action, meta, meta.Type is ActionVariableTypes.Json or ActionVariableTypes.Text or ActionVariableTypes.String
                ? JsonConvert.SerializeObject(table) : table);
        }
    }

    /// <summary>
    /// Parses the step's input into each of its outputs (named by Value for a DataTable input,
    /// else by Name).
    /// </summary>
    private static void RunDataParser(DataParserAction action)
    {
        var input = ActionVariableResolver.Evaluate(action.InputParameter, action);
        foreach (var parameter in action.ParseParameters ?? new List<ParserParameter>())
        {
            var value = DataParserRunner.Parse(action, parameter, input, out var type);
            SetNamedOutput(action, action.InputType == DataParserInputTypes.DataTable ? parameter.Value : parameter.Name, value, type);
        }
    }

    #endregion
}
