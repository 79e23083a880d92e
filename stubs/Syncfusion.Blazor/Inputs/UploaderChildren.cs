// Stand-in for Syncfusion's UploaderEvents and UploaderTemplates: the change callback and the
// per-file template of the enclosing SfUploader. They register with it and render nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Inputs
{
    public class UploaderEvents : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfUploader Uploader { get; set; }

        [Parameter] public EventCallback<UploadChangeEventArgs> ValueChange { get; set; }

        protected override void OnInitialized()
        {
            if (Uploader != null) Uploader.Events = this;
        }

        public void Dispose()
        {
            if (Uploader != null && Uploader.Events == this) Uploader.Events = null;
        }
    }

    public class UploaderTemplates : ComponentBase, IDisposable
    {
        [CascadingParameter] internal SfUploader Uploader { get; set; }

        [Parameter] public RenderFragment<FileInfo> Template { get; set; }

        protected override void OnInitialized()
        {
            if (Uploader == null) return;
            Uploader.Templates = this;
            Uploader.Refresh();
        }

        public void Dispose()
        {
            if (Uploader != null && Uploader.Templates == this) Uploader.Templates = null;
        }
    }
}
