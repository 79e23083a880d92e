/*
 * Keeps the main business entity for a debug controller selector. When MainSbeParameter has a
 * Result, its string form is used as a key to load the entity from the controller service. A local
 * selection replaces the entity and is reported to the parent through OnSbeSelection.
 */
using Microsoft.AspNetCore.Components;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Blazor.Editor.Components.Actions.ActionDebug
{
	public partial class ActionDebugControllerSelectorComponent : PelvevanSolutionComponentBase
	{


		[Inject]
		private IPelvevanBusinessEntityEditService sbeES { get; set; }

		[Inject]
		private IPelvevanControllerEditService controlerEs { get; set; }

		[Inject]
		private IControllerService controllerService { get; set; }


		[Parameter]
		public string ControllerName { get; set; }


		[Parameter]
		public PelvevanParameter MainSbeParameter { get; set; } = null;

		public PelvevanBusinessEntity MainSbe { get; set; } = null;

	
		[Parameter]
		public EventCallback<PelvevanBusinessEntity> OnSbeSelection { get; set; }

		protected override async Task OnParametersSetAsync()
		{
			// Handle SBE selection based on MainSbeParameter
			if (MainSbeParameter?.Result is not null)
			{
				string key = MainSbeParameter.Result.ToString();
				// The load is skipped when the held entity's key value already equals the key, so
				// repeated parameter sets don't fetch it again.
				if (MainSbeParameter is not null && (MainSbe is null || MainSbe.Data.KeyProperty.ValueToString != key))
				{
					MainSbe = await controllerService.GetSbeAsync(ControllerName, key);
					await InvokeAsync(StateHasChanged);
				}
			}
		}




		private void OnSbeSelect(PelvevanBusinessEntity sbe)
		{
			MainSbe = sbe;

			OnSbeSelection.InvokeAsync(sbe);
		}




	}
}
