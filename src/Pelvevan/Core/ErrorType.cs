namespace Pelvevan.Core;

/// <summary>
/// How serious an <see cref="Error"/> is. Error and Critical block publishing and saving,
/// Validation marks a rule an action breaks, Warning only informs.
/// </summary>
public enum ErrorType
{
    Error,
    Warning,
    Critical,
    Validation
}
