using Microsoft.AspNetCore.Components;

namespace Pelvevan.Blazor.Components.General
{
    public partial class DataPreviewerPopupComponent : PelvevanSolutionComponentBase
    {
        /// <summary>The data previewed (an image or a text) and offered for download.</summary>
        [Parameter] public byte[] Data { get; set; }
        /// <summary>The name of the data, also the download's file name.</summary>
        [Parameter] public string Label { get; set; }

        private bool show;

        private string ImageType =>
            Data.Length > 4 && Data[0] == 0x89 && Data[1] == 0x50 && Data[2] == 0x4E && Data[3] == 0x47 ? "image/png" :
            Data.Length > 3 && Data[0] == 0xFF && Data[1] == 0xD8 && Data[2] == 0xFF ? "image/jpeg" :
            Data.Length > 3 && Data[0] == 0x47 && Data[1] == 0x49 && Data[2] == 0x46 ? "image/gif" :
            Data.Length > 2 && Data[0] == 0x42 && Data[1] == 0x4D ? "image/bmp" : null;

        // Data that decodes as UTF-8 without control characters (other than line breaks and tabs) is shown as text.
        private string Text
        {
            get
            {
                try
                {
                    var text = new System.Text.UTF8Encoding(false, true).GetString(Data);
                    return text.Any(c => char.IsControl(c) && c != '\r' && c != '\n' && c != '\t') ? null : text;
                }
                catch (System.Text.DecoderFallbackException)
                {
                    return null;
                }
            }
        }
    }
}
