using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Services
{
    /// <summary>
    /// Its members stand in the partial files beside this one.
    /// </summary>
    public partial interface IActionsValidationHandler
    {
    }
}
