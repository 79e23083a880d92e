namespace Pelvevan.Models.Actions;

/// <summary>
/// Content type of a web-service request body.
/// </summary>
public enum RequestContentType
{
    Json,
    Xml,
    Html,
    Text,
    Form,
    XWwwFormUrlencoded,
    Css,
    Javascript
}
