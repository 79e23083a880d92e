/*
 * Offers a dropdown of action variables and reports the chosen variable's ID. GetVariables takes
 * the variables from DataSource, or from Action when DataSource is null. It then narrows them by
 * the data flag, the collection flag or both. OnChange reads the picked ID, raises the two ID
 * callbacks, and then looks the ID up again in the same filtered list to raise OnInputSelect with
 * the matching variable.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.General
{
    public partial class ActionVariableDropdownList : PelvevanSolutionComponentBase
    {
        /// <summary>The action whose variables are offered when no DataSource is given.</summary>
        [Parameter] public IAction Action { get; set; }
        /// <summary>The variables to offer instead of all the action's variables.</summary>
        [Parameter] public List<ActionVariableMeta> DataSource { get; set; }
        /// <summary>The ID of the selected variable.</summary>
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        /// <summary>Gets the ID of the selected variable as well.</summary>
        [Parameter] public EventCallback<string> SelectedValueId { get; set; }
        [Parameter] public EventCallback<ActionVariableMeta> OnInputSelect { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        /// <summary>Only variables that hold data (files, byte arrays, data sources).</summary>
        [Parameter] public bool IsDataSource { get; set; }
        /// <summary>With IsDataSource: text files (Json, Xml, Csv, ...) count as data too.</summary>
        [Parameter] public bool IncludeTextFiles { get; set; }
        /// <summary>With IsDataSource: file collections count as data too.</summary>
        [Parameter] public bool IncludeFileCollection { get; set; }
        /// <summary>Only variables that hold a collection (to loop over or to list).</summary>
        [Parameter] public bool IsCollectionSource { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string PlaceHolder { get; set; }

        private static readonly ActionVariableTypes[] DataTypes =
        {
            ActionVariableTypes.DataSource, ActionVariableTypes.AnyDataSource, ActionVariableTypes.Data, ActionVariableTypes.NamedData,
            ActionVariableTypes.File, ActionVariableTypes.ByteArray, ActionVariableTypes.Image
        };
        private static readonly ActionVariableTypes[] TextFileTypes =
            { ActionVariableTypes.Text, ActionVariableTypes.Json, ActionVariableTypes.Xml, ActionVariableTypes.Csv, ActionVariableTypes.Html };
        /// <summary>
        /// Used only when IsDataSource and IncludeFileCollection are both set. Both types also
        /// appear in CollectionTypes.
        /// </summary>
        private static readonly ActionVariableTypes[] FileCollectionTypes = { ActionVariableTypes.Files, ActionVariableTypes.FileList };
        private static readonly ActionVariableTypes[] CollectionTypes =
        {
            ActionVariableTypes.Collection, ActionVariableTypes.Array, ActionVariableTypes.List, ActionVariableTypes.TextArray,
            ActionVariableTypes.StringArray, ActionVariableTypes.NumberArray, ActionVariableTypes.StringList, ActionVariableTypes.IntegerList,
            ActionVariableTypes.FloatList, ActionVariableTypes.BooleanList, ActionVariableTypes.BusinessEntityList,
            ActionVariableTypes.BusinessEntityPagedList, ActionVariableTypes.DataTable, ActionVariableTypes.Table,
            ActionVariableTypes.Files, ActionVariableTypes.FileList, ActionVariableTypes.FolderList
        };

        private IEnumerable<ActionVariableMeta> GetVariables()
        {
            // A non-null but empty DataSource wins, so Action's variables are not used and the
            // list is empty.
            IEnumerable<ActionVariableMeta> variables = DataSource ?? (IEnumerable<ActionVariableMeta>)Action?.GetActionVariables() ?? Enumerable.Empty<ActionVariableMeta>();
            // A variable whose Type is null is dropped by either filter.
            if (IsDataSource)
            {
                variables = variables.Where(v => v.Type.HasValue &&
                    (DataTypes.Contains(v.Type.Value)
                     || (IncludeTextFiles && TextFileTypes.Contains(v.Type.Value))
                     || (IncludeFileCollection && FileCollectionTypes.Contains(v.Type.Value))));
            }
            // This filter runs after the data filter, so a variable must pass both when both flags
            // are set. For example, File passes the data filter but fails this one, while Files
            // passes both when IncludeFileCollection is also set.
            if (IsCollectionSource)
            {
                variables = variables.Where(v => v.Type.HasValue && CollectionTypes.Contains(v.Type.Value));
            }
            return variables;
        }

        private async Task OnChange(ChangeEventArgs args)
        {
            // Value is set locally before any callback runs, so all three callbacks see the same
            // ID. A null choice stays null.
            Value = args.Value?.ToString();
            await ValueChanged.InvokeAsync(Value);
            await SelectedValueId.InvokeAsync(Value);
            // The lookup runs against the filtered list, so OnInputSelect gets null when no
            // offered variable has that ID.
            var meta = GetVariables().FirstOrDefault(v => v.ID == Value);
            await OnInputSelect.InvokeAsync(meta);
        }
    }
}
