using System.Collections.Generic;

namespace Pelvevan.Blazor.Models;

/// <summary>
/// A node of the business entity explorer tree: the path to it, the name it shows, its value and
/// how it is drawn; Child holds the nodes under it once it has been expanded (IsSelected).
/// </summary>
public class BusinessEntityTreeViewModel
{
    public string Path { get; set; }
    public string PropertyName { get; set; }
    public object Value { get; set; }
    public string ValueToString { get; set; }
    public bool IsPrimitiveDataType { get; set; }
    public bool IsDataType { get; set; }
    public bool IsBooleanType { get; set; }
    public bool IsSelected { get; set; }
    public List<BusinessEntityTreeViewModel> Child { get; set; } = new();
}
