/*
 * Holds the inputs and helpers for a table of method inputs. RequiredParameters gives one row per
 * input, and Action supplies the variables each input can be bound to. IsDebugMode changes the
 * single business-entity editor. OnParametersSet rebuilds the two business-entity variable lists
 * whenever parameters arrive. The label, filter and clear helpers are called per row while
 * rendering and from the clear button.
 */
namespace Pelvevan.Blazor.Editor.Components.Actions.MethodCallerActions;

using Pelvevan.Blazor;
using Pelvevan.Models.Actions;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using System.Collections.Generic;
using System;
using System.Linq;
using Pelvevan.BusinessEntities;

using Pelvevan.Extensions;
using Pelvevan.Models;
using Syncfusion.Blazor.Navigations;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components;
using Blazored.Toast;
using Syncfusion.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using System.Data;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Pelvevan.Blazor.Editor.Components.General;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Syncfusion.Blazor.DropDowns;
using Pelvevan.Blazor.Editor.Components.General.PelvevanVariable;
using Microsoft.Extensions.Hosting;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Diagnostics;
using Pelvevan.Blazor.Editor.Components.General.ParametersAndConditions;

using System.ComponentModel;
public partial class MethodRequiredParametersComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public List<ActionVariableDynamicMeta> RequiredParameters { get; set; }
    [Parameter]
    public IAction Action { get; set; }

    /// <summary>
    /// Builds the first-column label; for example a required Integer input named "count" renders as
    /// "count", a red "*" with a Required tooltip, then " (Integer) - Required".
    /// </summary>
    RenderFragment InputLabel(ActionVariableDynamicMeta input)
    {
        return builder =>
        {
            int seq = 0;
            builder.AddContent(seq++, input.Name);
            if (input.IsRequired)
            {
                builder.OpenElement(seq++, "span");
                builder.AddAttribute(seq++, "class", "text-danger ms-1");
                builder.AddAttribute(seq++, "title", "Required");
                builder.AddContent(seq++, "*");
                builder.CloseElement();
            }

            var requiredLabel = input.IsRequired ? "Required" : "Optional";
            builder.AddContent(seq++, $" ({input.Type}) - {requiredLabel}");

            // The entity name is appended only for entity and entity-list types with a non-empty
            // name, so an entity input of entity "Order" ends with " Order".
            if (
                !string.IsNullOrEmpty(input.BusinessEntityName)
                && (
                    input.Type == ActionVariableTypes.BusinessEntity
                    || input.Type == ActionVariableTypes.BusinessEntityList
            ))
            {
                builder.AddContent(seq++, " " + input.BusinessEntityName);
            }
        };
    }


    /// <summary>
    /// Keeps only Action's variables whose type equals the given type, so a Decimal input is
    /// offered only Decimal variables.
    /// </summary>
    private List<ActionVariableMeta> GetVariablesFor(ActionVariableTypes? type)
    {
        return Action.GetActionVariables().Where(variable => variable.Type == type).ToList();
    }

    /// <summary>
    /// Required inputs never get the clear button; optional ones get it only when their type passes
    /// SupportsMethodInputDefault.
    /// </summary>
    bool CanClear(ActionVariableDynamicMeta input)
    {
        return !input.IsRequired && ActionVariableMeta.SupportsMethodInputDefault(input.Type);
    }

    /// <summary>
    /// Creates the parameter if it is missing, then empties every value slot together so no typed
    /// value from an earlier entry remains.
    /// </summary>
    void ClearValue(ActionVariableDynamicMeta input)
    {
        input.Parameter ??= new PelvevanParameter();
        input.Parameter.Value = null;
        input.Parameter.IntValue = null;
        input.Parameter.DoubleValue = null;
        input.Parameter.DateTimeValue = null;
        input.Parameter.Result = null;
    }

    /// <summary>
    /// Filled by OnParametersSet from GetAllActionVariableMetas, which is a different source from
    /// the GetActionVariables used by the other editors.
    /// </summary>
    List<ActionVariableMeta> incomingBusinessEntityMeta = new();
    List<ActionVariableMeta> incomingBusinessListEntityMeta = new();

    /// <summary>
    /// Runs before each render that follows a parameter change, so a new Action replaces both
    /// lists; Action must be non-null here.
    /// </summary>
    protected override void OnParametersSet()
    {
        incomingBusinessEntityMeta =
            Action
                .GetAllActionVariableMetas()
                .Where(variable => variable.Type == ActionVariableTypes.BusinessEntity)
                .ToList();
        incomingBusinessListEntityMeta =
            Action
                .GetAllActionVariableMetas()
                .Where(variable => variable.Type == ActionVariableTypes.BusinessEntityList)
                .ToList();
    }

    /// <summary>
    /// When true, the single business-entity row leaves its editor cell empty.
    /// </summary>
    [Parameter]
    public bool IsDebugMode { get; set; } = false;
}
