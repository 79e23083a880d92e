using System;
using Pelvevan.Application;
using Pelvevan.BusinessControllers;
using Pelvevan.BusinessEntities;
using Pelvevan.Models.Template;

namespace Pelvevan.Blazor.ExtendedServices;

/// <summary>
/// The state of one business entity form (BEView): the record being edited (Sbe), the controller
/// and card it is shown with, and how the form behaves — editable (EditMode), shown for an action
/// (ShowAsActionForm), saved when confirmed (UpdateOnConfirm), and whether the action's
/// notifications and errors are suppressed.
/// </summary>
public class SbeEditState
{
    public SbeEditState()
    {
    }

    public SbeEditState(PelvevanSolution solution, PelvevanBusinessController businessController, PelvevanBusinessEntity sbe, BeCard card, IServiceProvider services)
    {
        Solution = solution;
        BusinessController = businessController;
        Sbe = sbe;
        Card = card;
        Services = services;
    }

    public PelvevanSolution Solution { get; set; }
    public PelvevanBusinessController BusinessController { get; set; }
    public PelvevanBusinessEntity Sbe { get; set; }
    public BeCard Card { get; set; }
    public IServiceProvider Services { get; }

    public bool ShowAsActionForm { get; set; }
    public bool UpdateOnConfirm { get; set; }
    public bool SuppressActionNotification { get; set; }
    public bool SuppressActionError { get; set; }
    public bool EditMode { get; set; }
}
