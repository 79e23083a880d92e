/*
 * Checks the YAML view of a flow. Show YAML lists the flow and its steps with their kinds in a
 * dialog. The compiler's canonical YAML stays the same when only position, breakpoint or glow
 * state changes.
 */
using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
using Pelvevan.Models.Actions;
using Pelvevan.Models.Actions.Graph;
using Pelvevan.Services;
using Pelvevan.Services.ActionFlow;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// Show YAML in the graph editor.
/// </summary>
public class YamlTests : EditorTestBase
{
    private IAction Stored(string name) =>
        GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.Single(a => a.Name == name);

    [Fact]
    public void Show_yaml_shows_the_flow_with_its_steps_in_a_dialog()
    {
        var editor = RenderInSolution<GraphEditorComponent>(builder => builder.Add(p => p.Action, Stored("GreetCustomer")));

        editor.FindAll("button").First(b => b.TextContent.Trim() == "Show YAML").Click();

        var code = editor.Find(".e-dialog code").TextContent;
        Assert.Contains("kind: UserAction", code);
        Assert.Contains("Name: GreetCustomer", code);
        Assert.Contains("kind: SetVariableAction", code);
    }

    [Fact]
    public void Moving_a_step_or_setting_a_breakpoint_leaves_the_yaml_as_it_was()
    {
        var compiler = GetService<IActionFlowCompiler>();
        var greet = Stored("GreetCustomer");
        // The step's position, breakpoint and glow flag are changed in memory only. The canonical
        // text must then equal this snapshot exactly.
        var before = compiler.Decompile(greet).CanonicalYaml;

        var step = (BaseAction)greet.Action;
        step.Position = new GraphPosition { Top = "10px", Left = "20px" };
        step.PreActionBreakpoint = true;
        step.IsGlowing = true;

        Assert.Equal(before, compiler.Decompile(greet).CanonicalYaml);
    }
}
