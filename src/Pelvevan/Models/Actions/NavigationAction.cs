/*
 * Defines a navigation step that ends its chain and needs a user. Navigation holds the page to
 * open.
 */
using System.Collections.Generic;
using Pelvevan.Core;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Opens a page (URL).
/// </summary>
public class NavigationAction : BaseAction, IEndingAction, IUserInteractive
{
    public NavigationAction()
    {
        DisplayName = "Navigation";
    }

    public string Navigation { get; set; }

    protected override void ValidateAction(List<Error> errors)
    {
        // A target made only of whitespace counts as missing and raises an error.
        if (string.IsNullOrWhiteSpace(Navigation))
        {
            AddError(errors, ErrorType.Error, "No page is given.");
        }
    }
}
