/*
 * Renders a Syncfusion tab strip of debug information for one action. BuildRenderTree sets up the
 * SfTab and its slide animations, then hands tab creation to BuildTabItems. BuildTabItems always
 * adds General, Setting and Local tabs, and adds further tabs depending on the action's runtime
 * type and on whether its variable, constraint or parameter collections hold anything. Every tab
 * passes through AddTab, and its content comes from small static fragment builders that capture
 * the collection handed to them when the tabs are built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Pelvevan.Blazor.Core;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Constraint;
using Pelvevan.Blazor.Editor.Components.Actions.ActionDebug.DebugInfo.Parameter;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.CopyAction;
using Pelvevan.Models.PelvevanModels;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug
{
    public class DebugInfoComponent : PelvevanSolutionComponentBase
    {
        /// <summary>
        /// Must be set by the parent: BuildTabItems reads it with no null check, and the null!
        /// initializer only silences the nullable warning.
        /// </summary>
        [Parameter]
        public IAction Action { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfTab>(0);
            // With on-demand loading, Syncfusion renders a tab's content template when that tab is
            // selected rather than all at once.
            builder.AddAttribute(1, "LoadOn", ContentLoad.Demand);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<TabAnimationSettings>(3);
                tab.AddAttribute(4, "ChildContent", (RenderFragment)(animation =>
                {
                    animation.OpenComponent<TabAnimationPrevious>(5);
                    animation.AddAttribute(6, "Effect", AnimationEffect.SlideRight);
                    animation.CloseComponent();
                    animation.OpenComponent<TabAnimationNext>(7);
                    animation.AddAttribute(8, "Effect", AnimationEffect.SlideRight);
                    animation.CloseComponent();
                }));
                tab.CloseComponent();

                tab.OpenComponent<TabItems>(9);
                // The method group converts directly to RenderFragment because BuildTabItems takes
                // a single RenderTreeBuilder.
                tab.AddAttribute(10, "ChildContent", (RenderFragment)BuildTabItems);
                tab.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each possible tab has its own fixed outer sequence number from 0 to 17, even tabs that
        /// can never appear together, so a given tab always keeps the same number when neighbouring
        /// conditional tabs come and go.
        /// </summary>
        private void BuildTabItems(RenderTreeBuilder items)
        {
            AddTab(items, 0, "General", content =>
            {
                content.OpenComponent<DebugGeneralTab>(0);
                content.AddAttribute(1, "Action", Action);
                content.CloseComponent();
            });
            AddTab(items, 1, "Setting", content =>
            {
                content.OpenComponent<DebugSettingTab>(0);
                content.AddAttribute(1, "Action", Action);
                content.CloseComponent();
            });
            // Local is shown even when the list is empty, whereas Incoming Index below appears
            // only when it has entries.
            AddTab(items, 2, "Local", VariablesContent(Action.LocalVariables));

            // Incoming and outgoing tabs are skipped only by marker interface: a starting action
            // gets no Incoming tab and an ending action no OutGoing tab.
            if (Action is not IStartingAction)
            {
                AddTab(items, 3, "Incoming", VariablesContent(Action.IncomingCascadedVariables));
            }
            if (Action is not IEndingAction)
            {
                AddTab(items, 4, "OutGoing", VariablesContent(Action.OutgoingCascadedVariables));
            }
            if (Action.IncomingIndexVariables is not null && Action.IncomingIndexVariables.Count > 0)
            {
                AddTab(items, 5, "Incoming Index", VariablesContent(Action.IncomingIndexVariables));
            }

            if (Action is MethodCallerAction mc)
            {
                AddTab(items, 6, "Required Parameters", content =>
                {
                    content.OpenComponent<MethodCallerActionDebugRequiredParameterComponent>(0);
                    content.AddAttribute(1, "RequiredParameters", mc.RequiredParameters);
                    content.CloseComponent();
                });
            }

            if (Action is IEntityAction ea)
            {
                // Only the first matching case runs, so an action adds at most one entity-specific
                // set of tabs here.
                switch (ea)
                {
                    case CreateEntityAction cea:
                        AddTab(items, 7, "Parameter", content =>
                        {
                            if (cea.CreateParameters is null || cea.CreateParameters.Parameters.Count == 0)
                            {
                                AddNoParameters(content);
                            }
                            else
                            {
                                AddParameters(content, cea.CreateParameters.Parameters);
                            }
                        });
                        break;
                    case GetEntityAction gea:
                        // A Get Entity action shows its where constraints only when it names a
                        // target and that target is a database, for example a non-empty TargetName
                        // with TargetType.Database.
                        if (!string.IsNullOrEmpty(gea.TargetName))
                        {
                            if (gea.TargetType == TargetType.Database)
                            {
                                AddTab(items, 8, "Where Constraint", WhereConstraintContent(gea.WhereConstraints, true));
                            }
                        }
                        break;
                    case GetEntityListAction geal:
                        AddTab(items, 9, "Where Constraint", WhereConstraintContent(geal.WhereConstraints, true));
                        break;
                    case UpdateEntityListAction ueal:
                        // The where tab for an update appears only when constraints exist, but the
                        // Parameters tab below is always added and falls back to a placeholder
                        // message.
                        if (ueal.WhereConstraints is not null && ueal.WhereConstraints.Constraint.Count > 0)
                        {
                            AddTab(items, 10, "Where Constraint", WhereConstraintContent(ueal.WhereConstraints, true));
                        }
                        AddTab(items, 11, "Parameters", content =>
                        {
                            if (ueal.UpdateParameters is null || ueal.UpdateParameters.Parameters.Count == 0)
                            {
                                AddNoParameters(content);
                            }
                            else
                            {
                                AddParameters(content, ueal.UpdateParameters.Parameters);
                            }
                        });
                        break;
                    case DeleteEntityListAction deal:
                        // Delete and lookup actions show their where constraints only when they
                        // name a target.
                        if (!string.IsNullOrEmpty(deal.TargetName))
                        {
                            AddTab(items, 12, "Where Constraint", WhereConstraintContent(deal.WhereConstraints, true));
                        }
                        break;
                }
            }

            if (Action is GetLookupAction gla)
            {
                if (!string.IsNullOrEmpty(gla.TargetName))
                {
                    AddTab(items, 13, "Where Constraint", WhereConstraintContent(gla.Constraints, true));
                }
            }

            if (Action is LoopAction)
            {
                // For loops, the Index tab shows the outgoing index variables, which mirrors the
                // Incoming Index tab on the receiving side.
                AddTab(items, 14, "Index", VariablesContent(Action.OutgoingIndexVariables));
            }

            if (Action is UserAction ua)
            {
                // Visibility and enable constraints are passed unwrapped, so they render without
                // the debug-content div that the where-constraint tabs get.
                if (ua.VisibleConstraints.Constraint is not null && ua.VisibleConstraints.Constraint.Count > 0)
                {
                    AddTab(items, 15, "Visibility Constraints", WhereConstraintContent(ua.VisibleConstraints, false));
                }
                if (ua.EnableConstraints.Constraint is not null && ua.EnableConstraints.Constraint.Count > 0)
                {
                    AddTab(items, 16, "Enable Constraints", WhereConstraintContent(ua.EnableConstraints, false));
                }
            }

            if (Action is IfAction ifAction)
            {
                AddTab(items, 17, "Constraints", content =>
                {
                    content.OpenComponent<DebugOrConstraintComponent>(0);
                    // The if action's OR constraint group is handed whole to its own component
                    // rather than through WhereConstraintContent.
                    content.AddAttribute(1, "OrConstraints", ifAction.OrConstraint);
                    content.CloseComponent();
                });
            }
        }

        private static void AddTab(RenderTreeBuilder builder, int sequence, string header, RenderFragment content)
        {
            // The region gives each tab a private sequence space, so the inner numbers 0 to 2
            // repeat safely across tabs while the outer sequence identifies the tab during
            // diffing.
            builder.OpenRegion(sequence);
            builder.OpenComponent<TabItem>(0);
            // The header template renders the header string as plain text content.
            builder.AddAttribute(1, "HeaderTemplate", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, header)));
            builder.AddAttribute(2, "ContentTemplate", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private static RenderFragment VariablesContent(List<ActionVariable> variables) => content =>
        {
            content.OpenComponent<ActionVariableDebugInfoComponent>(0);
            content.AddAttribute(1, "ActionVariables", variables);
            content.CloseComponent();
        };

        /// <summary>
        /// When wrapped is true, the constraint component sits inside a div with the debug-content
        /// class; the inner component keeps sequence numbers 2 and 3 either way, since skipping
        /// numbers is allowed as long as they increase.
        /// </summary>
        private static RenderFragment WhereConstraintContent(ConstraintsEditModel constraints, bool wrapped) => content =>
        {
            if (wrapped)
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "debug-content");
            }
            content.OpenComponent<DebugWhereConstraintComponent>(2);
            content.AddAttribute(3, "Constraints", constraints);
            content.CloseComponent();
            if (wrapped)
            {
                content.CloseElement();
            }
        };

        /// <summary>
        /// Writes the placeholder as literal markup that uses the same debug-content wrapper as the
        /// wrapped constraint tabs.
        /// </summary>
        private static void AddNoParameters(RenderTreeBuilder content)
        {
            content.AddMarkupContent(0, "<div class=\"debug-content\"><div>There are no Parameters</div></div>");
        }

        /// <summary>
        /// Called from inside a tab's content fragment, so sequence numbers start fresh; the
        /// observable collection is passed as the component's Parameters value.
        /// </summary>
        private static void AddParameters(RenderTreeBuilder content, ObservableCollection<PelvevanParameter> parameters)
        {
            content.OpenComponent<ActionDebugParameterInformationComponent>(1);
            content.AddAttribute(2, "Parameters", parameters);
            content.CloseComponent();
        }
    }
}
