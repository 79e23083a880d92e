using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Services
{
    /// <summary>
    /// Marker interface with no members.
    /// </summary>
    public interface IActionsValidationHandler
    {
    }
}
