using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
using Pelvevan.Core;
using Pelvevan.Models.Actions;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>The sample's methods as the app debugs and calls them.</summary>
public class SampleDebugTests : EditorTestBase
{
    private IAction LoadAction(string name) =>
        GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.Single(a => a.Name == name);

    [Fact]
    public void Debug_start_takes_the_typed_input_of_CalculateDiscount_stops_at_the_breakpoint_and_finishes()
    {
        var graph = RenderInSolution<GraphEditorComponent>(p => p.Add(x => x.Action, LoadAction("CalculateDiscount")));
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Debug").Click();
        graph.Find(".graph-node[id='sample-03-ReturnAction'] .break-point .right div").Click(); // PreAction
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Start").Click();

        Assert.Contains("Total (String)", graph.Markup);
        graph.Find("input[type=text]").Change("150");
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Continue").Click();

        graph.WaitForAssertion(() => Assert.Contains("ReturnDiscount", graph.Find(".debug-info").TextContent), TimeSpan.FromSeconds(5));
        graph.FindAll(".debug-info [role=tab]").First(t => t.TextContent.Trim() == "Incoming").Click();
        graph.WaitForAssertion(() => Assert.Matches(@"Discount\s*Number\s*15", graph.Find(".debug-info").TextContent), TimeSpan.FromSeconds(5));

        graph.Find(".debug-footer button[title='Continue']").Click();
        graph.WaitForAssertion(() => Assert.Empty(graph.FindAll(".debug-info")), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task A_variable_picked_from_a_list_into_a_value_parameter_gives_its_value()
    {
        // The Return step's Boolean row writes the picked variable's ID into the parameter value.
        var method = (MethodAction)LoadAction("IsPreferredCustomer");

        var returned = await GetService<IActionService>().GetNewActionHandler(Guid.NewGuid())
            .RunMethodAction(Solution, method, new List<ActionVariable>());

        Assert.Equal(true, returned.ReturnParameters.Single().Parameter.Result);
    }
}
