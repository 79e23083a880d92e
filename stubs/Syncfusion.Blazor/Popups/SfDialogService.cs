// Stand-in for Syncfusion's SfDialogService: alert, confirm and prompt dialogs that return the
// user's answer. The requests are shown by the SfDialogProvider component, which the app renders
// once (e.g. in its layout); register the service with services.AddSyncfusionBlazor().
namespace Syncfusion.Blazor.Popups
{
    public class SfDialogService
    {
        internal enum Kind { Alert, Confirm, Prompt }

        internal sealed class Request
        {
            public Kind Kind { get; init; }
            public string Content { get; init; }
            public string Title { get; init; }
            public DialogOptions Options { get; init; }
            public TaskCompletionSource<object> Answer { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private readonly List<Request> queue = new();
        private int providers;

        internal event Action Changed;

        internal Request Current
        {
            get { lock (queue) return queue.Count > 0 ? queue[0] : null; }
        }

        internal void AddProvider() => Interlocked.Increment(ref providers);
        internal void RemoveProvider() => Interlocked.Decrement(ref providers);

        /// <summary>Shows a message with an OK button; completes when the user closes it.</summary>
        public async Task AlertAsync(string content, string title = null, DialogOptions options = null)
        {
            await Enqueue(Kind.Alert, content, title, options);
        }

        /// <summary>Asks a question; true when the user presses the primary button.</summary>
        public async Task<bool> ConfirmAsync(string content, string title = null, DialogOptions options = null)
        {
            return await Enqueue(Kind.Confirm, content, title, options) is true;
        }

        /// <summary>Asks for a text; the entered text, or null when the user cancels.</summary>
        public async Task<string> PromptAsync(string content, string title = null, DialogOptions options = null)
        {
            return await Enqueue(Kind.Prompt, content, title, options) as string;
        }

        private Task<object> Enqueue(Kind kind, string content, string title, DialogOptions options)
        {
            if (Volatile.Read(ref providers) <= 0)
                throw new InvalidOperationException(
                    "SfDialogService needs an <SfDialogProvider /> (Syncfusion.Blazor.Popups) rendered once in the app, e.g. in its layout.");
            var request = new Request { Kind = kind, Content = content, Title = title, Options = options };
            lock (queue) queue.Add(request);
            Changed?.Invoke();
            return request.Answer.Task;
        }

        internal void Answer(Request request, object answer)
        {
            lock (queue) queue.Remove(request);
            request.Answer.TrySetResult(answer);
            Changed?.Invoke();
        }
    }
}
