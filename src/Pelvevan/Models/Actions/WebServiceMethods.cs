namespace Pelvevan.Models.Actions;

/// <summary>
/// HTTP method of a WebServiceAction.
/// </summary>
public enum WebServiceMethods
{
    GET,
    POST,
    PUT,
    PATCH,
    DELETE
}
