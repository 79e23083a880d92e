/*
 * Looks up one business entity record by key for a controller name. GetSbeAsync first reads the
 * records file named after the controller itself. Only when that read yields null does it read the
 * records file of the business entity that a solution's controller of that name points to, found
 * by BusinessEntityOfController.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.EditModel.Controller;

namespace Pelvevan.Services;

public class ControllerService : IControllerService
{
    private readonly SolutionFileStore store;

    public ControllerService(SolutionFileStore store)
    {
        this.store = store;
    }

    public Task<PelvevanBusinessEntity> GetSbeAsync(string controllerName, string key)
    {
        // An empty list from the first file does not fall through; only null does. With neither
        // file, the key search runs over an empty list and yields NotFound.
        var records = store.ReadList<BusinessEntityData>(store.RecordsFile(controllerName))
            ?? store.ReadList<BusinessEntityData>(store.RecordsFile(BusinessEntityOfController(controllerName)))
            ?? new List<BusinessEntityData>();
        var record = records.FirstOrDefault(r => EntityRecordStore.HasKey(r, key));
        return Task.FromResult(record == null
            ? new PelvevanBusinessEntity { NotFound = true }
            : new PelvevanBusinessEntity { Data = record });
    }

    /// <summary>
    /// The business entity of the controller with this name in any solution; null if none has it.
    /// </summary>
    private string BusinessEntityOfController(string controllerName)
    {
        // Solutions are searched in the order the store returns them.
        foreach (var solutionId in store.GetSolutionIds())
        {
            var controllers = store.ReadPart<List<BusinessControllerEditModel>>(solutionId, SolutionFileStore.ControllersPart);
            var controller = controllers?.FirstOrDefault(c => c.Name == controllerName);
            // The first solution with a controller of that name decides. If that controller has no
            // entity, null is returned without looking at later solutions.
            if (controller != null) return controller.PelvevanBusinessEntity?.BusinessEntityName;
        }
        return null;
    }
}
