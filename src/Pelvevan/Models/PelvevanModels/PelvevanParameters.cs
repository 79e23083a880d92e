using System.Collections.ObjectModel;

namespace Pelvevan.Models.PelvevanModels;

/// <summary>
/// A list of parameters, e.g. the property values of a create/update entity action, the
/// recipients of a mail or the headers of a web-service call.
/// </summary>
public class PelvevanParameters
{
    public ObservableCollection<PelvevanParameter> Parameters { get; set; } = new();
}
