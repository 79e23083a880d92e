using Pelvevan.Blazor.Models;
using Pelvevan.BusinessEntities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.BusinessEntityViewer
{
    /// <summary>
    /// BusinessEntityPropertyViewerComponent is used to display the properties of a BusinessEntity.
    /// It allows the user to select a property and view its details.
    /// </summary>
    public class BusinessEntityPropertyViewerComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Properties is a list of BusinessEntityProperty objects that the component will display.
        /// </summary>
        [Parameter] public BusinessEntityProperties Properties { get; set; }

        /// <summary>
        /// SelectedProperty is the currently selected BusinessEntityProperty.
        /// </summary>
        BusinessEntityProperty SelectedProperty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column");
            // One row per property; the row's click calls WalkThorough with the property name.
            foreach (var property in Properties)
            {
                builder.OpenComponent<BusinessEntityItemViewerComponent>(2);
                builder.AddComponentParameter(3, "DisplayText", property.Name);
                builder.AddComponentParameter(4, "OnWalkThoroughClicked", EventCallback.Factory.Create<string>(this, name => WalkThorough(name)));
                builder.AddComponentParameter(12, "BusinessEntityViewModel", new BusinessEntityTreeViewModel { PropertyName = property.Name, IsSelected = property == SelectedProperty });
                builder.CloseComponent();
            }

            // The detail column appears only after a row has been clicked.
            if (SelectedProperty != null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "d-flex");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "d-flex flex-column");
                foreach (var column in propertyColumns)
                {
                    builder.OpenComponent<BusinessEntityItemViewerComponent>(9);
                    builder.AddComponentParameter(10, "DisplayText", column);
                    // Each column names a member of the selected property, shown as a leaf with its value.
                    builder.AddComponentParameter(11, "BusinessEntityViewModel", new BusinessEntityTreeViewModel { PropertyName = column, IsPrimitiveDataType = true, Value = typeof(BusinessEntityProperty).GetProperty(column).GetValue(SelectedProperty) });
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Method to handle the selection of a BusinessEntityProperty.
        /// </summary>
        /// <param name="propertyName">The name of the selected BusinessEntityProperty.</param>
        private void WalkThorough(string propertyName)
        {
            // Find the selected BusinessEntityProperty in the list of Properties.
            SelectedProperty = Properties.FirstOrDefault(x => x.Name == propertyName);

            // Initialize the list of property columns.
            propertyColumns = new List<string>
            {
                 "Name" ,
                 "MappingPropertyName" ,
                 "MappingDataType" ,
                 "PrimaryKey" ,
                 "ReadOnly" ,
                 "Required" ,
                 "Value" ,
                 "ValueToString"
            };

            // If the selected BusinessEntityProperty has a LookUpValue, add it to the list of property columns.
            if (SelectedProperty.LookUpValue != null)
                propertyColumns.Add("LookUpValue");
        }

        /// <summary>
        /// List of property columns.
        /// </summary>
        List<string> propertyColumns;
    }
}
