namespace Pelvevan.Models.Actions;

/// <summary>
/// A regular expression an entered text must match, with the message shown otherwise.
/// </summary>
public class ExpressionValidation
{
    public string Expression { get; set; }
    public string ErrorMessage { get; set; }
}
