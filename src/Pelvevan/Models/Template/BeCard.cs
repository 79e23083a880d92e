using System;

namespace Pelvevan.Models.Template;

/// <summary>
/// A card template that shows a business entity record; ControlId identifies it and is what an
/// entity configuration's CardTemplate names.
/// </summary>
public class BeCard
{
    public Guid ControlId { get; set; }
}
