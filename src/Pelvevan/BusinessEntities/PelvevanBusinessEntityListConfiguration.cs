namespace Pelvevan.BusinessEntities;

/// <summary>
/// What a list of business entity records holds: the name of their entity.
/// </summary>
public class PelvevanBusinessEntityListConfiguration
{
    public string PelvevanBusinessEntityName { get; set; }
}
