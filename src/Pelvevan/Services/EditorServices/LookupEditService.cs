/*
 * Serves a solution's lookup definitions from the store's lookups part, read afresh on every call;
 * a missing part yields an empty list. GetLookup filters that list by name and returns the first
 * match, or null.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.Lookup;

namespace Pelvevan.Services.EditorServices;

public class LookupEditService : ILookupEditService
{
    private readonly SolutionFileStore store;

    public LookupEditService(SolutionFileStore store)
    {
        this.store = store;
    }

    public LookUpEditModel GetLookup(PelvevanSolution solution, string lookupName)
    {
        return GetLookups(solution).FirstOrDefault(lookup => lookup.Name == lookupName);
    }

    public List<LookUpEditModel> GetLookups(PelvevanSolution solution)
    {
        return store.ReadPart<List<LookUpEditModel>>(solution.Configuration.ID, SolutionFileStore.LookupsPart)
            ?? new List<LookUpEditModel>();
    }
}
