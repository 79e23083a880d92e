/*
 * Shows a modal dialog that lists validation errors and warnings for actions. Depending on the
 * mode flags, it lets the user publish, save, or just close. When the dialog opens, Validate uses
 * the ActionResults passed in, or gathers fresh results from Action.ValidateAll in publish mode or
 * when none were given. It then splits each result's errors into per-action error and warning
 * groups, held in ErrorList and WarningList. BuildRenderTree reads those two lists to draw the
 * content, and disables the Publish or Save button while any error group exists. Closing by
 * button, close icon or escape goes through CloseDialog, which hides the dialog and notifies the
 * parent via OnDialogClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Microsoft.AspNetCore.Components.Web;
using Pelvevan.Blazor.Core;

namespace Pelvevan.Blazor.Editor.Components.Actions
{
    public class ActionValidationResultPopupComponent : PelvevanSolutionComponentBase, IDisposable
    {
        #region private variables

        /// <summary>
        /// Per-action groups holding only Error-type entries. Validate rebuilds them on every open.
        /// The field is null until the first open, and both the render and CheckButtonEnable treat
        /// that like an empty list.
        /// </summary>
        private List<ActionValidationResult> ErrorList;

        /// <summary>
        /// Same grouping for Warning-type entries. These are rendered in their own section and
        /// never affect whether the Publish or Save button is enabled.
        /// </summary>
        private List<ActionValidationResult> WarningList;

        private IChangeTracker tracker;

        #endregion

        #region Parameter

        /// <summary>
        /// Bound to the dialog's Visible and written back through VisibleChanged, so this
        /// component's copy can differ from the parent's value until the parent renders again.
        /// </summary>
        [Parameter]
        public bool ShowDialog { get; set; }

        [Parameter]
        public IAction Action { get; set; }

        /// <summary>
        /// Results to display. Validate replaces them with a list built from Action.ValidateAll
        /// when they are null, and always does so when IsPublish is true.
        /// </summary>
        [Parameter]
        public List<PelvevanActionResult> ActionResults { get; set; }

        [Parameter]
        public EventCallback OnDialogClose { get; set; }

        [Parameter]
        public EventCallback OnSave { get; set; }

        /// <summary>
        /// When null or empty, the header falls back to the fixed text "Action Validation".
        /// </summary>
        [Parameter]
        public string HeaderText { get; set; }

        /// <summary>
        /// Takes precedence over IsSave when choosing the button row. Either flag turns on the "Go
        /// to Action" links.
        /// </summary>
        [Parameter]
        public bool IsPublish { get; set; } = false;

        [Parameter]
        public bool IsSave { get; set; }

        #endregion

        #region Cascading Parameter

        /// <summary>
        /// Supplies OpenActionEditPopup, which GoToAction uses to jump to another action.
        /// </summary>
        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditorState { get; set; }

        #endregion

        #region Inject Services

        [Inject]
        private Blazored.Toast.Services.IToastService toastService { get; set; }

        #endregion

        /// <summary>
        /// Builds the header and content as separate fragments first, then hands both to the
        /// dialog's templates along with the open and close event hooks.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            #region Header

            RenderFragment headerTemplate = __builder2 =>
            {
                if (!string.IsNullOrEmpty(HeaderText))
                {
                    __builder2.OpenElement(0, "div");
                    __builder2.AddContent(1, HeaderText);
                    __builder2.CloseElement();
                }
                else
                {
                    __builder2.AddMarkupContent(2, "<div>Action Validation</div>");
                }
            };

            #endregion

            #region Content

            RenderFragment contentTemplate = __builder3 =>
            {
                // Nothing, not even the buttons, is drawn in the body while ActionResults is null,
                // which is the case before the first Validate when no results were passed in.
                if (ActionResults != null)
                {
                    __builder3.OpenElement(0, "div");
                    __builder3.AddAttribute(1, "class", "validation-content");

                    #region Error

                    // Each action's group becomes its own ul. Each Error in it becomes one li,
                    // prefixed with the action's runtime type name and its Name.
                    if (ErrorList != null && ErrorList.Count > 0)
                    {
                        __builder3.OpenElement(2, "div");
                        __builder3.AddAttribute(3, "class", "validation-error");
                        __builder3.AddMarkupContent(4, "<h5>Errors</h5>");
                        __builder3.OpenElement(5, "div");
                        __builder3.AddAttribute(6, "class", "validation-list");
                        foreach (var actionResult in ErrorList)
                        {
                            __builder3.OpenElement(7, "ul");
                            foreach (var item in actionResult.ErrorList)
                            {
                                __builder3.OpenElement(8, "li");
                                __builder3.OpenElement(9, "div");
                                __builder3.AddAttribute(10, "class", "d-flex justify-content-between");
                                __builder3.OpenElement(11, "div");
                                __builder3.AddMarkupContent(12, "<span class=\"me-1\"><i class=\"fas fa-info-circle text-danger\"></i></span>");
                                __builder3.OpenElement(13, "b");
                                __builder3.AddContent(14, $"({actionResult.Action.GetType().Name}) {actionResult.Action.Name} :");
                                __builder3.CloseElement();
                                __builder3.OpenElement(15, "span");
                                __builder3.AddContent(16, item.Message);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                // The jump link appears only in publish or save mode, and only for
                                // entries about a different action than the one the dialog was
                                // opened for, compared by ActionId.
                                if ((IsPublish || IsSave) && Action.ActionId != actionResult.Action.ActionId)
                                {
                                    __builder3.OpenElement(17, "div");
                                    __builder3.AddAttribute(18, "class", "ms-2");
                                    __builder3.AddAttribute(19, "title", "Go to Action");
                                    __builder3.AddAttribute(20, "style", "cursor:pointer;");
                                    __builder3.OpenElement(21, "i");
                                    __builder3.AddAttribute(22, "class", "fas fa-sign-out-alt text-warning");
                                    // The lambda captures the foreach variable, which is fresh on
                                    // each iteration, so every link opens its own entry's action.
                                    __builder3.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAction(actionResult.Action)));
                                    __builder3.CloseElement();
                                    __builder3.CloseElement();
                                }
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                        }
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }

                    #endregion

                    #region Warning

                    // Uses the same layout as the error section, with a warning-coloured icon, and
                    // reads WarningList instead.
                    if (WarningList != null && WarningList.Count > 0)
                    {
                        __builder3.OpenElement(24, "div");
                        __builder3.AddAttribute(25, "class", "validation-warning");
                        __builder3.AddMarkupContent(26, "<h5>Warnings</h5>");
                        __builder3.OpenElement(27, "div");
                        __builder3.AddAttribute(28, "class", "validation-list");
                        foreach (var actionResult in WarningList)
                        {
                            __builder3.OpenElement(29, "ul");
                            foreach (var item in actionResult.ErrorList)
                            {
                                __builder3.OpenElement(30, "li");
                                __builder3.OpenElement(31, "div");
                                __builder3.AddAttribute(32, "class", "d-flex justify-content-between");
                                __builder3.OpenElement(33, "div");
                                __builder3.AddMarkupContent(34, "<span class=\"me-1\"><i class=\"fas fa-info-circle text-warning\"></i></span>");
                                __builder3.OpenElement(35, "b");
                                __builder3.AddContent(36, $"({actionResult.Action.GetType().Name}) {actionResult.Action.Name} :");
                                __builder3.CloseElement();
                                __builder3.OpenElement(37, "span");
                                __builder3.AddContent(38, item.Message);
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                                if ((IsPublish || IsSave) && Action.ActionId != actionResult.Action.ActionId)
                                {
                                    __builder3.OpenElement(39, "div");
                                    __builder3.AddAttribute(40, "class", "ms-2");
                                    __builder3.AddAttribute(41, "title", "Go to Action");
                                    __builder3.AddAttribute(42, "style", "cursor:pointer;");
                                    __builder3.OpenElement(43, "i");
                                    __builder3.AddAttribute(44, "class", "fas fa-sign-out-alt text-warning");
                                    __builder3.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAction(actionResult.Action)));
                                    __builder3.CloseElement();
                                    __builder3.CloseElement();
                                }
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                        }
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    // Closes the validation-content wrapper, so the button row is placed after it
                    // rather than inside it.
                    __builder3.CloseElement();

                    #endregion

                    #region buttons

                    // Button choice: Publish plus Cancel when IsPublish is set, Save plus Cancel
                    // when only IsSave is set, otherwise a single Ok.
                    if (IsPublish)
                    {
                        __builder3.OpenElement(46, "div");
                        __builder3.AddAttribute(47, "class", "validation-buttons");
                        __builder3.OpenElement(48, "button");
                        __builder3.AddAttribute(49, "type", "button");
                        __builder3.AddAttribute(50, "class", "btn btn-success me-1");
                        // Disabled while any error group exists; warnings alone do not block. For
                        // example, 0 error groups with 3 warning groups leaves the button enabled.
                        __builder3.AddAttribute(51, "disabled", !CheckButtonEnable());
                        __builder3.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Publish));
                        __builder3.AddContent(53, "Publish");
                        __builder3.CloseElement();
                        __builder3.OpenElement(54, "button");
                        __builder3.AddAttribute(55, "type", "button");
                        __builder3.AddAttribute(56, "class", "btn btn-primary");
                        __builder3.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                        __builder3.AddContent(58, "Cancel");
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    else if (IsSave)
                    {
                        __builder3.OpenElement(59, "div");
                        __builder3.AddAttribute(60, "class", "validation-buttons");
                        __builder3.OpenElement(61, "button");
                        __builder3.AddAttribute(62, "type", "button");
                        __builder3.AddAttribute(63, "class", "btn btn-success me-1");
                        __builder3.AddAttribute(64, "disabled", !CheckButtonEnable());
                        // Save only raises OnSave; it does not close the dialog, so the parent
                        // decides what happens next.
                        __builder3.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSave.InvokeAsync()));
                        __builder3.AddContent(66, "Save");
                        __builder3.CloseElement();
                        __builder3.OpenElement(67, "button");
                        __builder3.AddAttribute(68, "type", "button");
                        __builder3.AddAttribute(69, "class", "btn btn-primary");
                        __builder3.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                        __builder3.AddContent(71, "Cancel");
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    else
                    {
                        __builder3.OpenElement(72, "div");
                        __builder3.AddAttribute(73, "class", "validation-buttons");
                        __builder3.OpenElement(74, "button");
                        __builder3.AddAttribute(75, "type", "button");
                        __builder3.AddAttribute(76, "class", "btn btn-primary");
                        __builder3.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                        __builder3.AddContent(78, "Ok");
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }

                    #endregion
                }
            };

            #endregion

            // Fixed-size, draggable modal dialog that can be dismissed with escape or the close
            // icon.
            __builder.OpenComponent<SfDialog>(0);
            __builder.AddAttribute(1, "AllowDragging", true);
            __builder.AddAttribute(2, "CloseOnEscape", true);
            __builder.AddAttribute(3, "IsModal", true);
            __builder.AddAttribute(4, "ShowCloseIcon", true);
            __builder.AddAttribute(5, "Width", "700px");
            __builder.AddAttribute(6, "MinHeight", "600px");
            __builder.AddAttribute(7, "CssClass", "validation_dialog");
            __builder.AddAttribute(8, "Visible", ShowDialog);
            // Keeps ShowDialog in step when the dialog changes its own visibility, for example on
            // escape or the close icon.
            __builder.AddAttribute(9, "VisibleChanged", EventCallback.Factory.Create<bool>(this, __value => ShowDialog = __value));
            __builder.AddAttribute(10, "ChildContent", (RenderFragment)(__builder4 =>
            {
                __builder4.OpenComponent<DialogTemplates>(11);
                __builder4.AddAttribute(12, "Header", headerTemplate);
                __builder4.AddAttribute(13, "Content", contentTemplate);
                __builder4.CloseComponent();
                __builder4.OpenComponent<DialogEvents>(14);
                // Validation runs each time the dialog starts to open, so the lists reflect the
                // action's state at that moment rather than at initialization.
                __builder4.AddAttribute(15, "OnOpen", EventCallback.Factory.Create<BeforeOpenEventArgs>(this, () => Validate()));
                // Routes every close path through CloseDialog, so the parent's OnDialogClose fires
                // even when the user dismisses the dialog without a button.
                __builder4.AddAttribute(16, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, CloseDialog));
                __builder4.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            if (IsPublish && Action is BaseEditModel model)
            {
                if (tracker != null)
                {
                    tracker.Changed -= this.StateHasChanged;
                }
            }
        }

        void IDisposable.Dispose()
        {
            if (tracker != null)
            {
                tracker.Changed -= this.StateHasChanged;
            }
        }

        #region Methods

        /// <summary>
        /// Execute all validation and organize the Error and warning list.
        /// </summary>
        private void Validate()
        {
            // New lists on each run, so groups from an earlier opening never carry over.
            ErrorList = new List<ActionValidationResult>();
            WarningList = new List<ActionValidationResult>();
            // In publish mode, any results supplied by the parent are discarded and the whole
            // action is revalidated.
            if (IsPublish)
            {
                ActionResults = null;
            }
            if (ActionResults == null)
            {
                ActionResults = new List<PelvevanActionResult>();
                foreach (var v in Action.ValidateAll())
                {
                    // Skips a result equal by == to one already added, so a result reported twice
                    // by ValidateAll is listed once.
                    if (!ActionResults.Any(x => x == v))
                    {
                        ActionResults.Add(v);
                    }
                }
            }
            foreach (var item in ActionResults)
            {
                // The result's ResultObject is taken as the action it describes; grouping,
                // headings and jump links all use it.
                var action = item.ResultObject as IAction;
                // An error group and a warning group are created for every result up front and
                // filled afterwards. Empty groups are pruned at the end.
                ErrorList.Add(new ActionValidationResult() { Action = action, ErrorList = new List<Error>() });
                WarningList.Add(new ActionValidationResult() { Action = action, ErrorList = new List<Error>() });
                foreach (var error in item.Errors)
                {
                    if (error.ErrorType == ErrorType.Error)
                    {
                        // The lookup returns the first group with that ActionId, so errors from
                        // two results about the same action all collect in the earlier group. For
                        // example, results A1 and A2 with ActionId 5 and an error only in A2: the
                        // error lands in A1's group, and A2's empty group is removed.
                        var actionResult = ErrorList.FirstOrDefault(x => x.Action.ActionId == action.ActionId);
                        actionResult.ErrorList.Add(error);
                    }
                    else if (error.ErrorType == ErrorType.Warning)
                    {
                        var actionResult = WarningList.FirstOrDefault(x => x.Action.ActionId == action.ActionId);
                        actionResult.ErrorList.Add(error);
                    }
                }
            }
            // Dropping empty groups means a section header appears only when it has entries, and
            // CheckButtonEnable counts only actions that actually have errors. Entries whose type
            // is neither Error nor Warning are never listed.
            ErrorList.RemoveAll(x => x.ErrorList.Count == 0);
            WarningList.RemoveAll(x => x.ErrorList.Count == 0);
            // Requests a re-render so the freshly built lists are drawn.
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Enable or disable the buttons based on error
        /// </summary>
        /// <returns>true-Enable false-Disable</returns>
        private bool CheckButtonEnable()
        {
            // Enabled when validation has not run yet (null) or no action has an error.
            if (ErrorList == null || ErrorList.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cancel the Popup
        /// </summary>
        private void CloseDialog()
        {
            // The local flag is cleared before notifying the parent, so the next render passes
            // Visible false even if the parent does not re-render.
            ShowDialog = false;
            OnDialogClose.InvokeAsync();
        }

        /// <summary>
        /// Publish the action version
        /// </summary>
        private void Publish()
        {
            // Only IStartingAction can be published. For other action types, nothing happens: no
            // toast, and the dialog stays open.
            if (Action is IStartingAction startingAction)
            {
                // Sets the flag on the in-memory action only; persisting it is not done here.
                startingAction.Published = true;
                toastService.ShowSuccess("Action published");
                CloseDialog();
            }
        }

        /// <summary>
        /// Go to the action
        /// </summary>
        /// <param name="action">IAction</param>
        private void GoToAction(IAction action)
        {
            // Delegates to the cascaded editor state, identifying the target only by its ActionId.
            NodeGraphEditorState.OpenActionEditPopup(action.ActionId, true);
        }

        #endregion

        #region helper class

        /// <summary>
        /// Action Result class to maintain validaiton result.
        /// </summary>
        class ActionValidationResult
        {
            /// <summary>
            /// Action.
            /// </summary>
            public IAction Action { get; set; }

            /// <summary>
            /// Error List.
            /// </summary>
            public List<Error> ErrorList { get; set; }

        }
        #endregion
    }
}
