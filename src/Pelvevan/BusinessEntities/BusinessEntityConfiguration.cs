namespace Pelvevan.BusinessEntities;

/// <summary>
/// What kind of business entity a record is: the entity's name and the card template that shows
/// it (a BeCard ControlId, or null).
/// </summary>
public class BusinessEntityConfiguration
{
    public string Name { get; set; }
    public string CardTemplate { get; set; }
}
