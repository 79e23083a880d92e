using System.Collections.Generic;
using Pelvevan.Application;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Dashboard.Grid;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;
using Pelvevan.Models.PelvevanMenus;

namespace Pelvevan.Services.EditorServices;

/// <summary>
/// Analyses of actions over the solution model for the editors: the variables an action can use,
/// the methods an action calls, and where a method action is used.
/// </summary>
public interface IActionEditService
{
    /// <summary>
    /// The variable tokens an editor field of the action can insert ("Parameter:x",
    /// "Parameter:x.Field", "Cascaded:x", "Index:x"); keys names the field(s) asking.
    /// </summary>
    List<MonacoSuggestionModel> GetSuggestions(PelvevanSolution solution, IAction action, List<string> keys = null);

    /// <summary>
    /// The variables of this type that reach the action (incoming, cascaded and index).
    /// </summary>
    IEnumerable<ActionVariableMeta> GetIncomingVariableMetasByType(IAction action, ActionVariableTypes type);

    IEnumerable<ReturnAction> FindReturnActions(MethodAction methodAction);

    /// <summary>
    /// The method actions among allActions that the action calls, directly or through other
    /// methods.
    /// </summary>
    IEnumerable<IAction> GetUsedInMethodActions(IAction action, List<IAction> allActions);

    /// <summary>
    /// The starting action of the solution whose graph holds the action with this id; null if none.
    /// </summary>
    IAction GetParentMainAction(PelvevanSolution solution, string actionId);

    /// <summary>
    /// The actions (other than the method itself) that call the method.
    /// </summary>
    List<IAction> MethodActionUsedInActions(MethodAction methodAction, List<IAction> actions);

    /// <summary>
    /// Controller name to the ids of its sub-controllers that call the method.
    /// </summary>
    Dictionary<string, List<string>> MethodActionUsedInSubcontrollers(MethodAction methodAction, List<BusinessControllerEditModel> controllers);

    /// <summary>
    /// The names of the dynamic menus that call the method.
    /// </summary>
    List<string> MethodActionUsedInDynamicMenu(MethodAction methodAction, PelvevanDynamicMenus dynamicMenus);

    /// <summary>
    /// Business entity name to the places in it that call the method: "Properties/{property}" or
    /// "{member}/{name}".
    /// </summary>
    Dictionary<string, List<string>> MethodActionUsedInBusinessProperty(MethodAction methodAction, List<BusinessEntityEditModel> businessEntities);

    /// <summary>
    /// The solution's dashboards that call the method.
    /// </summary>
    List<GridLayoutModel> MethodActionUsedInDashboards(PelvevanSolution solution, MethodAction methodAction);
}
