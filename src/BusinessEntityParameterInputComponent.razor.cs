/*
 * Builds the list of properties that a business entity parameter may target, and manages the
 * edited parameter collection. On each parameter set it walks the entity's base entities: those in
 * "Create" mode contribute their resolved base properties, and the rest contribute names that are
 * marked unavailable. When required parameters are kept separate and none exist yet, it seeds one
 * parameter for each required property. Adding or removing a parameter notifies the parent and
 * rebuilds the exclusion list from the unavailable names plus the names already in use.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Data;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Blazor.Editor.Components.Actions;

public partial class BusinessEntityParameterInputComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public EventCallback OnRemove { get; set; }
        
    [Parameter]
    public EventCallback OnAdd { get; set; }
        
    [Parameter]
    public BusinessEntityEditModel BSE { get; set; }
        
    [Parameter]
    public PelvevanParameters Parameters { get; set; }
        
    [Parameter]
    public bool IsRequiredSeperate { get; set; }
    
    [CascadingParameter(Name="NodeGraphEditorState")]
    public NodeGraphEditState NodeGraphEditorState { get; set; }
    
    [Parameter]
    public IAction Action { get; set; }

    protected override void OnParametersSet()
    {
        // Creates the collection when it is absent, so the count check and the add and remove
        // handlers below can use it.
        Parameters.Parameters ??= new System.Collections.ObjectModel.ObservableCollection<PelvevanParameter>();

        properties = new List<Pelvevan.Models.EditModel.Property>();
        
        foreach (var baseEntity in BSE.BaseEntities)
        {
            if (baseEntity.AddNewMode == "Create")
            {
                foreach (var p in baseEntity.Properties.Property)
                {
                    // Properties whose base lookup returns null are skipped, so they cannot be
                    // targeted or counted.
                    var property = BSE.GetBaseProperty(baseEntity.Name, p.BaseEntityPropertyName);
                    if (property is not null)
                        properties.Add(property);
                }
            }
            else
            {
                // This local holds only property names and hides the field of the same name inside
                // this block.
                var properties = baseEntity.Properties.Property.Select(x => x.BaseEntityPropertyName);
                unAvailableProperties.AddRange(properties);
            }
        }

        maxParameters = properties.Count();

        // Seeding only an empty collection keeps repeated parameter sets from adding the required
        // entries twice; with two required properties out of five, two named parameters are added.
        if (IsRequiredSeperate && Parameters.Parameters.Count == 0)
        {
            foreach (var property in properties)
            {
                if (property.Required)
                {
                    Parameters.Parameters.Add(new PelvevanParameter()
                    {
                        Name = property.BaseEntityPropertyName
                    });
                }
            }
        }
    }

    private void UpdateExcludeList()
    {
        ExcludeProperties = new List<string>();
        ExcludeProperties.AddRange(unAvailableProperties);
        ExcludeProperties.AddRange(Parameters.Parameters.Select(x => x.Name).ToList());
    }

    private void RemoveParameter(PelvevanParameter parameter)
    {
        Parameters.Parameters.Remove(parameter);
        
        OnRemove.InvokeAsync();
        UpdateExcludeList();
    }

    private void AddParameter()
    {
        Parameters.Parameters.Add(new PelvevanParameter());
        OnAdd.InvokeAsync();
        
        UpdateExcludeList();
    }

    private void SelectSource(BusinessEntityEditModel businessEntityModel)
    {
        BSE = businessEntityModel;
    }

    private bool IsRequired(PelvevanParameter parameter)
    {
        var property = properties.FirstOrDefault(p => p.BaseEntityPropertyName == parameter.Name);
        if (property is not null && property.Required)
            return true;
        return false;
    }
    
    private List<string> ExcludeProperties = new List<string>();
    private List<string> unAvailableProperties = new List<string>();
    private int maxParameters;
     
    private List<Pelvevan.Models.EditModel.Property> properties;
}
