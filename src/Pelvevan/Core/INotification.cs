namespace Pelvevan.Core;

/// <summary>
/// A notification shown to the user; NotificationType is the kind of toast it shows as.
/// </summary>
public interface INotification
{
    /// <summary>
    /// The kinds of notification (toast) a ToastAction can show.
    /// </summary>
    public enum NotificationType
    {
        Success,
        Error,
        Warning,
        Info
    }
}
