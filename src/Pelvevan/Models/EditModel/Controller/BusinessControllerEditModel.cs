using System.Collections.Generic;
using Pelvevan.Models.EditModel;

namespace Pelvevan.Models.EditModel.Controller;

/// <summary>
/// The definition of a business controller: the business entity it serves and its
/// sub-controllers.
/// </summary>
public class BusinessControllerEditModel : BaseEditModel
{
    public ControllerBusinessEntity PelvevanBusinessEntity { get; set; } = new();
    public List<SubController> SubControllers { get; set; } = new();
}
