namespace Pelvevan.Models.Actions;

/// <summary>
/// Content type a web-service response is read as.
/// </summary>
public enum ResponseContentType
{
    Json,
    Xml,
    Html,
    Text,
    Binary
}
