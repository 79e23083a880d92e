using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Models.ViewModels;

namespace Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions
{
    public partial class ConstraintsListComponent : PelvevanSolutionComponentBase, IDisposable
    {
        /// <summary>The AND-ed conditions edited in place (the name is spelt so by every caller).</summary>
        [Parameter] public ConstraintsEditModel Constratins { get; set; }
        [Parameter] public string Title { get; set; }
        /// <summary>The right side may be a property of TargetBse instead of a value.</summary>
        [Parameter] public bool DoubleSideCompare { get; set; }
        /// <summary>The entity whose properties the left side picks.</summary>
        [Parameter] public BusinessEntityEditModel SourceBSE { get; set; }
        /// <summary>The entity whose properties the right side picks.</summary>
        [Parameter] public BusinessEntityEditModel TargetBse { get; set; }
        /// <summary>The left side is picked from a list (DataSource or SourceBSE's properties); otherwise it is typed.</summary>
        [Parameter] public bool HasProperty { get; set; } = true;
        /// <summary>The names the left side picks from (e.g. a lookup's columns).</summary>
        [Parameter] public List<string> DataSource { get; set; }
        /// <summary>Type name of each DataSource entry; picking an entry sets the condition's DataType.</summary>
        [Parameter] public IReadOnlyDictionary<string, string> DataSourceTypes { get; set; }
        /// <summary>The data types a condition may compare as.</summary>
        [Parameter] public List<PelvevanComboBoxModel> DataTypeList { get; set; }
        [Parameter] public bool IsDeletable { get; set; }
        [Parameter] public EventCallback OnConstraintDelete { get; set; }
        [CascadingParameter(Name = "EditContext")] public EditContext EditContext { get; set; }
        [CascadingParameter(Name = "MessageStore")] public ValidationMessageStore MessageStore { get; set; }

        private static readonly Dictionary<string, string> Operators = new()
        {
            { "EQ", "==" }, { "NE", "!=" }, { "GT", ">" }, { "GE", ">=" }, { "LT", "<" }, { "LE", "<=" },
            { "Contains", "Contains" }, { "NotContains", "Not contains" }, { "StartsWith", "Starts with" },
            { "In", "In" }, { "IsNull", "Is null" }, { "IsNotNull", "Is not null" }
        };

        private EditContext subscribedContext;

        protected override void OnParametersSet()
        {
            if (Constratins?.Constraint != null)
            {
                foreach (var constraint in Constratins.Constraint)
                {
                    constraint.PropertyValueParameter ??= new PelvevanParameter();
                }
            }
            if (!ReferenceEquals(subscribedContext, EditContext))
            {
                if (subscribedContext != null) subscribedContext.OnValidationStateChanged -= ValidationStateChanged;
                subscribedContext = EditContext;
                if (subscribedContext != null) subscribedContext.OnValidationStateChanged += ValidationStateChanged;
            }
        }

        private void ValidationStateChanged(object sender, ValidationStateChangedEventArgs args) => InvokeAsync(StateHasChanged);

        private IEnumerable<string> GetMessages(ConstraintEditModel constraint)
            => EditContext?.GetValidationMessages(new FieldIdentifier(constraint, nameof(ConstraintEditModel.PropertyName))) ?? Enumerable.Empty<string>();

        private void AddConstraint()
        {
            Constratins.Constraint ??= new();
            Constratins.Constraint.Add(new ConstraintEditModel { Operator = "EQ", PropertyValueParameter = new PelvevanParameter() });
        }

        private void SetProperty(ConstraintEditModel constraint, string name)
        {
            constraint.PropertyName = name;
            if (name != null && DataSourceTypes != null && DataSourceTypes.TryGetValue(name, out var dataType))
            {
                constraint.DataType = dataType;
            }
            if (!string.IsNullOrWhiteSpace(name) && MessageStore != null)
            {
                // The "Field cannot be empty!" message goes once the field is filled.
                MessageStore.Clear(new FieldIdentifier(constraint, nameof(ConstraintEditModel.PropertyName)));
                EditContext?.NotifyValidationStateChanged();
            }
        }

        private void SetCompareSide(ConstraintEditModel constraint, string type)
        {
            if (Enum.TryParse(type, out PelvevanParameterType parameterType))
            {
                constraint.PropertyValueParameter.ParameterType = parameterType;
                constraint.PropertyValueParameter.Value = null;
            }
        }

        public void Dispose()
        {
            if (subscribedContext != null) subscribedContext.OnValidationStateChanged -= ValidationStateChanged;
        }
    }
}
