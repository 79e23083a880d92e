using System.Collections.Generic;
using System.Linq;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.Controller;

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
        // The editors keep a controller's name as TargetName and look its entity up by it, so a
        // name that is no entity's falls back to the entity of the controller with that name.
        var entities = GetList(solution);
        var entityName = entities.Any(entity => entity.Name == businessEntityName)
            ? businessEntityName
            : store.ReadPart<List<BusinessControllerEditModel>>(solution.Configuration.ID, SolutionFileStore.ControllersPart)
                ?.FirstOrDefault(controller => controller.Name == businessEntityName)?.PelvevanBusinessEntity?.BusinessEntityName;
        return entities.FirstOrDefault(entity => entity.Name == entityName);
    }

    public List<BusinessEntityEditModel> GetList(PelvevanSolution solution)
    {
        return store.ReadPart<List<BusinessEntityEditModel>>(solution.Configuration.ID, SolutionFileStore.BusinessEntitiesPart)
            ?? new List<BusinessEntityEditModel>();
    }
}
