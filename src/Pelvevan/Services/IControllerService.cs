using System.Threading.Tasks;
using Pelvevan.BusinessEntities;

namespace Pelvevan.Services;

/// <summary>
/// Reads business entity records, kept per business entity as JSON files in the data folder
/// (Records/{BusinessEntityName}.json).
/// </summary>
public interface IControllerService
{
    /// <summary>
    /// The record whose key field has this value, of the named business controller or business
    /// entity; NotFound when no record has it.
    /// </summary>
    Task<PelvevanBusinessEntity> GetSbeAsync(string controllerName, string key);
}
