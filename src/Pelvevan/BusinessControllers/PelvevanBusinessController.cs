using Pelvevan.BusinessEntities;

namespace Pelvevan.BusinessControllers;

/// <summary>
/// A business controller at run time, with the record of its main business entity.
/// </summary>
public class PelvevanBusinessController
{
    public PelvevanBusinessEntity MainBusinessEntity { get; set; }
}
