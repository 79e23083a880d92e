/*
 * Edits where an input action's selectable options come from: either an incoming collection
 * variable, whose lookup table columns are loaded, or a hand-edited custom option list.
 * OnParametersSet picks the settings instance, preferring CacheSourceBaseSettings, and FillSource
 * seeds CustomSource from it once per instance. The source-type and variable handlers then update
 * SourceBaseSettings, the cached variable ID and the selected variable, and each change to the
 * variable or the custom rows calls LockDropDown on the parent.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Components.General;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Pelvevan.Models.EditModel.Lookup;
using Pelvevan.Models.ViewModels;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor.DropDowns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions
{
    public partial class InputSourceBaseSettingsComponent : PelvevanSolutionComponentBase
    {
        #region Component Properties
        [Parameter]
        public SourceBaseSettings SourceBaseSettings { get; set; }

        [CascadingParameter(Name = "InputActionParameter")]
        public InputActionParameter InputParameter { get; set; }

        [CascadingParameter(Name = "InputAction")]
        public InputAction InputAction { get; set; }

        [CascadingParameter(Name = "NodeGraphEditorState")]
        public NodeGraphEditState NodeGraphEditState { get; set; }

        [Inject]
        private ILookupEditService lookupService { get; set; }
        [Parameter]
        public List<PelvevanComboBoxModel> EditedOptionList { get; set; }
        [Parameter]
        public EventCallback LockDropDown { get; set; }
        [Parameter]
        public SourceBaseSettings CacheSourceBaseSettings { get; set; }
        public List<PelvevanComboBoxModel> CustomSource { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Names of every InputSourceType member, rebuilt on each parameter set for the source-type
        /// choice.
        /// </summary>
        private List<string> baseTypes;

        private ActionVariableMeta selectedCollectionSource;

        private List<string> dataTableColumns;

        /// <summary>
        /// ID of the last variable picked in VariableSelected; BaseSourceSelected writes it back to
        /// TargetVariable when the type returns to IncomingVariable, and since it starts empty, a
        /// switch before any pick sets TargetVariable to empty.
        /// </summary>
        private string cacheTarget = "";

        /// <summary>
        /// Settings instance CustomSource was last filled from, compared by reference to tell a new
        /// instance from a re-render with the same one.
        /// </summary>
        private SourceBaseSettings filledSettings;
        #endregion

        #region Event Handlers
        protected override void OnParametersSet()
        {
            baseTypes = Enum.GetNames(typeof(InputSourceType)).ToList();
            // A non-null cached settings object replaces the SourceBaseSettings parameter on every
            // parameter set.
            if (CacheSourceBaseSettings != null)
            {
                SourceBaseSettings = CacheSourceBaseSettings;
            }
            // Refilling only when nothing was filled yet or the instance differs keeps the custom
            // rows being edited; for example, a parent re-render passing the same object skips
            // FillSource.
            if (CustomSource == null || !ReferenceEquals(filledSettings, SourceBaseSettings))
            {
                filledSettings = SourceBaseSettings;
                FillSource();
            }
        }

        /// <summary>
        /// Onselect Source Base type
        /// If the Source base is IncommingVariable and a collection variable was chosen before, select that variable again
        /// </summary>
        private void BaseSourceSelected(SelectEventArgs<string> args)
        {
            // Cleared first so any type other than IncomingVariable ends with no selected
            // variable.
            selectedCollectionSource = null;
            switch (args.ItemData)
            {
                case "IncomingVariable":
                    SourceBaseSettings.TargetVariable = this.cacheTarget;
                    if (!string.IsNullOrEmpty(cacheTarget))
                    {
                        selectedCollectionSource = InputAction.GetAllActionVariableMetas().FirstOrDefault(av => av.ID == cacheTarget);
                    }
                    break;
                case "Custom":
                    SourceBaseSettings.TargetVariable = "";
                    // Existing rows are kept, so switching away and back to Custom shows the same
                    // list.
                    if (CustomSource == null)
                    {
                        CustomSource = new List<PelvevanComboBoxModel>();
                    }
                    break;
                default:
                    break;
            }
        }

        public async Task<List<PelvevanComboBoxModel>> GetCustomList()
        {
            // Returns the live list itself and completes synchronously.
            return CustomSource;
        }

        /// <summary>
        /// Event Handler for OninputSelect
        /// </summary>
        private void VariableSelected(ActionVariableMeta av)
        {
            cacheTarget = av.ID;
            selectedCollectionSource = av;

            SourceBaseSettings.IncomingVariableType = selectedCollectionSource.Type.Value;
            if (av.Type == ActionVariableTypes.List)
            {
                // Only list variables load lookup columns; for other types dataTableColumns keeps
                // whatever it held before.
                GetLookupTableColumns(av);
            }
            LockDropDown.InvokeAsync();
        }

        /// <summary>
        /// Get the Lookuptable columns
        /// </summary>
        private void GetLookupTableColumns(ActionVariableMeta av)
        {
            // Handles a null variable, as when FillSource finds no match; without a lookup name
            // the column list is left unchanged.
            if (av?.LookupName != null)
            {
                LookUpEditModel lookupModel = lookupService.GetLookup(Solution, av.LookupName);
                dataTableColumns = lookupModel.GetColumns();
            }
        }

        /// <summary>
        /// Fill the Combo options from source from it
        /// </summary>
        private void FillSource()
        {
            // Rebuilt from scratch, so OnParametersSet calls this only for a new settings instance
            // and rows added or deleted here survive a parent re-render.
            CustomSource = new List<PelvevanComboBoxModel>();
            // Priority: a saved target variable with an ID column wins and leaves CustomSource
            // empty, then the saved OptionsList pairs (key as value, value as text), then copies
            // of EditedOptionList.
            if (!string.IsNullOrEmpty(SourceBaseSettings.TargetVariable) && !string.IsNullOrEmpty(SourceBaseSettings.DataTableIdColumn))
            {
                // Looks only among incoming variables, whereas BaseSourceSelected searches all
                // action variables.
                selectedCollectionSource = InputAction.GetAllIncomingVariables().FirstOrDefault(a => a.ID == SourceBaseSettings.TargetVariable);
                GetLookupTableColumns(selectedCollectionSource);
            }
            else if (SourceBaseSettings.OptionsList != null && SourceBaseSettings.OptionsList.Count > 0)
            {
                foreach (var item in SourceBaseSettings.OptionsList)
                {
                    CustomSource.Add(new PelvevanComboBoxModel
                    {
                        StringValue = item.Key,
                        Text = item.Value
                    });
                }
            }
            else if (EditedOptionList != null)
            {
                foreach (var item in EditedOptionList)
                {
                    // New objects are made, so edits to these rows don't change the parent's
                    // EditedOptionList entries.
                    CustomSource.Add(new PelvevanComboBoxModel
                    {
                        StringValue = item.StringValue,
                        Text = item.Text
                    });
                }
            }
        }

        private void AddCustomSource()
        {
            // Adds a blank row for the user to fill; the parent is told through LockDropDown after
            // each add or delete.
            CustomSource.Add(new PelvevanComboBoxModel());
            LockDropDown.InvokeAsync();
        }

        private void DeleteCustomSource(PelvevanComboBoxModel combo)
        {
            CustomSource.Remove(combo);
            LockDropDown.InvokeAsync();
        }
        #endregion
    }
}
