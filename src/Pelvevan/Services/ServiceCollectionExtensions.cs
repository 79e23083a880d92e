using System.IO;
using Blazored.Toast;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelvevan.Application;
using Pelvevan.Blazor.Editor.Components.Actions.ActionServices;
using Pelvevan.Blazor.Editor.Services;
using Pelvevan.Services.ActionFlow;
using Pelvevan.Services.EditorServices;
using Syncfusion.Blazor;

namespace Pelvevan.Services;

/// <summary>
/// Registers everything the action editor's components inject. Settings read:
/// Pelvevan:DataFolder (the solutions and records; default "Data"), Pelvevan:ApplicationPath
/// (the folder of xml/Templates; default the data folder) and Pelvevan:User:Id, :Name,
/// :ControllerName (the editor's user). Relative folders are taken from the working directory.
/// </summary>
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddPelvevanEditor(this IServiceCollection services, IConfiguration configuration)
    {
        var dataFolder = Path.GetFullPath(configuration["Pelvevan:DataFolder"] ?? "Data");
        var applicationPath = Path.GetFullPath(configuration["Pelvevan:ApplicationPath"] ?? dataFolder);
        PelvevanApplication.Instance.Configuration.ApplicationPath = Path.TrimEndingDirectorySeparator(applicationPath) + Path.DirectorySeparatorChar;

        // Actions are kept and copied through Newtonsoft with the names of their classes, so an
        // IAction (and every interface-typed step behind it) reads back as the class it was;
        // enums are written by name, and a missing value keeps the default its class sets.
        var jsonSerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() }
        };
        services.AddSingleton(jsonSerializerSettings);
        services.AddSingleton(new SolutionFileStore(dataFolder, jsonSerializerSettings));

        services.AddSingleton(new LoggedInUser
        {
            LoggedInUserID = configuration["Pelvevan:User:Id"],
            UserName = configuration["Pelvevan:User:Name"],
            UserControllerName = configuration["Pelvevan:User:ControllerName"]
        });
        services.AddSingleton<IUserService, UserService>();
        services.AddSingleton<IActionQueueService, ActionQueueService>();

        services.AddScoped<ISolutionService, SolutionService>();
        services.AddScoped<IActionService, ActionService>();
        services.AddScoped<IControllerService, ControllerService>();
        services.AddScoped<IImageCompressor, ImageCompressor>();
        services.AddScoped<IActionEditService, ActionEditService>();
        services.AddScoped<IBusinessEntityEditService, BusinessEntityEditService>();
        services.AddScoped<IPelvevanControllerEditService, PelvevanControllerEditService>();
        services.AddScoped<IPelvevanBusinessEntityEditService, PelvevanBusinessEntityEditService>();
        services.AddScoped<ILookupEditService, LookupEditService>();
        services.AddScoped<IEditorService, EditorService>();
        services.AddScoped<IActionFlowCompiler, ActionFlowCompiler>();
        services.AddScoped<IActionFlowDataCollectionService, ActionFlowDataCollectionService>();
        services.AddScoped<IValueEvaluatorService, ValueEvaluatorService>();
        services.AddScoped<IMathService, MathService>();
        services.AddScoped<IActionTemplateService, ActionTemplateService>();
        services.AddScoped<IActionsValidationHandler, ActionsValidationHandler>();

        services.AddBlazoredToast();
        services.AddSyncfusionBlazor();
        return services;
    }
}
