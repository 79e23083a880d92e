/*
 * Drives the graph editor's step debugger and the action runtime beneath it against a fresh copy
 * of the sample solution. The UI tests render GraphEditorComponent, set a breakpoint, start a run
 * and press the footer's step buttons, waiting after each press because the runtime reaches its
 * stops asynchronously. The runtime tests take a handler from IActionService and answer its events
 * directly, mostly through the Run helper. They then read the values the run left in the actions'
 * variables. The last tests run single methods: one checks a picked Boolean value, one a paged
 * lookup, and one the Json parser that follows the lookup.
 */
using System.Data;
using AngleSharp.Dom;
using Pelvevan.Blazor.Editor.Components.Actions.NodeGraph;
using Pelvevan.BusinessEntities;
using Pelvevan.Core;
using Pelvevan.Core.BusinessControllers.Actions;
using Pelvevan.Models.Actions;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>The step debugger in the graph editor and the runtime under it.</summary>
public class DebuggerTests : EditorTestBase
{
    /// <summary>
    /// Reads the action from the solution's configurations by name. Single throws unless exactly
    /// one action has that name, so a renamed sample action fails here rather than at a later
    /// assertion.
    /// </summary>
    private IAction LoadAction(string name) =>
        GetService<ISolutionService>().GetSolutionConfigurations(Solution).Actions.Single(a => a.Name == name);

    /// <summary>
    /// Presses a debug footer button by its title. Find throws when the button is not rendered, so
    /// pressing a step that the debugger does not offer at the current stop fails the test.
    /// </summary>
    private static void Step(IRenderedComponent<GraphEditorComponent> graph, string title) =>
        graph.Find($".debug-footer button[title='{title}']").Click();

    [Fact]
    public void Debugging_a_method_asks_for_input_stops_at_the_breakpoint_steps_into_and_out_of_the_call_and_finishes()
    {
        var method = LoadAction("PriceOrder");
        var graph = RenderInSolution<GraphEditorComponent>(p => p.Add(x => x.Action, method));
        // Debug shows the debugging controls. The breakpoint is set before Start so that the run
        // stops on it.
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Debug").Click();
        graph.Find($".graph-node[id='sample-19-MethodCallerAction'] .break-point .right div").Click(); // PreAction
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Start").Click();

        // The Input step shows its form; the entered quantity goes on as a variable.
        var quantity = graph.WaitForElement("input[type=number]", TimeSpan.FromSeconds(5));
        Assert.Contains("How many items?", graph.Markup);
        // Change fires the input's change event as a user edit would. Save, the first button with
        // that text, then submits the form and lets the run go on.
        quantity.Change("4");
        graph.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        // The breakpoint on GetOrderDiscount: its incoming variables show the values so far.
        graph.WaitForAssertion(() => Assert.Contains("GetOrderDiscount", graph.Find(".debug-info").TextContent), TimeSpan.FromSeconds(5));
        // The incoming variables are listed only once this tab of the debug panel is picked.
        graph.FindAll(".debug-info [role=tab]").First(t => t.TextContent.Trim() == "Incoming").Click();
        // The regex allows any whitespace between the parts of the row, because TextContent joins
        // the panel's cells without separators.
        graph.WaitForAssertion(() => Assert.Matches(@"Total\s*Number\s*100", graph.Find(".debug-info").TextContent), TimeSpan.FromSeconds(5));

        Step(graph, "Next Step"); // to the caller's Pre Setup, where Step in is offered
        // WaitForAssertion retries the Find until the runtime reaches the next stop and the footer
        // renders Step in.
        graph.WaitForAssertion(() => graph.Find(".debug-footer button[title='Step in']"), TimeSpan.FromSeconds(5));
        Step(graph, "Step in");
        graph.WaitForAssertion(() =>
        {
            Assert.NotNull(graph.Find(".graph-node[id='sample-01-MethodAction']"));
            Assert.Contains("CalculateDiscount", graph.Find(".debug-info").TextContent);
        }, TimeSpan.FromSeconds(5));

        // Step out goes back to the calling method's graph, so the panel names GetOrderDiscount
        // again.
        Step(graph, "Step out");
        graph.WaitForAssertion(() =>
        {
            Assert.NotNull(graph.Find(".graph-node[id='sample-16-MethodAction']"));
            Assert.Contains("GetOrderDiscount", graph.Find(".debug-info").TextContent);
        }, TimeSpan.FromSeconds(5));

        Step(graph, "Continue");
        // The debug panel is removed once the run is over, so an empty match means Continue ran to
        // the end.
        graph.WaitForAssertion(() => Assert.Empty(graph.FindAll(".debug-info")), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task Stepping_out_of_a_method_called_from_a_stepped_into_method_stops_in_that_method_and_continue_finishes()
    {
        var actions = GetService<IActionService>();
        // Noop's only step is a return, so stepping into it and out again changes no values.
        var noop = new MethodAction { Name = "Noop", Action = new ReturnAction { Name = "NoopReturn" } };
        await actions.SaveAction(Solution, noop);
        var discount = (MethodAction)LoadAction("CalculateDiscount");
        // The caller of Noop becomes the first child of CalculateDiscount's first step. The
        // caller's own Action takes over the step that followed there before, so the rest of
        // CalculateDiscount still runs after CallNoop.
        discount.Action!.Action = new MethodCallerAction { Name = "CallNoop", MethodId = noop.ActionId, MethodName = "Noop", Action = discount.Action.Action };
        await actions.SaveAction(Solution, discount);

        var graph = RenderInSolution<GraphEditorComponent>(p => p.Add(x => x.Action, LoadAction("PriceOrder")));
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Debug").Click();
        graph.Find($".graph-node[id='sample-19-MethodCallerAction'] .break-point .right div").Click(); // PreAction
        graph.FindAll("button").Single(b => b.TextContent.Trim() == "Start").Click();
        graph.WaitForElement("input[type=number]", TimeSpan.FromSeconds(5)).Change("4");
        graph.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        // A stop is reached when Continue is enabled. Pressing a step button earlier would click a
        // disabled button while the runtime is still moving.
        void AtStop() => graph.WaitForAssertion(() => Assert.False(graph.Find(".debug-footer button[title='Continue']").HasAttribute("disabled")), TimeSpan.FromSeconds(5));

        AtStop();
        Step(graph, "Next Step");
        AtStop();
        Step(graph, "Step in"); // into CalculateDiscount
        AtStop();
        // Steps through CalculateDiscount until a step offers Step in. With the inserted caller
        // that step is CallNoop, as the assertion below checks.
        while (graph.FindAll(".debug-footer button[title='Step in']").Count == 0)
        {
            Step(graph, "Next Step");
            AtStop();
        }
        Assert.Contains("CallNoop", graph.Find(".debug-info").TextContent);
        Step(graph, "Step in");
        // The Noop graph's node is found by Noop's action ID.
        graph.WaitForAssertion(() => Assert.NotNull(graph.Find($".graph-node[id='{noop.ActionId}']")), TimeSpan.FromSeconds(5));
        AtStop();

        // Stepping out of Noop must stop in CalculateDiscount (node sample-01-MethodAction), the
        // method that called it, and not in PriceOrder. The next Continue must still finish the
        // run.
        Step(graph, "Step out");
        graph.WaitForAssertion(() => Assert.NotNull(graph.Find(".graph-node[id='sample-01-MethodAction']")), TimeSpan.FromSeconds(5));
        AtStop();
        Step(graph, "Continue");
        graph.WaitForAssertion(() => Assert.Empty(graph.FindAll(".debug-info")), TimeSpan.FromSeconds(5));
    }

    /// <summary>Runs an action on a handler from the action service, answering every stop as the queue says.</summary>
    private sealed class Run
    {
        /// <summary>
        /// Every stop as name:position in the order it was hit. A test may add the stops of other
        /// handlers to the same list.
        /// </summary>
        public readonly List<string> Stops = new();
        public readonly ActionHandler Handler;

        public Run(IActionService actions, params BreakpointResult[] answers)
        {
            // Answers are used in order, one for each stop this handler reports.
            var queue = new Queue<BreakpointResult>(answers);
            Handler = actions.GetNewActionHandler(Guid.NewGuid());
            Handler.OnBreakpointHit += (action, position, source, _) =>
            {
                Stops.Add($"{action.Name}:{position}");
                // Setting the result lets the waiting runtime go on. Once the answers run out,
                // every further stop gets Continue, so a short queue never leaves a run waiting.
                source.SetResult(queue.Count > 0 ? queue.Dequeue() : BreakpointResult.Continue);
            };
        }
    }

    [Fact]
    public async Task Next_step_stops_before_and_after_every_step_and_the_method_returns_its_value()
    {
        var method = (MethodAction)LoadAction("CalculateDiscount");
        // The method-level breakpoint stops before the first step. Each ToNextStep then stops at
        // the next position, which gives the four stops asserted below, and the final Continue
        // ends the run.
        method.PreActionBreakpoint = true;
        var run = new Run(GetService<IActionService>(), BreakpointResult.ToNextStep, BreakpointResult.ToNextStep, BreakpointResult.ToNextStep, BreakpointResult.Continue);

        var returned = await run.Handler.RunMethodAction(Solution, method,
            new List<ActionVariable> { new(method, "Total", "250", ActionVariableTypes.Decimal) });

        Assert.Equal(new[] { "CalculateDiscount:PreAction", "CalculateDiscount:PostAction", "ComputeDiscount:PreAction", "ComputeDiscount:PostAction" }, run.Stops);
        // With a Total of 250, the sample method's result is 25. That value is both returned and
        // kept in the Discount local of the first step.
        Assert.Equal(25m, Convert.ToDecimal(returned.ReturnParameters.Single().Parameter.Result));
        Assert.Contains(method.Action!.LocalVariables, v => v.Name == "Discount" && Convert.ToDecimal(v.Variable) == 25m);
    }

    [Fact]
    public async Task Step_out_of_a_called_method_stops_again_in_the_caller_and_keeps_the_returned_value()
    {
        var greet = (UserAction)LoadAction("GreetCustomer");
        var caller = (MethodCallerAction)greet.GetChildrenOfType<IAction>().Single(a => a.Name == "GetDiscount");
        // The first stop is therefore GetDiscount:PreSetup, and it is answered with StepInto from
        // the queue.
        caller.PreSetupBreakpoint = true;
        var run = new Run(GetService<IActionService>(), BreakpointResult.StepInto, BreakpointResult.StepOut, BreakpointResult.Continue);
        var steppedInto = new List<string>();
        // Stepping in hands over a new handler for the called method. Its stops are answered with
        // StepOut and added to the same Stops list, which is why CalculateDiscount:PreAction sits
        // between the caller's two stops. Setting true lets the step in go ahead.
        run.Handler.OnStepIntoInitiated += (action, sub, source, _) =>
        {
            steppedInto.Add(action.Name);
            sub.OnBreakpointHit += (a, position, s, __) => { run.Stops.Add($"{a.Name}:{position}"); s.SetResult(BreakpointResult.StepOut); };
            source.SetResult(true);
        };
        // Records that the step out happened and lets it go ahead.
        run.Handler.OnStepOut += (source, _) => { steppedInto.Add("out"); source.SetResult(true); };

        await run.Handler.RunUserAction(Solution, greet, null);

        Assert.Equal(new[] { "CalculateDiscount", "out" }, steppedInto);
        Assert.Equal(new[] { "GetDiscount:PreSetup", "CalculateDiscount:PreAction", "GetDiscount:PostAction" }, run.Stops);
        // After the step out, the value CalculateDiscount returned still reaches the caller's
        // outgoing Discount variable.
        Assert.Contains(caller.OutgoingCascadedVariables, v => v.Name == "Discount" && Convert.ToDecimal(v.Variable) == 10m);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task The_entity_form_gets_the_customer_and_a_cancelled_form_ends_the_run(bool confirm)
    {
        var order = (UserAction)LoadAction("OrderForCustomer");
        var customer = await GetService<IControllerService>().GetSbeAsync("Customers", "1");
        var run = new Run(GetService<IActionService>());
        // The input request has a single parameter, and it is answered with 2.
        run.Handler.OnInputRequest += (input, source, _) => { input.InputParameters.Single().InputValue = "2"; source.SetResult(true); };
        string shown = null;
        // Records the entity that the form received, then answers as the test case says: Success
        // lets the run go on, and Canceled ends it.
        run.Handler.OnSbeFormSubmit += (request, source, _) =>
        {
            shown = ((PelvevanBusinessEntity)request.Parameters["PelvevanBusinessEntity"]).Data.DisplayText;
            source.SetResult(new PelvevanActionResult
            {
                Result = confirm ? PelvevanActionResult.PelvevanActionsResults.Success : PelvevanActionResult.PelvevanActionsResults.Canceled
            });
        };

        // The customer with ID 1 is passed as the run's incoming entity data.
        await run.Handler.RunUserAction(Solution, order, customer.Data);

        Assert.Equal("Ada Lovelace", shown);
        var toast = order.GetChildrenOfType<IAction>().Single(a => a.Name == "ShowOrder");
        // The == true comparison turns a null variable list into false. After a cancelled form,
        // ShowOrder never gets the Total of 50.
        Assert.Equal(confirm, toast.IncomingCascadedVariables?.Any(v => v.Name == "Total" && Convert.ToDecimal(v.Variable) == 50m) == true);
    }

    [Fact]
    public async Task Stop_at_a_breakpoint_ends_the_run_and_the_debugger_reports_the_end()
    {
        var method = (MethodAction)LoadAction("CalculateDiscount");
        // The method has exactly one required incoming variable, and this gives it a value for the
        // run.
        method.RequiredIncomingVariablesMeta.Single().Variable = "100";
        // The breakpoint is on the method's first step, not on the method itself.
        method.Action!.PreActionBreakpoint = true;
        var debugger = new Pelvevan.Blazor.Editor.Services.ActionDebugHandler(method, Services, Solution);
        var finished = new TaskCompletionSource<bool>();
        debugger.OnActionFinished += () => finished.TrySetResult(true);
        // Stopping from inside the breakpoint callback ends the run instead of answering with a
        // step.
        debugger.OnBreakpointHit += (action, position, ct) => debugger.StopAction();

        await debugger.RunDebug();
        await debugger.StopAction(); // a second command on the same breakpoint is no error

        Assert.True(finished.Task.IsCompleted);
        Assert.False(debugger.ActionRunning);
        // DebuggingAction stays on the step where the run was stopped.
        Assert.Equal("ComputeDiscount", debugger.DebuggingAction.Name);
        Assert.Empty(debugger.DebuggingAction.Action!.IncomingCascadedVariables); // the Return step never ran
    }

    [Fact]
    public void The_property_viewer_lists_the_properties_and_shows_the_picked_one_with_its_values()
    {
        var properties = new BusinessEntityProperties { new BusinessEntityProperty { Name = "Email", Value = "ann@example.com" } };
        var viewer = RenderInSolution<ActionDebug.DebugInfo.BusinessEntityViewer.BusinessEntityPropertyViewerComponent>(p => p.Add(x => x.Properties, properties));
        // Clicking the listed property shows its value.
        viewer.Find(".hand").Click();
        Assert.Contains("ann@example.com", viewer.Markup);
    }

    [Fact]
    public async Task A_variable_picked_from_a_list_into_a_value_parameter_gives_its_value()
    {
        // The Return step's Boolean row writes the picked variable's ID into the parameter value.
        var method = (MethodAction)LoadAction("IsPreferredCustomer");

        // A handler straight from the service, without the Run helper: no breakpoint is set and
        // the incoming variable list is empty.
        var returned = await GetService<IActionService>().GetNewActionHandler(Guid.NewGuid())
            .RunMethodAction(Solution, method, new List<ActionVariable>());

        // The result must be the Boolean true, not the variable ID that the row stored.
        Assert.Equal(true, returned.ReturnParameters.Single().Parameter.Result);
    }

    private async Task<MethodAction> RunCitiesOfCountry(string country, Action<GetLookupAction> setUp = null)
    {
        var method = (MethodAction)LoadAction("CitiesOfCountry");
        // setUp can change the lookup step, the method's first step, before the run starts.
        setUp?.Invoke((GetLookupAction)method.Action!);
        await GetService<IActionService>().GetNewActionHandler(Guid.NewGuid()).RunMethodAction(Solution, method,
            new List<ActionVariable> { new(method, "Country", country, ActionVariableTypes.String) });
        // The method is returned because the results are read from its steps' LocalVariables.
        return method;
    }

    [Fact]
    public async Task Get_Lookup_gives_the_cities_of_the_country_skipped_as_its_pagination_says()
    {
        // Skip 1 passes over the first United Kingdom row, so only Manchester is left.
        var method = await RunCitiesOfCountry("United Kingdom",
            lookup => lookup.SkipParameter = new PelvevanParameter { Value = "1", ParameterType = PelvevanParameterType.Integer });

        // The lookup step keeps its rows as a DataTable in its Cities local.
        var cities = (DataTable)method.Action!.LocalVariables.Single(v => v.Name == "Cities").Variable;
        Assert.Equal(new object[] { "Manchester" }, cities.Rows.Cast<DataRow>().Select(r => r["City"]));
    }

    [Fact]
    public async Task The_Json_parser_reads_the_first_city_and_the_count_of_the_lookup_rows()
    {
        var method = await RunCitiesOfCountry("France");

        // The parser is the step after the lookup, so its locals sit one level further down.
        var parsed = method.Action!.Action!.LocalVariables;
        Assert.Contains(parsed, v => v.Name == "FirstCity" && Equals(v.Variable, "Paris"));
        // CityCount is the number of rows the lookup returned for France.
        Assert.Contains(parsed, v => v.Name == "CityCount" && Convert.ToDecimal(v.Variable) == 2m);
    }
}
