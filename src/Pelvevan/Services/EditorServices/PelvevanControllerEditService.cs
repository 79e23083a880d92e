/*
 * Returns a solution's controllers, read from the store's controllers part, with each controller's
 * business entity definition attached from IBusinessEntityEditService. GetController picks the
 * first controller with the given name from that list, so both methods read the store and the
 * entity list on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Application;
using Pelvevan.Models.EditModel.Controller;

namespace Pelvevan.Services.EditorServices;

public class PelvevanControllerEditService : IPelvevanControllerEditService
{
    private readonly SolutionFileStore store;
    private readonly IBusinessEntityEditService businessEntityEditService;

    public PelvevanControllerEditService(SolutionFileStore store, IBusinessEntityEditService businessEntityEditService)
    {
        this.store = store;
        this.businessEntityEditService = businessEntityEditService;
    }

    public BusinessControllerEditModel GetController(PelvevanSolution solution, string controllerName)
    {
        return GetControllersList(solution).FirstOrDefault(controller => controller.Name == controllerName);
    }

    public List<BusinessControllerEditModel> GetControllersList(PelvevanSolution solution)
    {
        var controllers = store.ReadPart<List<BusinessControllerEditModel>>(solution.Configuration.ID, SolutionFileStore.ControllersPart)
            ?? new List<BusinessControllerEditModel>();
        // The file names each controller's business entity; its definition comes from the
        // solution's business entities.
        var entities = businessEntityEditService.GetList(solution);
        foreach (var controller in controllers)
        {
            // A controller without an entity block gets an empty one so the lookup below can run;
            // its BusinessEntityName is then null and matches only an entity whose Name is null.
            controller.PelvevanBusinessEntity ??= new ControllerBusinessEntity();
            // An entity already set on the controller is kept. Only a null one is filled, with the
            // first solution entity of that name, and it stays null when none matches.
            controller.PelvevanBusinessEntity.BusinessEntity ??= entities.FirstOrDefault(entity => entity.Name == controller.PelvevanBusinessEntity.BusinessEntityName);
        }
        return controllers;
    }
}
