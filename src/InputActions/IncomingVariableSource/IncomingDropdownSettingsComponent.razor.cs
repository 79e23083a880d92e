/*
 * Builds a fixed list of id and name options from the type of TargetActionVariable each time
 * parameters are set. Boolean gives three entries, Files and Table give four each, and any other
 * type leaves the list empty.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using System.Collections.Generic;

namespace Pelvevan.Blazor.Editor.Components.Actions.InputActions.IncomingVariableSource
{
    /// <summary>
    /// Represents an IncomingDropdownSettingsComponent in the Pelvevan.Blazor.Editor.Components.Actions.IncomingVariableSource namespace.
    /// </summary>
    public partial class IncomingDropdownSettingsComponent : PelvevanSolutionComponentBase
    {

        [Parameter]
        public InputActionParameter InputActionParameter { get; set; }

        [Parameter]
        public SourceBaseSettings SourceBaseSettings { get; set; }

        [Parameter] 
        public ActionVariableMeta TargetActionVariable { get; set; }
        /// <summary>
        /// Starts empty so the field is never null before the first OnParametersSet replaces it.
        /// </summary>
        private List<DataSources> dataSources = new List<DataSources>();

        protected override void OnParametersSet()
        {
            // A fresh list keeps options from piling up when parameters are set again, and leaves
            // it empty for unmatched types.
            dataSources = new List<DataSources>();
            // TargetActionVariable is read without a null check, so the parameter has to be
            // supplied before this runs.
            if (TargetActionVariable.Type == ActionVariableTypes.Boolean)
            {
                dataSources.Add(new DataSources() { Id = "1" , Name = "First"});
                dataSources.Add(new DataSources() { Id = "2" , Name = "Second"});
                dataSources.Add(new DataSources() { Id = "3" , Name = "Third"});

            }
            else if (TargetActionVariable.Type == ActionVariableTypes.Files)
            {
                dataSources.Add(new DataSources() { Id = "1" , Name = "File1"});
                dataSources.Add(new DataSources() { Id = "2" , Name = "File2"});
                dataSources.Add(new DataSources() { Id = "3" , Name = "File3"});
                dataSources.Add(new DataSources() { Id = "4" , Name = "File4"});
            }
            else if (TargetActionVariable.Type == ActionVariableTypes.Table)
            {
                dataSources.Add(new DataSources() { Id = "1" , Name = "First Name"});
                dataSources.Add(new DataSources() { Id = "2" , Name = "Last Name"});
                dataSources.Add(new DataSources() { Id = "3" , Name = "Description"});
                dataSources.Add(new DataSources() { Id = "5" , Name = "Age"});
            }

        }

        /// <summary>
        /// Private option shape that holds a string id and a display name.
        /// </summary>
        private class DataSources
        {
            public string Id { get; set; }  
            public string Name { get; set; }  
        }

    }
}
