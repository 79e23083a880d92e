namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

public class ActionsListTests : EditorTestBase
{
    [Fact]
    public void MainActionPage_lists_the_solutions_actions_by_kind()
    {
        var page = RenderInSolution<MainActionPage>();

        Assert.Contains("GreetCustomer", page.Markup);
        Assert.Contains("CustomerCreated", page.Markup);
        Assert.Contains("DailyDiscountCheck", page.Markup);
        Assert.Contains("CalculateDiscount", page.Markup);
    }
}
