using System.Collections.Generic;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.Lookup;

namespace Pelvevan.Services.EditorServices;

/// <summary>
/// The lookup definitions of a solution.
/// </summary>
public interface ILookupEditService
{
    /// <summary>
    /// The lookup with this name; null if there is none.
    /// </summary>
    LookUpEditModel GetLookup(PelvevanSolution solution, string lookupName);

    List<LookUpEditModel> GetLookups(PelvevanSolution solution);
}
