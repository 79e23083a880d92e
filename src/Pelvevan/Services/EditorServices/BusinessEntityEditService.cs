using System.Collections.Generic;
using System.Linq;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.BusinessEntity;

namespace Pelvevan.Services.EditorServices;

public class BusinessEntityEditService : IBusinessEntityEditService
{
    private readonly SolutionFileStore store;

    public BusinessEntityEditService(SolutionFileStore store)
    {
        this.store = store;
    }

    public BusinessEntityEditModel Get(PelvevanSolution solution, string businessEntityName)
    {
        return GetList(solution).FirstOrDefault(entity => entity.Name == businessEntityName);
    }

    public List<BusinessEntityEditModel> GetList(PelvevanSolution solution)
    {
        return store.ReadPart<List<BusinessEntityEditModel>>(solution.Configuration.ID, SolutionFileStore.BusinessEntitiesPart)
            ?? new List<BusinessEntityEditModel>();
    }
}
