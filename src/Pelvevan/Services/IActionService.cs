using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelvevan.Application;
using Pelvevan.Core;
using Pelvevan.Core.BusinessControllers.Actions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Services;

/// <summary>
/// Stores, validates, copies, exports and imports the actions of a solution; the actions live in
/// the solution's JSON file in the data folder.
/// </summary>
public interface IActionService
{
    /// <summary>
    /// Adds the action to the solution, or replaces the stored action with the same ActionId.
    /// </summary>
    Task SaveAction(PelvevanSolution solution, IAction action);

    /// <summary>
    /// Stores a copy of the action under a new name and new ids; null when the name is empty or
    /// taken by another starting action of the same kind.
    /// </summary>
    Task<IAction> SaveAs(PelvevanSolution solution, IAction action, string newName);

    List<PelvevanActionResult> ValidateAction(PelvevanSolution solution, IAction action);

    /// <summary>
    /// The groups the given actions fall in: user and event actions by TargetController, the
    /// other starting actions by GroupName; "" for those without one.
    /// </summary>
    List<PelvevanComboBoxModel> GetActionsGroupNames(List<IAction> actions);

    /// <summary>
    /// The group names of the solution's method actions.
    /// </summary>
    IEnumerable<string> GetMethodActionsGroupList(PelvevanSolution solution);

    /// <summary>
    /// The stored method action with this id; with includeUnpublished false only a published one.
    /// </summary>
    MethodAction GetMethodAction(PelvevanSolution solution, string methodId, bool includeUnpublished);

    /// <summary>
    /// The export package (.sab): a zip archive with one JSON file per action.
    /// </summary>
    Task<byte[]> ConvertToJsonListData(List<IAction> actions);

    /// <summary>
    /// The texts of the JSON files inside an export package.
    /// </summary>
    IEnumerable<string> ExtractJsonFiles(string filePath);

    IEnumerable<IAction> ConvertJsonFilesToAction(List<string> jsonFiles);

    ActionHandler GetNewActionHandler(Guid handlerId);
}
