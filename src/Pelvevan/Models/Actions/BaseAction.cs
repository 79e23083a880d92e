using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System;
using Newtonsoft.Json;
using Pelvevan.Core;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// The common part of every action: identity, the links to the next actions (Action, and for
/// double/triple exit actions SecondAction/ThirdAction), the variables it receives and passes on,
/// its place on the canvas, and the walks over the chain below it.
/// </summary>
public abstract class BaseAction : IAction, INodeGraph
{
    private const int HorizontalGap = 320;
    private const int VerticalGap = 180;
    private static readonly Regex VariableToken = new(@"\$\$(.*?)\$\$", RegexOptions.Compiled);

    /// <summary>
    /// Properties that are not the action's own settings: links, identity and variable lists.
    /// They are skipped when looking for references to a variable.
    /// </summary>
    private static readonly HashSet<string> NotSettings = new()
    {
        nameof(Action), nameof(IDoubleExitAction.SecondAction), nameof(ITripleExitAction.ThirdAction), nameof(Parent), nameof(ChildGraph),
        nameof(Position), nameof(ActionId), nameof(Id), nameof(Name), nameof(DisplayName), nameof(Description),
        nameof(IncomingVariableMeta), nameof(IncomingCascadedVariablesMeta), nameof(IncomingIndexVariablesMeta),
        nameof(OutgoingVariablesMeta), nameof(OutgoingCascadedVariablesMeta), nameof(OutgoingIndexVariablesMeta), nameof(LocalVariablesMeta),
        nameof(LocalVariables), nameof(IncomingCascadedVariables), nameof(OutgoingCascadedVariables), nameof(IncomingIndexVariables), nameof(OutgoingIndexVariables)
    };

    private IAction action;

    public string ActionId { get; set; } = Guid.NewGuid().ToString();
    [JsonIgnore]
    public string Id => ActionId;
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// The action behind the first exit.
    /// </summary>
    public IAction Action
    {
        get => action;
        set => SetExit(ref action, value);
    }

    [JsonIgnore]
    public INodeGraph Parent { get; internal set; }
    [JsonIgnore]
    public INodeGraph ChildGraph => Action as INodeGraph;

    public GraphPosition Position { get; set; } = new();
    [JsonIgnore]
    public bool IsGlowing { get; set; }
    [JsonIgnore]
    public bool MarkAsDelete { get; set; }
    [JsonIgnore]
    public bool NeedsLineDrawing { get; set; }

    public bool PreActionBreakpoint { get; set; }
    public bool PostActionBreakpoint { get; set; }

    public List<ActionVariableMeta> IncomingVariableMeta { get; set; } = new();
    public List<ActionVariableMeta> IncomingCascadedVariablesMeta { get; set; } = new();
    public List<ActionVariableMeta> IncomingIndexVariablesMeta { get; set; } = new();
    public List<ActionVariableMeta> OutgoingVariablesMeta { get; set; } = new();
    public List<ActionVariableMeta> OutgoingCascadedVariablesMeta { get; set; } = new();
    public List<ActionVariableMeta> OutgoingIndexVariablesMeta { get; set; } = new();
    /// <summary>
    /// Variables the action declares for its own use (e.g. a result it then copies to a cascaded
    /// variable).
    /// </summary>
    public List<ActionVariableMeta> LocalVariablesMeta { get; set; } = new();

    [JsonIgnore]
    public List<ActionVariable> LocalVariables { get; set; } = new();
    [JsonIgnore]
    public List<ActionVariable> IncomingCascadedVariables { get; set; } = new();
    [JsonIgnore]
    public List<ActionVariable> OutgoingCascadedVariables { get; set; } = new();
    [JsonIgnore]
    public List<ActionVariable> IncomingIndexVariables { get; set; } = new();
    [JsonIgnore]
    public List<ActionVariable> OutgoingIndexVariables { get; set; } = new();

    #region Links

    /// <summary>
    /// Sets an exit and keeps Parent of the old and the new child right.
    /// </summary>
    protected void SetExit(ref IAction exit, IAction value)
    {
        if (ReferenceEquals(exit, value))
        {
            return;
        }
        if (exit is BaseAction oldChild && ReferenceEquals(oldChild.Parent, this))
        {
            oldChild.Parent = null;
        }
        exit = value;
        if (value is BaseAction newChild)
        {
            newChild.Parent = this;
        }
    }

    /// <summary>
    /// The exits in order: Action, SecondAction, ThirdAction (the last two only where the action
    /// has them). Empty exits are null.
    /// </summary>
    protected internal static IEnumerable<IAction> ExitsOf(IAction action)
    {
        yield return action.Action;
        if (action is IDoubleExitAction doubleExit)
        {
            yield return doubleExit.SecondAction;
        }
        if (action is ITripleExitAction tripleExit)
        {
            yield return tripleExit.ThirdAction;
        }
    }

    [OnDeserialized]
    internal void RestoreParents(StreamingContext context)
    {
        foreach (var child in ExitsOf(this).OfType<BaseAction>())
        {
            child.Parent = this;
        }
    }

    #endregion

    #region Chain walk

    /// <summary>
    /// This action and all actions below it, each once, depth first: first exit before second.
    /// </summary>
    private List<IAction> Chain(bool includeSelf)
    {
        var result = new List<IAction>();
        var seen = new HashSet<IAction>(ReferenceEqualityComparer.Instance);
        var stack = new Stack<IAction>();
        stack.Push(this);
        while (stack.Count > 0)
        {
            var current = stack.Pop();
            if (!seen.Add(current))
            {
                continue;
            }
            if (includeSelf || !ReferenceEquals(current, this))
            {
                result.Add(current);
            }
            foreach (var child in ExitsOf(current).Where(c => c != null).Reverse())
            {
                stack.Push(child);
            }
        }
        return result;
    }

    public IEnumerable<T> GetChildrenOfType<T>() => Chain(true).OfType<T>().ToList();

    public bool IsTypeInChain<T>() => Chain(true).OfType<T>().Any();

    public bool IsChildInChain(INodeGraph other) => other != null && Chain(false).Any(a => ReferenceEquals(a, other));

    public List<IAction> GetAllChildActions() => Chain(true);

    public IAction GetActionById(string id) =>
        string.IsNullOrEmpty(id) ? null : Chain(true).FirstOrDefault(a => a.ActionId == id);

    /// <summary>
    /// Adds the loops this action lies in: going up the parents, every LoopAction that is reached
    /// through its loop exit (Action), innermost first.
    /// </summary>
    public void GetLoopsInChain(ref List<LoopAction> loopActions)
    {
        loopActions ??= new List<LoopAction>();
        INodeGraph child = this;
        var parent = Parent;
        var seen = new HashSet<INodeGraph>(ReferenceEqualityComparer.Instance) { this };
        while (parent != null && seen.Add(parent))
        {
            if (parent is LoopAction loop && ReferenceEquals(loop.Action, child) && !loopActions.Contains(loop))
            {
                loopActions.Add(loop);
            }
            child = parent;
            parent = parent.Parent;
        }
    }

    #endregion

    #region Variable flow

    public void PassOnVariables(List<ActionVariableMeta> incoming, List<ActionVariableMeta> cascaded, List<ActionVariableMeta> index)
    {
        PassOnVariables(incoming, cascaded, index, new HashSet<IAction>(ReferenceEqualityComparer.Instance));
    }

    private void PassOnVariables(List<ActionVariableMeta> incoming, List<ActionVariableMeta> cascaded, List<ActionVariableMeta> index, HashSet<IAction> visited)
    {
        if (!visited.Add(this))
        {
            return;
        }
        DeclareVariables();
        IncomingVariableMeta = incoming ?? new List<ActionVariableMeta>();
        IncomingCascadedVariablesMeta = cascaded ?? new List<ActionVariableMeta>();
        IncomingIndexVariablesMeta = index ?? new List<ActionVariableMeta>();

        int exit = 0;
        foreach (var child in ExitsOf(this))
        {
            if (child != null)
            {
                var passedIncoming = Union(IncomingVariableMeta, PassedOnVariables());
                var passedCascaded = Union(IncomingCascadedVariablesMeta, OutgoingCascadedVariablesMeta);
                var passedIndex = PassesIndexVariablesTo(exit)
                    ? Union(IncomingIndexVariablesMeta, OutgoingIndexVariablesMeta)
                    : Union(IncomingIndexVariablesMeta, null);
                if (child is BaseAction baseChild)
                {
                    baseChild.PassOnVariables(passedIncoming, passedCascaded, passedIndex, visited);
                }
                else
                {
                    child.PassOnVariables(passedIncoming, passedCascaded, passedIndex);
                }
            }
            exit++;
        }
    }

    /// <summary>
    /// Brings the outgoing variables the action's own settings define up to date before they are
    /// passed on (a Set Variable step's items).
    /// </summary>
    protected virtual void DeclareVariables()
    {
    }

    /// <summary>
    /// The variables this action hands to the next one as plain incoming variables.
    /// </summary>
    protected virtual IEnumerable<ActionVariableMeta> PassedOnVariables() => OutgoingVariablesMeta;

    /// <summary>
    /// Whether the action's own index variables reach the given exit (0 = Action). Loops give
    /// them only to their loop exit.
    /// </summary>
    protected virtual bool PassesIndexVariablesTo(int exit) => true;

    internal static bool SameVariable(ActionVariableMeta a, ActionVariableMeta b) => ReferenceEquals(a, b) || (a.ID != null && a.ID == b.ID);

    internal static List<ActionVariableMeta> Union(IEnumerable<ActionVariableMeta> first, IEnumerable<ActionVariableMeta> second)
    {
        var result = new List<ActionVariableMeta>();
        foreach (var meta in (first ?? Enumerable.Empty<ActionVariableMeta>()).Concat(second ?? Enumerable.Empty<ActionVariableMeta>()))
        {
            if (meta != null && !result.Any(m => SameVariable(m, meta)))
            {
                result.Add(meta);
            }
        }
        return result;
    }

    public List<ActionVariableMeta> GetAllIncomingVariables() =>
        Union(Union(IncomingVariableMeta, IncomingCascadedVariablesMeta), IncomingIndexVariablesMeta);

    /// <summary>
    /// The variables this action can use: all it receives.
    /// </summary>
    public List<ActionVariableMeta> GetActionVariables(Func<ActionVariableMeta, bool> filter = null) =>
        GetAllIncomingVariables().Where(m => filter == null || filter(m)).ToList();

    public List<ActionVariableMeta> GetAllOutGoingVariablesMetas() =>
        Union(Union(OutgoingVariablesMeta, OutgoingCascadedVariablesMeta), OutgoingIndexVariablesMeta);

    public List<ActionVariableMeta> GetLocalVariables() => LocalVariablesMeta ?? new List<ActionVariableMeta>();

    /// <summary>
    /// Every variable the action knows: incoming, its own local and outgoing ones.
    /// </summary>
    public List<ActionVariableMeta> GetAllActionVariableMetas() =>
        Union(Union(GetAllIncomingVariables(), GetLocalVariables()), GetAllOutGoingVariablesMetas());

    /// <summary>
    /// The actions after this one that refer to the variable, by name or by ID.
    /// </summary>
    public List<VariableInUseLog> VariableIsInUse(ActionVariableMeta variable)
    {
        if (variable == null)
        {
            return new List<VariableInUseLog>();
        }
        var logs = VariableNameIsInUse(variable.VariableName);
        foreach (var log in VariableIdInUse(variable.ID))
        {
            if (!logs.Any(l => ReferenceEquals(l.Action, log.Action) && l.PropertyName == log.PropertyName))
            {
                logs.Add(log);
            }
        }
        return logs;
    }

    /// <summary>
    /// The actions after this one whose settings hold a $$variableName$$ reference (also
    /// $$variableName.member$$). With newVariableName set, those references are renamed.
    /// </summary>
    public List<VariableInUseLog> VariableNameIsInUse(string variableName, string newVariableName = null)
    {
        if (string.IsNullOrEmpty(variableName))
        {
            return new List<VariableInUseLog>();
        }
        return FindReferences(value => ReplaceVariableName(value, variableName, newVariableName));
    }

    /// <summary>
    /// The actions after this one with a setting that holds the variable's ID (a variable picked
    /// from a list, e.g. a loop's list or a set-variable target).
    /// </summary>
    public List<VariableInUseLog> VariableIdInUse(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return new List<VariableInUseLog>();
        }
        return FindReferences(value => value != null && value.Trim() == id ? value : null);
    }

    /// <summary>
    /// Applies match to every text setting of every action after this one. match returns null
    /// for no reference, else the (possibly rewritten) text.
    /// </summary>
    private List<VariableInUseLog> FindReferences(Func<string, string> match)
    {
        var logs = new List<VariableInUseLog>();
        foreach (var child in Chain(false))
        {
            foreach (var property in SettingProperties(child))
            {
                if (MatchProperty(child, property, match, new HashSet<object>(ReferenceEqualityComparer.Instance), 0))
                {
                    logs.Add(new VariableInUseLog { Action = child, PropertyName = property.Name });
                }
            }
        }
        return logs;
    }

    /// <summary>
    /// The public settings of an object: readable, no indexer, not left out of its JSON and, for
    /// an action, none of NotSettings.
    /// </summary>
    private static IEnumerable<PropertyInfo> SettingProperties(object owner) =>
        owner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(property => property.CanRead && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(JsonIgnoreAttribute))
                && !(owner is IAction && NotSettings.Contains(property.Name)));

    /// <summary>
    /// Applies match to one setting: a text directly (writing back a rewritten text), anything
    /// else through Scan.
    /// </summary>
    private static bool MatchProperty(object owner, PropertyInfo property, Func<string, string> match, HashSet<object> seen, int depth)
    {
        if (property.PropertyType != typeof(string))
        {
            return Scan(property.GetValue(owner), match, seen, depth);
        }
        var text = (string)property.GetValue(owner);
        if (!MatchText(text, match, out var newText))
        {
            return false;
        }
        if (newText != text && property.CanWrite)
        {
            property.SetValue(owner, newText);
        }
        return true;
    }

    private static bool MatchText(string value, Func<string, string> match, out string newValue)
    {
        newValue = value;
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }
        var result = match(value);
        if (result == null)
        {
            return false;
        }
        newValue = result;
        return true;
    }

    /// <summary>
    /// Looks through a setting object (parameters, constraints, items, nested lists) for text
    /// that matches, rewriting it where match changes it.
    /// </summary>
    private static bool Scan(object value, Func<string, string> match, HashSet<object> seen, int depth)
    {
        if (value == null || value is string || depth > 10 || value.GetType().IsValueType || !seen.Add(value))
        {
            return false;
        }
        bool found = false;
        if (value is IList list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is string text)
                {
                    if (MatchText(text, match, out var newText))
                    {
                        found = true;
                        if (newText != text && !list.IsReadOnly)
                        {
                            list[i] = newText;
                        }
                    }
                }
                else
                {
                    found |= Scan(list[i], match, seen, depth + 1);
                }
            }
            return found;
        }
        if (value is IDictionary dictionary)
        {
            foreach (var key in dictionary.Keys.Cast<object>().ToList())
            {
                if (dictionary[key] is string text)
                {
                    if (MatchText(text, match, out var newText))
                    {
                        found = true;
                        if (newText != text && !dictionary.IsReadOnly)
                        {
                            dictionary[key] = newText;
                        }
                    }
                }
                else
                {
                    found |= Scan(dictionary[key], match, seen, depth + 1);
                }
            }
            return found;
        }
        if (value is IEnumerable enumerable)
        {
            foreach (var item in enumerable)
            {
                found |= item is string text ? MatchText(text, match, out _) : Scan(item, match, seen, depth + 1);
            }
            return found;
        }
        var type = value.GetType();
        if (type.Namespace == null || !type.Namespace.StartsWith("Pelvevan", StringComparison.Ordinal))
        {
            return false;
        }
        // A nested action (e.g. a user action's visibility method) is scanned for its settings
        // only; a variable definition only for the value given to it.
        foreach (var property in SettingProperties(value))
        {
            if (value is ActionVariableMeta && property.Name != nameof(ActionVariableDynamicMeta.Parameter) && property.Name != nameof(ActionVariableMeta.DefaultValue))
            {
                continue;
            }
            found |= MatchProperty(value, property, match, seen, depth + 1);
        }
        return found;
    }

    /// <summary>
    /// Returns null when the text has no $$variableName$$ or $$variableName.member$$ reference,
    /// else the text, with the references renamed when newVariableName is given. A name without
    /// prefix (Parameter:, Cascaded:, Index:) matches references with any prefix.
    /// </summary>
    private static string ReplaceVariableName(string text, string variableName, string newVariableName)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        bool found = false;
        bool withPrefix = variableName.Contains(':');
        var result = VariableToken.Replace(text, token =>
        {
            var content = token.Groups[1].Value;
            var prefix = "";
            var name = content;
            if (!withPrefix && content.Contains(':'))
            {
                prefix = content.Substring(0, content.IndexOf(':') + 1);
                name = content.Substring(prefix.Length);
            }
            if (name == variableName || name.StartsWith(variableName + ".", StringComparison.Ordinal))
            {
                found = true;
                if (!string.IsNullOrEmpty(newVariableName))
                {
                    return "$$" + prefix + newVariableName + name.Substring(variableName.Length) + "$$";
                }
            }
            return token.Value;
        });
        return found ? result : null;
    }

    /// <summary>
    /// The $$...$$ variable references in the action's settings.
    /// </summary>
    private List<string> GetReferencedVariables()
    {
        var references = new List<string>();
        foreach (var property in SettingProperties(this))
        {
            Func<string, string> collect = text =>
            {
                foreach (Match token in VariableToken.Matches(text))
                {
                    references.Add(token.Groups[1].Value);
                }
                return null;
            };
            MatchProperty(this, property, collect, new HashSet<object>(ReferenceEqualityComparer.Instance), 0);
        }
        return references.Distinct().ToList();
    }

    #endregion

    #region Layout

    public void SetChildPosition(int x, int y)
    {
        SetChildPosition(x, y, new HashSet<IAction>(ReferenceEqualityComparer.Instance));
    }

    private void SetChildPosition(int x, int y, HashSet<IAction> placed)
    {
        if (!placed.Add(this))
        {
            return;
        }
        Position ??= new GraphPosition();
        Position.Position = "absolute";
        Position.Left = x + "px";
        Position.Top = y + "px";
        int exit = 0;
        foreach (var child in ExitsOf(this))
        {
            if (child is BaseAction baseChild)
            {
                baseChild.SetChildPosition(x + exit * HorizontalGap, y + VerticalGap, placed);
            }
            exit++;
        }
    }

    /// <summary>
    /// Moves this node (with the nodes below it) to the right until it overlaps no node placed
    /// before it, then does the same for its children.
    /// </summary>
    public void CorrectChildPosition(ref List<INodeGraph> processed)
    {
        processed ??= new List<INodeGraph>();
        var placed = processed;
        if (placed.Contains(this))
        {
            return;
        }
        while (placed.Any(Overlaps))
        {
            foreach (var node in Chain(true).OfType<INodeGraph>().Where(n => !placed.Contains(n)))
            {
                node.Position ??= new GraphPosition();
                node.Position.Left = (Pixels(node.Position.Left) + HorizontalGap) + "px";
            }
        }
        processed.Add(this);
        foreach (var child in ExitsOf(this).OfType<INodeGraph>())
        {
            child.CorrectChildPosition(ref processed);
        }
    }

    private bool Overlaps(INodeGraph other) =>
        other?.Position != null && Position != null
        && Pixels(other.Position.Top) == Pixels(Position.Top)
        && Math.Abs(Pixels(other.Position.Left) - Pixels(Position.Left)) < HorizontalGap;

    private static int Pixels(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return 0;
        }
        var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '-' || c == '.').ToArray());
        return double.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var result)
            ? (int)Math.Round(result)
            : 0;
    }

    #endregion

    #region Validation

    /// <summary>
    /// Checks this action alone. ResultObject is the action; Result is Failed when an Error,
    /// Critical or Validation message is found.
    /// </summary>
    public PelvevanActionResult Validate()
    {
        var errors = new List<Error>();
        if (string.IsNullOrWhiteSpace(Name))
        {
            AddError(errors, ErrorType.Error, "The action has no name.");
        }
        foreach (var duplicate in GetAllOutGoingVariablesMetas().Concat(GetLocalVariables())
                     .Where(m => !string.IsNullOrEmpty(m.Name))
                     .GroupBy(m => (m.AccessType, m.Name))
                     .Where(g => g.Count() > 1))
        {
            AddError(errors, ErrorType.Error, $"The variable name '{duplicate.Key.Name}' is used more than once.");
        }
        foreach (var meta in GetAllOutGoingVariablesMetas().Where(m => string.IsNullOrWhiteSpace(m.Name)))
        {
            AddError(errors, ErrorType.Error, "A variable has no name.");
        }
        var available = GetAllIncomingVariables().Where(m => m.VariableName != null).Select(m => m.VariableName).ToList();
        foreach (var reference in GetReferencedVariables())
        {
            if (!available.Any(v => reference == v || reference.StartsWith(v + ".", StringComparison.Ordinal)))
            {
                AddError(errors, ErrorType.Warning, $"The variable '{reference}' does not reach this action.");
            }
        }
        ValidateAction(errors);
        if (this is IStartingAction && Action == null)
        {
            AddError(errors, ErrorType.Warning, "The action has no steps.");
        }
        return new PelvevanActionResult
        {
            ResultObject = this,
            Errors = errors,
            Result = errors.Any(e => e.ErrorType is ErrorType.Error or ErrorType.Critical or ErrorType.Validation)
                ? PelvevanActionResult.PelvevanActionsResults.Failed
                : PelvevanActionResult.PelvevanActionsResults.Success
        };
    }

    /// <summary>
    /// The rules of the action's own settings; adds to errors.
    /// </summary>
    protected virtual void ValidateAction(List<Error> errors)
    {
    }

    /// <summary>
    /// Validates this action and every action below it; actions sharing a name get an error.
    /// </summary>
    public List<PelvevanActionResult> ValidateAll()
    {
        var actions = Chain(true);
        var results = actions.Select(a => a.Validate()).ToList();
        for (int i = 0; i < actions.Count; i++)
        {
            var name = actions[i].Name?.Trim();
            if (!string.IsNullOrEmpty(name) && actions.Count(a => string.Equals(a.Name?.Trim(), name, StringComparison.OrdinalIgnoreCase)) > 1)
            {
                AddError(results[i].Errors, ErrorType.Error, $"The name '{name}' is used by more than one action.");
                results[i].Result = PelvevanActionResult.PelvevanActionsResults.Failed;
            }
        }
        return results;
    }

    protected static void AddError(List<Error> errors, ErrorType errorType, string message)
    {
        errors.Add(new Error { ErrorType = errorType, Message = message });
    }

    protected static bool IsEmpty(PelvevanParameter parameter) => string.IsNullOrWhiteSpace(parameter?.Value);

    protected static bool IsEmpty(PelvevanParameters parameters) => parameters?.Parameters == null || parameters.Parameters.Count == 0;

    #endregion

    /// <summary>
    /// Renames the action; the variables it declares name it as their source.
    /// </summary>
    public void SetName(string name)
    {
        var oldName = Name;
        Name = name?.Trim();
        foreach (var meta in GetAllOutGoingVariablesMetas().Concat(GetLocalVariables()).Concat(OwnIncomingDefinitions()))
        {
            if (meta.SourceActionId == ActionId || (meta.SourceActionId == null && meta.SourceAction == oldName))
            {
                meta.SourceAction = Name;
                meta.SourceActionId = ActionId;
            }
        }
    }

    /// <summary>
    /// Variables the action declares besides its outgoing and local ones (a method's inputs).
    /// </summary>
    protected virtual IEnumerable<ActionVariableMeta> OwnIncomingDefinitions() => Enumerable.Empty<ActionVariableMeta>();
}
