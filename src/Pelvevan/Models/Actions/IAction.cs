using System.Collections.Generic;
using System;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// One step of an action graph. Action is the step behind the first exit; double and triple exit
/// actions add SecondAction and ThirdAction.
/// </summary>
public interface IAction
{
    string ActionId { get; }
    string Name { get; set; }
    string DisplayName { get; set; }
    string Description { get; set; }
    IAction Action { get; set; }

    bool PreActionBreakpoint { get; set; }
    bool PostActionBreakpoint { get; set; }

    List<ActionVariableMeta> IncomingVariableMeta { get; set; }
    List<ActionVariableMeta> IncomingCascadedVariablesMeta { get; set; }
    List<ActionVariableMeta> IncomingIndexVariablesMeta { get; set; }
    List<ActionVariableMeta> OutgoingVariablesMeta { get; set; }
    List<ActionVariableMeta> OutgoingCascadedVariablesMeta { get; set; }
    List<ActionVariableMeta> OutgoingIndexVariablesMeta { get; set; }

    // Values while the action runs (debugger)
    List<ActionVariable> LocalVariables { get; set; }
    List<ActionVariable> IncomingCascadedVariables { get; set; }
    List<ActionVariable> OutgoingCascadedVariables { get; set; }
    List<ActionVariable> IncomingIndexVariables { get; set; }
    List<ActionVariable> OutgoingIndexVariables { get; set; }

    /// <summary>
    /// Takes the given lists as this action's incoming variables and passes on to each exit
    /// what this action hands down: the incoming plus its own outgoing, per kind.
    /// </summary>
    void PassOnVariables(List<ActionVariableMeta> incoming, List<ActionVariableMeta> cascaded, List<ActionVariableMeta> index);

    bool IsTypeInChain<T>();
    IEnumerable<T> GetChildrenOfType<T>();
    List<IAction> GetAllChildActions();
    void GetLoopsInChain(ref List<LoopAction> loopActions);
    IAction GetActionById(string id);

    List<ActionVariableMeta> GetActionVariables(Func<ActionVariableMeta, bool> filter = null);
    List<ActionVariableMeta> GetAllActionVariableMetas();
    List<ActionVariableMeta> GetAllIncomingVariables();
    List<ActionVariableMeta> GetAllOutGoingVariablesMetas();
    List<ActionVariableMeta> GetLocalVariables();

    List<VariableInUseLog> VariableIsInUse(ActionVariableMeta variable);
    List<VariableInUseLog> VariableNameIsInUse(string variableName, string newVariableName = null);
    List<VariableInUseLog> VariableIdInUse(string id);

    PelvevanActionResult Validate();
    List<PelvevanActionResult> ValidateAll();

    void SetName(string name);
}
