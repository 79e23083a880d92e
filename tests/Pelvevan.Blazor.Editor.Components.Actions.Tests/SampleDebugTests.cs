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
    public async Task A_variable_picked_from_a_list_into_a_value_parameter_gives_its_value()
    {
        // The Return step's Boolean row writes the picked variable's ID into the parameter value.
        var method = (MethodAction)LoadAction("IsPreferredCustomer");

        var returned = await GetService<IActionService>().GetNewActionHandler(Guid.NewGuid())
            .RunMethodAction(Solution, method, new List<ActionVariable>());

        Assert.Equal(true, returned.ReturnParameters.Single().Parameter.Result);
    }
}
