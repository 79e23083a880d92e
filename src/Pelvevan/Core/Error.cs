namespace Pelvevan.Core;

/// <summary>
/// One message of a <see cref="PelvevanActionResult"/>, e.g. a validation rule an action breaks.
/// </summary>
public class Error
{
    public ErrorType ErrorType { get; set; }
    public string Message { get; set; }
}
