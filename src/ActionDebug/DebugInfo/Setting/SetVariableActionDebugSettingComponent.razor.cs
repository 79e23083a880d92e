/*
 * Groups a set-variable action's items by kind and renders each non-empty group as a headed
 * section of parameter viewers. OnParametersSet rebuilds five typed lists from
 * SetVariableAction.Items with a type switch, and BuildRenderTree reads only those lists, so the
 * grouping is recomputed whenever parameters change. Sections appear in the fixed order text,
 * number, boolean, date-time, array, which differs from the order the lists are declared in.
 * Within a section, items keep their order from Items.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Models.Actions;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Setting;

public class SetVariableActionDebugSettingComponent : PelvevanSolutionComponentBase
{
    [Parameter]
    public SetVariableAction SetVariableAction { get; set; }

    /// <summary>
    /// One list per item kind, filled only by OnParametersSet.
    /// </summary>
    private List<SetTextVariableItem> textVariables;
    private List<SetNumberVaribaleItem> numberVariables;
    private List<SetDateTimeVariableItem> dateTimeVariables;
    private List<SetBooleanVariableItem> boolVariables;
    private List<SetArrayVariableOperator> arrayVariables;
    protected override void OnParametersSet()
    {
        // Fresh lists are created on every parameter set, so items from an earlier action never
        // linger, and they exist before Items is checked, so rendering never meets a null list.
        textVariables = new List<SetTextVariableItem>();
        numberVariables = new List<SetNumberVaribaleItem>();
        dateTimeVariables = new List<SetDateTimeVariableItem>();
        boolVariables = new List<SetBooleanVariableItem>();
        arrayVariables = new List<SetArrayVariableOperator>();
        // Null or empty Items returns with all five lists empty, so BuildRenderTree emits only the
        // empty wrapper div.
        if (SetVariableAction.Items == null || SetVariableAction.Items.Count == 0)
            return;
        foreach (ISetVariableItem item in SetVariableAction.Items)
        {
            // Cases are tested top to bottom and the first matching type wins; an item of any
            // other ISetVariableItem type matches no case and appears in no section.
            switch (item)
            {
                case SetTextVariableItem setTextVariableItem:
                    textVariables.Add(setTextVariableItem);
                    break;
                case SetNumberVaribaleItem setNumberVaribaleItem:
                    numberVariables.Add(setNumberVaribaleItem);
                    break;
                case SetDateTimeVariableItem setDateTimeVariableItem:
                    dateTimeVariables.Add(setDateTimeVariableItem);
                    break;
                case SetBooleanVariableItem setBooleanVariableItem:
                    boolVariables.Add(setBooleanVariableItem);
                    break;
                case SetArrayVariableOperator setArrayVariableOperator:
                    arrayVariables.Add(setArrayVariableOperator);
                    break;
            }
        }
    }

    /// <summary>
    /// Relies on OnParametersSet having created the lists, which Blazor ensures by calling it
    /// before every render that follows a parameter change.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "variable");
        // A section is emitted only when its list has entries, so an action with two text items
        // and one array item renders just the Text and Array sections.
        if (textVariables.Count > 0)
        {
            __builder.AddMarkupContent(2, "<div class=\"variable-name\">Text Variables</div>\n        ");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "variable-content");
            // All viewers of a section share one content div; each receives the item's Input, the
            // Input's Name as label, the item itself and the action's incoming variable metadata.
            foreach (SetTextVariableItem textVariable in textVariables)
            {
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(5);
                __builder.AddComponentParameter(6, "Parameter", (object)textVariable.Input);
                // Input is dereferenced for its Name, so every item reaching this loop must carry
                // a non-null Input; the same holds in each section below.
                __builder.AddComponentParameter(7, "ParameterName", (object)textVariable.Input.Name);
                __builder.AddComponentParameter(8, "SetVariableItem", (object)textVariable);
                __builder.AddComponentParameter(9, "IncomingVariableMetaList", (object)SetVariableAction.IncomingCascadedVariablesMeta);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
        if (numberVariables.Count > 0)
        {
            __builder.AddMarkupContent(10, "<div class=\"variable-name\">Number Variables</div>\n        ");
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "variable-content");
            foreach (SetNumberVaribaleItem numberVariable in numberVariables)
            {
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(13);
                __builder.AddComponentParameter(14, "Parameter", (object)numberVariable.Input);
                __builder.AddComponentParameter(15, "ParameterName", (object)numberVariable.Input.Name);
                __builder.AddComponentParameter(16, "SetVariableItem", (object)numberVariable);
                __builder.AddComponentParameter(17, "IncomingVariableMetaList", (object)SetVariableAction.IncomingCascadedVariablesMeta);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
        // Boolean items are rendered before date-time items even though they are collected after
        // them in OnParametersSet.
        if (boolVariables.Count > 0)
        {
            __builder.AddMarkupContent(18, "<div class=\"variable-name\">Boolean Variables</div>\n        ");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "variable-content");
            foreach (SetBooleanVariableItem boolVariable in boolVariables)
            {
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(21);
                __builder.AddComponentParameter(22, "Parameter", (object)boolVariable.Input);
                __builder.AddComponentParameter(23, "ParameterName", (object)boolVariable.Input.Name);
                __builder.AddComponentParameter(24, "SetVariableItem", (object)boolVariable);
                __builder.AddComponentParameter(25, "IncomingVariableMetaList", (object)SetVariableAction.IncomingCascadedVariablesMeta);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
        if (dateTimeVariables.Count > 0)
        {
            __builder.AddMarkupContent(26, "<div class=\"variable-name\">DateTime Variables</div>\n        ");
            __builder.OpenElement(27, "div");
            __builder.AddAttribute(28, "class", "variable-content");
            foreach (SetDateTimeVariableItem dateTimeVariable in dateTimeVariables)
            {
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(29);
                __builder.AddComponentParameter(30, "Parameter", (object)dateTimeVariable.Input);
                __builder.AddComponentParameter(31, "ParameterName", (object)dateTimeVariable.Input.Name);
                __builder.AddComponentParameter(32, "SetVariableItem", (object)dateTimeVariable);
                __builder.AddComponentParameter(33, "IncomingVariableMetaList", (object)SetVariableAction.IncomingCascadedVariablesMeta);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
        if (arrayVariables.Count > 0)
        {
            __builder.AddMarkupContent(34, "<div class=\"variable-name\">Array Variables</div>\n        ");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "variable-content");
            foreach (SetArrayVariableOperator arrayVariable in arrayVariables)
            {
                // Array entries are operators rather than items, but they travel through the same
                // SetVariableItem parameter, so the viewer receives them like any other kind.
                __builder.OpenComponent<Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter.DebugPelvevanParameterViewerComponent>(37);
                __builder.AddComponentParameter(38, "Parameter", (object)arrayVariable.Input);
                __builder.AddComponentParameter(39, "ParameterName", (object)arrayVariable.Input.Name);
                __builder.AddComponentParameter(40, "SetVariableItem", (object)arrayVariable);
                __builder.AddComponentParameter(41, "IncomingVariableMetaList", (object)SetVariableAction.IncomingCascadedVariablesMeta);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
        // Closes the wrapper div opened at the start, which is emitted even when every section is
        // skipped.
        __builder.CloseElement();
    }
}
