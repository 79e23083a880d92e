/*
 * Renders a Blazor editor for the image settings of a ConvertorAction, plus a live preview of how
 * an uploaded sample image turns out. OnParametersSet fills in any missing ImageSettings, Width
 * and Height objects and loads the enum name lists, so BuildRenderTree can bind straight to them
 * without null checks. The settings controls write into the ConvertorAction passed in by the
 * parent. Each render passes the stored upload through the injected IImageCompressor with the
 * current settings, so any change that re-renders also refreshes the preview. Clicking the preview
 * sets showFullsizeImage, which adds a modal dialog holding the same compressed image.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Editor.Components.General.UiEditor;
using Pelvevan.Models;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Enums;
using Pelvevan.Models.Template;
using Pelvevan.Services;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System.Collections.Generic;
using Sizing = Pelvevan.Models.Template.Sizing;
using static System.Net.Mime.MediaTypeNames;
using Pelvevan.Extensions;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ConvertorActions;
/// <summary>
/// Builds its markup by hand in BuildRenderTree rather than from a template, so the sequence
/// numbers passed to the builder must stay fixed constants for each position in the tree.
/// </summary>
public class ConvertorActionImageSettingsComponent : PelvevanSolutionComponentBase
{
    /// <summary>
    /// Edited in place: the bindings and select handlers below assign to this object's properties,
    /// so the parent's instance sees every change.
    /// </summary>
    [Parameter]
    public ConvertorAction ConvertorAction { get; set; }

    [Inject]
    private IImageCompressor imageCompressor { get; set; }
    /// <summary>
    /// Enum names as strings, rebuilt in OnParametersSet and used as dropdown data sources whose
    /// value type is the enum itself.
    /// </summary>
    List<string> imageTypes = new List<string>();
    List<string> ImagePositioning = new List<string>(); 

    /// <summary>
    /// Text shown in the Positioning Description row; SetPositioningDescription replaces it only
    /// when it gets a recognised name.
    /// </summary>
    string positionDescription = "";

    //Storing the image when uploaded
    private byte[]? originalImage;
    /// <summary>
    /// While true, BuildRenderTree adds the full-size dialog; the preview click sets it and the
    /// dialog's close paths clear it.
    /// </summary>
    private bool showFullsizeImage = false;

    protected override void OnParametersSet()
    {
        // Runs on every parameter set but only creates objects that are missing, so settings the
        // parent already holds are kept.
        ConvertorAction.ImageSettings ??= new ConvertorImageSettings();

        ConvertorAction.ImageSettings.Width ??= new Sizing();
        ConvertorAction.ImageSettings.Height ??= new Sizing();
        // Enum ToString yields the member name, e.g. CenterFit gives "CenterFit", which matches a
        // case in SetPositioningDescription.
        SetPositioningDescription(ConvertorAction.ImageSettings.ImagePositioning.ToString());
        // Names come out in the enum's declaration order, so the dropdown lists them in that
        // order.
        imageTypes = Enum.GetNames(typeof(ConvertorImageType)).ToList();
        ImagePositioning = Enum.GetNames(typeof(ImageCompressPositioning)).ToList();
    }
    //Function for checking of the original image is set
    private bool IsImageSelected()
    {
        // False before the first successful upload and also for a zero-byte file, which keeps both
        // previews from rendering.
        return originalImage != null && originalImage.Length > 0;
    }
    //Function for setting the filetype when new value is selected in the dropdownlist
    private void OutputSelect(SelectEventArgs<string> args)
    {
        // Only FileType is set here; ImageType is set separately through the dropdown's
        // ValueChanged binding, so both properties are updated on a selection.
        ConvertorAction.FileType = args.ItemData.ToString();
        // Asks for a re-render so the preview reflects the new selection.
        StateHasChanged();
    }
    //Function for setting the positioning description when new value is selected in the dropdownlist
    private void PositioningSelect(SelectEventArgs<string> args)
    {
        var description = args.ItemData;
        // Only the description is updated here; the ImagePositioning value itself is written by
        // the dropdown's ValueChanged binding.
        SetPositioningDescription(description);
    }
    //Function for handling the image upload
    private async Task OnImageUpload(UploadChangeEventArgs args)
    {
        // AllowMultiple is false, so there is at most one file; an empty list gives null and
        // leaves originalImage unchanged.
        var file = args.Files.FirstOrDefault();

        if (file != null)
        {
            // Disposed at the end of the block, after ToArray has copied the bytes into a new
            // array.
            using var ms = new MemoryStream();

            // OpenReadStream throws once the file exceeds 512000 bytes; the exception is caught
            // here, so originalImage keeps the previous upload (or stays null) when a larger file is
            // chosen.
            try
            {
                await file.File.OpenReadStream(maxAllowedSize: 512000).CopyToAsync(ms);
            }
            catch (IOException)
            {
                return;
            }

            // Replaces any earlier upload; the EventCallback that invoked this handler re-renders
            // the component afterwards, so both previews show the new image.
            this.originalImage = ms.ToArray();
        }
    }
    //Function for showing the image preview
    private byte[] GetImagePreview(byte[] image)
    {
        // Runs on every render while an image is selected, and twice when the dialog is open; if
        // Width.Value or Height.Value carries a fraction, the int cast drops it, e.g. 99.9 becomes
        // 99.
        return imageCompressor.CompressImage(image, (int)ConvertorAction.ImageSettings.Width.Value, (int)ConvertorAction.ImageSettings.Height.Value, ConvertorAction.ImageSettings.AspectRation, false, ConvertorAction.ImageSettings.Quality, ConvertorAction.ImageSettings.ImagePositioning);
    }
    //Function for setting the description of the enum
    private void SetPositioningDescription(string position)
    {
        // A name matching none of the cases leaves positionDescription as it was.
        switch (position)
        {
            case "Stretch":
                positionDescription = ImageCompressPositioning.Stretch.GetEnumDescription();
                break;
            case "CenterFit":
                positionDescription = ImageCompressPositioning.CenterFit.GetEnumDescription();
                break;
            case "Fill":
                positionDescription = ImageCompressPositioning.Fill.GetEnumDescription();
                break;
            case "TopLeft":
                positionDescription = ImageCompressPositioning.TopLeft.GetEnumDescription();
                break;
            case "BottomRight":
                positionDescription = ImageCompressPositioning.BottomRight.GetEnumDescription();
                break;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing renders until ImageSettings exists, which OnParametersSet ensures once
        // parameters have been set.
        if (ConvertorAction.ImageSettings == null)
        {
            return;
        }

        // Outer card; its four nested elements are closed together near the end of the preview
        // column.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "edit-card");
        builder.AddMarkupContent(2, "<div class=\"card-header\"><label>Image Settings</label></div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-element d-flex");

        // Settings column
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "w-50 m-2");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "id", "convertor");
        builder.OpenElement(9, "table");
        builder.AddAttribute(10, "class", "table-container table-sm w-100");

        // Width
        builder.OpenElement(11, "tr");
        builder.AddMarkupContent(12, "<td width=\"30%\" style=\"vertical-align:middle\">Width</td>");
        builder.OpenElement(13, "td");
        builder.AddAttribute(14, "width", "70%");
        builder.AddAttribute(15, "style", "vertical-align:middle");
        // Given the Width object itself, so edits in SizingInput land directly in ImageSettings;
        // OnSizingChange only triggers a re-render to refresh the preview.
        builder.OpenComponent<SizingInput>(16);
        builder.AddComponentParameter(17, "Sizing", ConvertorAction.ImageSettings.Width);
        builder.AddComponentParameter(18, "SizeTypeFieldWidth", "60px");
        builder.AddComponentParameter(19, "SizeValueFieldWidth", "60px");
        builder.AddComponentParameter(20, "IsSizingRestricted", true);
        builder.AddComponentParameter(21, "JustifyContent", "justify-content-left");
        builder.AddComponentParameter(22, "OnSizingChange", EventCallback.Factory.Create<Sizing>(this, () => StateHasChanged()));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Height
        builder.OpenElement(24, "tr");
        builder.AddMarkupContent(25, "<td width=\"30%\" style=\"vertical-align:middle\">Height</td>");
        builder.OpenElement(26, "td");
        builder.AddAttribute(27, "width", "70%");
        builder.AddAttribute(28, "style", "vertical-align:middle");
        builder.OpenComponent<SizingInput>(29);
        // Same pattern as Width, bound to the Height object.
        builder.AddComponentParameter(30, "Sizing", ConvertorAction.ImageSettings.Height);
        builder.AddComponentParameter(31, "SizeTypeFieldWidth", "60px");
        builder.AddComponentParameter(32, "SizeValueFieldWidth", "60px");
        builder.AddComponentParameter(33, "IsSizingRestricted", true);
        builder.AddComponentParameter(34, "JustifyContent", "justify-content-left");
        builder.AddComponentParameter(35, "OnSizingChange", EventCallback.Factory.Create<Sizing>(this, () => StateHasChanged()));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Quality
        builder.OpenElement(37, "tr");
        builder.AddMarkupContent(38, "<td width=\"30%\" style=\"vertical-align:middle\">Quality</td>");
        builder.OpenElement(39, "td");
        builder.AddAttribute(40, "width", "70%");
        builder.AddAttribute(41, "style", "vertical-align:middle");
        // Quality slider from 0 to 100 in steps of 5, e.g. positions 0, 5, 10 up to 100, giving 21
        // possible values.
        builder.OpenComponent<SfSlider<int>>(42);
        builder.AddComponentParameter(43, "Step", 5d);
        builder.AddComponentParameter(44, "Min", 0d);
        builder.AddComponentParameter(45, "Max", 100d);
        builder.AddComponentParameter(46, "Value", ConvertorAction.ImageSettings.Quality);
        // Writes the new value into Quality; the EventCallback then re-renders, recompressing the
        // preview with it.
        builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ConvertorAction.ImageSettings.Quality = value));
        // The value expression identifies the bound property, following the usual Blazor two-way
        // binding pattern of Value, ValueChanged and ValueExpression.
        builder.AddComponentParameter(48, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => ConvertorAction.ImageSettings.Quality));
        builder.AddComponentParameter(49, "ChildContent", (RenderFragment)(sliderBuilder =>
        {
            sliderBuilder.OpenComponent<SliderTicks>(50);
            sliderBuilder.AddComponentParameter(51, "Placement", Syncfusion.Blazor.Inputs.Placement.Both);
            sliderBuilder.AddComponentParameter(52, "ShowSmallTicks", true);
            // Large ticks every 20 and small ticks every 10 across the 0 to 100 range.
            sliderBuilder.AddComponentParameter(53, "LargeStep", 20d);
            sliderBuilder.AddComponentParameter(54, "SmallStep", 10d);
            sliderBuilder.CloseComponent();
            sliderBuilder.OpenComponent<SliderTooltip>(56);
            sliderBuilder.AddComponentParameter(57, "IsVisible", true);
            sliderBuilder.AddComponentParameter(58, "ShowOn", Syncfusion.Blazor.Inputs.TooltipShowOn.Auto);
            sliderBuilder.AddComponentParameter(59, "Placement", Syncfusion.Blazor.Inputs.TooltipPlacement.Before);
            sliderBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Respect aspect ratio
        builder.OpenElement(61, "tr");
        builder.AddMarkupContent(62, "<td width=\"30%\" style=\"vertical-align:middle\">Respect AspectRatio</td>");
        builder.OpenElement(63, "td");
        builder.AddAttribute(64, "width", "70%");
        builder.AddAttribute(65, "style", "vertical-align:middle");
        builder.OpenComponent<SfSwitch<bool>>(66);
        builder.AddComponentParameter(67, "Checked", ConvertorAction.ImageSettings.AspectRation);
        // Toggling this decides at the next render whether the positioning rows below appear.
        builder.AddComponentParameter(68, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => ConvertorAction.ImageSettings.AspectRation = value));
        builder.AddComponentParameter(69, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => ConvertorAction.ImageSettings.AspectRation));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Image type
        builder.OpenElement(71, "tr");
        builder.AddMarkupContent(72, "<td width=\"30%\" style=\"vertical-align:middle\">Image type</td>");
        builder.OpenElement(73, "td");
        builder.AddAttribute(74, "width", "70%");
        builder.AddAttribute(75, "style", "vertical-align:middle");
        // The value type is the enum while the data source is a list of its names.
        builder.OpenComponent<SfDropDownList<ConvertorImageType, string>>(76);
        builder.AddComponentParameter(77, "Width", "100%");
        builder.AddComponentParameter(78, "DataSource", (IEnumerable<string>)imageTypes);
        builder.AddComponentParameter(79, "Value", ConvertorAction.ImageType);
        builder.AddComponentParameter(80, "ValueChanged", EventCallback.Factory.Create<ConvertorImageType>(this, value => ConvertorAction.ImageType = value));
        builder.AddComponentParameter(81, "ValueExpression", (System.Linq.Expressions.Expression<Func<ConvertorImageType>>)(() => ConvertorAction.ImageType));
        builder.AddAttribute(82, "ChildContent", (RenderFragment)(dropDownBuilder =>
        {
            dropDownBuilder.OpenComponent<DropDownListEvents<ConvertorImageType, string>>(83);
            // DropDownListEvents hooks the select event so OutputSelect runs alongside the normal
            // value binding.
            dropDownBuilder.AddComponentParameter(84, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, OutputSelect));
            dropDownBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Positioning rows are shown only when aspect ratio is not respected; ImagePositioning is
        // still passed to the compressor either way.
        if (!ConvertorAction.ImageSettings.AspectRation)
        {
            // Positioning
            builder.OpenElement(85, "tr");
            builder.AddMarkupContent(86, "<td width=\"30%\" style=\"vertical-align:middle\">Positioning</td>");
            builder.OpenElement(87, "td");
            builder.AddAttribute(88, "width", "70%");
            builder.AddAttribute(89, "style", "vertical-align:middle");
            builder.OpenComponent<SfDropDownList<ImageCompressPositioning, string>>(90);
            builder.AddComponentParameter(91, "Width", "100%");
            builder.AddComponentParameter(92, "DataSource", (IEnumerable<string>)ImagePositioning);
            builder.AddComponentParameter(93, "Value", ConvertorAction.ImageSettings.ImagePositioning);
            builder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<ImageCompressPositioning>(this, value => ConvertorAction.ImageSettings.ImagePositioning = value));
            builder.AddComponentParameter(95, "ValueExpression", (System.Linq.Expressions.Expression<Func<ImageCompressPositioning>>)(() => ConvertorAction.ImageSettings.ImagePositioning));
            builder.AddAttribute(96, "ChildContent", (RenderFragment)(dropDownBuilder =>
            {
                dropDownBuilder.OpenComponent<DropDownListEvents<ImageCompressPositioning, string>>(97);
                // PositioningSelect updates the description row from the chosen name.
                dropDownBuilder.AddComponentParameter(98, "OnValueSelect", EventCallback.Factory.Create<SelectEventArgs<string>>(this, PositioningSelect));
                dropDownBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Positioning description
            builder.OpenElement(99, "tr");
            builder.AddMarkupContent(100, "<td width=\"30%\" style=\"vertical-align:middle\">Positioning Description</td>");
            builder.OpenElement(101, "td");
            builder.AddAttribute(102, "width", "70%");
            builder.AddAttribute(103, "style", "vertical-align:middle");
            // Written as text content, so the description is encoded rather than interpreted as
            // markup.
            builder.AddContent(104, positionDescription);
            builder.CloseElement();
            builder.CloseElement();
        }

        // Closes the table, the convertor div and the settings column, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Preview column
        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "w-50 m-2");
        builder.OpenElement(108, "table");
        builder.AddAttribute(109, "class", "table table-sm w-100");

        builder.OpenElement(110, "tr");
        builder.AddMarkupContent(111, "<td width=\"30%\" style=\"vertical-align:middle\">Select image preview</td>");
        builder.OpenElement(112, "td");
        builder.AddAttribute(113, "width", "70%");
        builder.AddAttribute(114, "style", "vertical-align:middle");
        builder.OpenComponent<SfUploader>(115);
        builder.AddComponentParameter(116, "AllowMultiple", false);
        // The extension list includes both ".jpg" and ".JPG", matching both spellings of that
        // extension.
        builder.AddComponentParameter(117, "AllowedExtensions", ".jpg,.png,.JPG,.gif,.jpeg");
        builder.AddAttribute(118, "ChildContent", (RenderFragment)(uploaderBuilder =>
        {
            uploaderBuilder.OpenComponent<UploaderEvents>(119);
            uploaderBuilder.AddComponentParameter(120, "ValueChange", EventCallback.Factory.Create<UploadChangeEventArgs>(this, OnImageUpload));
            uploaderBuilder.CloseComponent();
            uploaderBuilder.OpenComponent<UploaderTemplates>(122);
            // Template receives each file item and draws a small thumbnail of the stored original
            // image under the uploader.
            uploaderBuilder.AddAttribute(123, "Template", (RenderFragment<Syncfusion.Blazor.Inputs.FileInfo>)(context => templateBuilder =>
            {
                if (IsImageSelected())
                {
                    templateBuilder.OpenElement(124, "div");
                    templateBuilder.AddAttribute(125, "class", "d-flex justify-content-center w-100 h-100");
                    templateBuilder.OpenElement(126, "img");
                    // Base64 embedding makes the attribute about four thirds the size of the
                    // bytes, e.g. a 512000-byte image becomes 682668 characters.
                    templateBuilder.AddAttribute(127, "src", "data:image/png;base64," + Convert.ToBase64String(originalImage));
                    templateBuilder.AddAttribute(128, "style", "width:20%; height:20%");
                    templateBuilder.CloseElement();
                    templateBuilder.CloseElement();
                }
            }));
            uploaderBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(130, "tr");
        builder.AddMarkupContent(131, "<td width=\"30%\" style=\"vertical-align:middle\">Preview Image</td>");
        builder.OpenElement(132, "td");
        builder.AddAttribute(133, "width", "70%");
        builder.AddAttribute(134, "style", "vertical-align:middle;padding-top:1rem;");
        // Shows either the compressed preview or a prompt, depending on whether an upload is
        // stored.
        if (IsImageSelected())
        {
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "d-flex justify-content-center w-100 h-100");
            // Capped size with scrolling keeps large previews inside the column; the pointer
            // cursor hints that it can be clicked.
            builder.AddAttribute(137, "style", "max-width:450px;max-height:1000px;overflow:scroll;cursor:pointer");
            builder.OpenElement(138, "img");
            builder.AddAttribute(139, "src", "data:image/png;base64," + Convert.ToBase64String(GetImagePreview(originalImage)));
            // Setting the flag inside an EventCallback re-renders the component, which then adds
            // the dialog at the end of the tree.
            builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showFullsizeImage = true));
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(141, "<p class=\"m-0 text-danger\">Please select image to show preview</p>");
        }
        builder.CloseElement();
        builder.CloseElement();

        // These four closes end the preview table, the preview column, the card-element row and
        // the outer edit-card.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The dialog exists in the render tree only while the flag is true, so closing it removes
        // the component entirely.
        if (showFullsizeImage)
        {
            builder.OpenComponent<Syncfusion.Blazor.Popups.SfDialog>(142);
            builder.AddComponentParameter(143, "IsModal", true);
            builder.AddComponentParameter(144, "CloseOnEscape", true);
            builder.AddComponentParameter(145, "ShowCloseIcon", true);
            builder.AddComponentParameter(146, "AllowDragging", true);
            builder.AddComponentParameter(147, "Visible", showFullsizeImage);
            // Keeps the flag in sync when the dialog hides itself, for example through Escape or
            // the close icon.
            builder.AddComponentParameter(148, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => showFullsizeImage = value));
            builder.AddAttribute(149, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenElement(150, "div");
                dialogBuilder.AddAttribute(151, "class", "d-flex ; justify-content-center");
                dialogBuilder.OpenElement(152, "img");
                // Recompresses the image rather than reusing the column's result, so the dialog
                // matches the current settings.
                dialogBuilder.AddAttribute(153, "src", "data:image/png;base64," + Convert.ToBase64String(GetImagePreview(originalImage)));
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.OpenComponent<Syncfusion.Blazor.Popups.DialogEvents>(155);
                // Both the close event and a click on the modal overlay reset the flag, so the
                // next render drops the dialog.
                dialogBuilder.AddComponentParameter(156, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.BeforeCloseEventArgs>(this, () => showFullsizeImage = false));
                dialogBuilder.AddComponentParameter(157, "OnOverlayModalClick", EventCallback.Factory.Create<Syncfusion.Blazor.Popups.OverlayModalClickEventArgs>(this, () => showFullsizeImage = false));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
