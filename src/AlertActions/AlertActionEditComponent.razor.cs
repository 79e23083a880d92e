/*
 * Edits an alert action supplied by its parent, with the edited business entity available as a
 * cascading value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Pelvevan.BusinessControllers;
using Pelvevan.Models.Actions;
using Pelvevan.Models.EditModel.BusinessEntity;
using Pelvevan.Models.PelvevanModels;
using Pelvevan.Services.EditorServices;
using Blazored.Toast.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.AlertActions
{
	public partial class AlertActionEditComponent : PelvevanSolutionComponentBase
	{
		[Inject] private IActionEditService actionEditService { get; set; }

		[Inject] private IToastService toastService { get; set; }


		[Parameter]
		public AlertAction AlertAction { get; set; }


		[CascadingParameter(Name = "BusinessEntity")]
		public BusinessEntityEditModel BSE { get; set; }

	

		protected override void OnParametersSet()
		{
			if (AlertAction is not null)
			{
				// A missing Message is replaced with an empty PelvevanParameter on each parameter
				// set, so later code reading it sees a non-null value; an existing one is kept.
				if (AlertAction.Message is null) AlertAction.Message = new PelvevanParameter();
			}
		}





	}
}
