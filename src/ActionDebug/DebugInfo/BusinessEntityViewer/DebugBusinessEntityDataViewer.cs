using Pelvevan.BusinessEntities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Models;
using System;
using System.Collections.Generic;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.BusinessEntityViewer
{
    /// <summary>
    /// DebugBusinessEntityDataViewer is a component responsible for displaying the data of a BusinessEntity.
    /// It provides a visual representation of the BusinessEntity's data and allows the user to interact with the entity in a debug context.
    /// </summary>
    public class DebugBusinessEntityDataViewer : PelvevanSolutionComponentBase
    {
        [Parameter] public IBusinessEntity BusinessEntity { get; set; } 
        [Parameter] public string DisplayText { get; set; }
        /// <summary>
        /// Null marks this viewer as a tree root; nested viewers always receive a child model here.
        /// </summary>
        [Parameter] public BusinessEntityTreeViewModel BusinessEntityViewModel { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing renders until OnParametersSet has built a root model.
            if (BusinessEntityViewModel == null)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            builder.OpenComponent<BusinessEntityItemViewerComponent>(2);
            builder.AddComponentParameter(3, "DisplayText", DisplayText);
            builder.AddComponentParameter(4, "OnWalkThoroughClicked", EventCallback.Factory.Create<string>(this, WalkThorough));
            builder.AddComponentParameter(5, "BusinessEntityViewModel", BusinessEntityViewModel);
            builder.CloseComponent();

            // Children render only while the node is expanded, but the Child list stays on the
            // model after collapsing.
            if (BusinessEntityViewModel.IsSelected && BusinessEntityViewModel.Child != null)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex flex-column");
                foreach (var child in BusinessEntityViewModel.Child)
                {
                    // Each child is its own viewer, so the tree nests recursively one level per
                    // expanded node.
                    builder.OpenComponent<DebugBusinessEntityDataViewer>(8);
                    // The root entity is passed down unchanged; each child's data comes from its
                    // own view model.
                    builder.AddComponentParameter(9, "BusinessEntity", BusinessEntity);
                    builder.AddComponentParameter(10, "BusinessEntityViewModel", child);
                    builder.AddComponentParameter(11, "DisplayText", child.PropertyName);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
       
        /// <summary>
        /// OnParametersSet is a Blazor lifecycle method that is called when the component's parameters are set.
        /// It determines if the BusinessEntityViewModel is null and sets it if it is.
        /// </summary>
        protected override void OnParametersSet()
        {
            // Checks property viewmodel. if null, set to type business entity
            // When BusinessEntityViewModel is null
            // we are mainly interested in a business entity. This is the root event
            // We set the tree path 
            if(BusinessEntityViewModel == null ||
                (ReferenceEquals(BusinessEntityViewModel, rootViewModel) &&
                 (!ReferenceEquals(rootViewModel.Value, BusinessEntity) || rootViewModel.PropertyName != DisplayText)))
            {
                // The root model's Path and PropertyName both start as DisplayText, and child
                // paths extend it with ".Name".
                BusinessEntityViewModel = new()
                {
                    Path = DisplayText,
                    Value = BusinessEntity,
                    PropertyName = DisplayText
                };
                rootViewModel = BusinessEntityViewModel;
            }    
          
        }

        bool isSelected = false;

        private BusinessEntityTreeViewModel rootViewModel;

        /// <summary>
        /// WalkThorough is a method that is called when a property is selected.
        /// It determines if the selected property is a BusinessEntity, BusinessEntityProperties, or BusinessEntityProperty and sets the BusinessEntityViewModel accordingly.
        /// </summary>
        /// <param name="name">The name of the selected property.</param>
        private void WalkThorough(string name)
        {
            // Toggles the node. Collapsing only clears IsSelected; each expand rebuilds Child from
            // the current Value, so reopening shows fresh data.
            if (BusinessEntityViewModel.IsSelected)
                BusinessEntityViewModel.IsSelected = false;
            else
            {
                BusinessEntityViewModel.Child = new List<BusinessEntityTreeViewModel>();
                // if a business entity the new objects equal the business entity properties
                if (BusinessEntityViewModel.Value is IBusinessEntity sbe)
                {
                    // Entity children keep the BusinessEntityProperty as their Value, so clicking
                    // one of them lands in the property branch below.
                    var props = sbe.Properties;
                    foreach(var prop in props)
                    {
                        // For example, a root path "Order" with a property "Total" gives the child
                        // path "Order.Total".
                        BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                        {
                            PropertyName = prop.Name,
                            ValueToString = prop.ValueToString,
                            Path = this.BusinessEntityViewModel.Path + "." + prop.Name,
                            Value = prop
                        });
                    }
                }
                // if a business entity properties then the new objects equal the business entity properties
                else if (BusinessEntityViewModel.Value is BusinessEntityProperties bsp)
                {
                    foreach (var prop in bsp)
                    {
                        BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                        {
                            PropertyName = prop.Name,
                            ValueToString = prop.ValueToString,
                            Path = this.BusinessEntityViewModel.Path + "." + prop.Name,
                            Value = prop
                        });
                    }
                }
                // if a business entity property then the new objects equal the business entity property data
                else if (BusinessEntityViewModel.Value is BusinessEntityProperty bs)
                {
                    // A property expands into fixed primitive leaves for its metadata, and leaves
                    // cannot be expanded further.
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "Name",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".Name",
                        Value = bs.Name
                    });
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "MappingPropertyName",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".MappingPropertyName",
                        Value = bs.MappingPropertyName
                    });
                    // IsDataType adds the "type" CSS class to this leaf.
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "MappingDataType",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".MappingDataType",
                        Value = bs.MappingDataType,
                        IsDataType = true
                    });
                    // IsBooleanType lets CheckForBooleanValue colour true green and false red.
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "PrimaryKey",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".PrimaryKey",
                        Value = bs.PrimaryKey,
                        IsBooleanType = true
                    });
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "ReadOnly",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".ReadOnly",
                        Value = bs.ReadOnly,
                        IsBooleanType=true
                    });
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "Required",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".Required",
                        Value = bs.Required,
                        IsBooleanType=true
                    });
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "Value",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".Value",
                        Value = bs.Value
                    });
                    BusinessEntityViewModel.Child.Add(new BusinessEntityTreeViewModel
                    {
                        PropertyName = "ValueToString",
                        IsPrimitiveDataType = true,
                        Path = this.BusinessEntityViewModel.Path + ".ValueToString",
                        Value = bs.ValueToString
                    });
                }    

                // A Value that matches none of the branches still expands, but with an empty child
                // list.
                BusinessEntityViewModel.IsSelected = true;
            }
        }

        /// <summary>
        /// int and bool are primitives already, so their explicit checks never change the result.
        /// </summary>
        private bool IsPrimitiveDataType(Type type)
        {
            return (type.IsPrimitive ||
                type.IsEnum ||
                type == typeof(string) ||
                type == typeof(int) ||
                type == typeof(bool) ||
                type == typeof(DateTime) ||
                type == typeof(decimal) ||
                type == typeof(Guid));
        }
    }
}
