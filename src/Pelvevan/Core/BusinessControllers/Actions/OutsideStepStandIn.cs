using Pelvevan.Models.Actions;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// STAND-IN for the steps whose effect is an outside program, which the step debugger does not
/// run: sending mail (SendMailAction), calling a web service (WebServiceAction), converting files
/// (ConvertorAction), exporting through a template (ExportAction), downloading (DownloadAction),
/// loading and saving files (LoadFileAction, SaveFileAction), navigating and reloading the page
/// (NavigationAction, ReloadAction, RefreshAction), showing a toast, an alert, a confirmation or
/// a loading indicator (ToastAction, AlertAction, ConfirmAction, LoadingAction). Such a step passes
/// without effect: a confirmation takes its Confirm exit, the step's own variables are passed on
/// without a value, and the run records a note on the step (a local variable the debugger shows).
/// </summary>
internal static class OutsideStepStandIn
{
    public const string NoteName = "Debugger note";

    /// <summary>
    /// The note for a step this stand-in covers; null for a step it does not cover.
    /// </summary>
    public static string Note(IAction action)
    {
        string effect = action switch
        {
            SendMailAction => "sending the mail",
            WebServiceAction => "calling the web service",
            ConvertorAction => "converting the file",
            ExportAction => "exporting through the template",
            DownloadAction => "the download",
            LoadFileAction => "loading the file",
            SaveFileAction => "saving the file",
            NavigationAction => "the navigation",
            ReloadAction => "reloading the page",
            RefreshAction => "refreshing the page",
            ToastAction => "showing the toast",
            ConfirmAction => "showing the confirmation (the Confirm exit is taken)",
            AlertAction => "showing the alert",
            LoadingAction => "showing the loading indicator",
            _ => null
        };
        return effect == null ? null : $"Not run in the debugger: {effect}. The step passes without effect.";
    }
}
