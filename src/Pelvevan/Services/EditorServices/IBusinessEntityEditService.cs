using System.Collections.Generic;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.BusinessEntity;

namespace Pelvevan.Services.EditorServices;

/// <summary>
/// The business entity definitions of a solution.
/// </summary>
public interface IBusinessEntityEditService
{
    /// <summary>
    /// The business entity with this name; null if there is none.
    /// </summary>
    BusinessEntityEditModel Get(PelvevanSolution solution, string businessEntityName);

    List<BusinessEntityEditModel> GetList(PelvevanSolution solution);
}
