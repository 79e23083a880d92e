// Stand-in for Syncfusion's service registration (AddSyncfusionBlazor): registers the stand-in's
// dialog service. The app must also render <Syncfusion.Blazor.Popups.SfDialogProvider /> once
// (for example in its layout) so that the service's alert/confirm/prompt dialogs can appear.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Syncfusion.Blazor.Popups;

namespace Syncfusion.Blazor
{
    public static class SyncfusionServiceCollectionExtensions
    {
        /// <summary>Registers the stand-in services (SfDialogService, scoped per circuit).</summary>
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
        {
            services.TryAddScoped<SfDialogService>();
            return services;
        }
    }
}
