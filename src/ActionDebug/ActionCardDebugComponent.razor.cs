/*
 * Shows which breakpoint an action's debug card is paused at by listening to a cascaded
 * ActionDebugHandler. OnParametersSet moves the event subscriptions to the current handler and
 * replays a breakpoint that is already active for this action. Hit and continue events set or
 * clear four flags and schedule a re-render. Disposal removes the subscriptions and cancels any
 * kept token source.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Models.Actions;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug
{
	public partial class ActionCardDebugComponent : PelvevanSolutionComponentBase, IDisposable

	{
		[Parameter] public IAction Action { get; set; }


		[CascadingParameter(Name = "ActionDebugHandler")]
		public ActionDebugHandler ActionDebugHandler { get; set; }

		CancellationTokenSource cancellationTokenSource;

		/// <summary>
		/// Holds the instance our delegates are attached to, so a handler change or disposal
		/// detaches from the right one.
		/// </summary>
		private ActionDebugHandler _subscribedHandler; // track last subscribed instance


		private bool preActionBreakpointHit = false;
		private bool preSetupBreakpointHit = false;
		private bool postSetupBreakpointHit = false;
		private bool postActionBreakpointHit = false;


		protected override void OnParametersSet()
		{
			// If handler changed, unsubscribe old, subscribe new
			if (!ReferenceEquals(_subscribedHandler, ActionDebugHandler))
			{
				// Unsubscribe from old handler
				Unsubscribe(_subscribedHandler);

				// Subscribe to new handler
				Subscribe(ActionDebugHandler);
				_subscribedHandler = ActionDebugHandler;
				if (ActionDebugHandler.BreakPointActive == true)
				{
					if (ActionDebugHandler.DebuggingAction.ActionId == Action.ActionId)
					{
						// Passing null for the token source also clears any previously kept one.
						HandleBreakpointHit(Action, ActionDebugHandler.BreakpointPosition, null);
					}
				}
			}
		}



		private void Subscribe(ActionDebugHandler handler)
		{
			if (handler == null) return;
			handler.OnBreakpointHit += HandleBreakpointHit;
			handler.OnBreakpointContinue += HandleBreakpointContinue;
		}

		private void Unsubscribe(ActionDebugHandler handler)
		{
			if (handler == null) return;
			handler.OnBreakpointHit -= HandleBreakpointHit;
			handler.OnBreakpointContinue -= HandleBreakpointContinue;
		}

		private void HandleBreakpointHit(IAction action, BreakpointPosition breakpointPosition, CancellationTokenSource ct = null)
		{
			cancellationTokenSource = ct;
			if (action.ActionId != this.Action.ActionId)
				return;

			// Resetting all four flags first leaves at most one position marked; a position
			// outside the four cases leaves every flag false.
			preActionBreakpointHit = preSetupBreakpointHit = postSetupBreakpointHit = postActionBreakpointHit = false;
			switch (breakpointPosition)
			{
				case BreakpointPosition.PreAction: preActionBreakpointHit = true; break;
				case BreakpointPosition.PreSetup: preSetupBreakpointHit = true; break;
				case BreakpointPosition.PostSetup: postSetupBreakpointHit = true; break;
				case BreakpointPosition.PostAction: postActionBreakpointHit = true; break;
			}

			// InvokeAsync runs the re-render on the component's dispatcher, whatever thread raised
			// the event.
			InvokeAsync(StateHasChanged);
		}

		private void HandleBreakpointContinue(IAction a)
		{
			if (a.ActionId != this.Action.ActionId)
				return;

			preActionBreakpointHit = preSetupBreakpointHit = postSetupBreakpointHit = postActionBreakpointHit = false;
			InvokeAsync(StateHasChanged);
		}

		public void Dispose()
		{
			Unsubscribe(_subscribedHandler);
			_subscribedHandler = null;
		}

		/// <summary>
		/// When the component is disposed through IDisposable, this cancels a token source that is
		/// not yet cancelled, then detaches through the public Dispose.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
			{
				cancellationTokenSource.Cancel();
			}
			Dispose();
		}



	}
}
