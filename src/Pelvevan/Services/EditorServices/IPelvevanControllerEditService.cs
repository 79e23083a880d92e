using System.Collections.Generic;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.Controller;

namespace Pelvevan.Services.EditorServices;

/// <summary>
/// The business controller definitions of a solution, each with its business entity.
/// </summary>
public interface IPelvevanControllerEditService
{
    /// <summary>
    /// The controller with this name; null if there is none.
    /// </summary>
    BusinessControllerEditModel GetController(PelvevanSolution solution, string controllerName);

    List<BusinessControllerEditModel> GetControllersList(PelvevanSolution solution);
}
