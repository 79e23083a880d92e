/*
 * Hosts the App component with interactive server rendering, registering the editor's services
 * from configuration before building and running.
 */
using Pelvevan.Editor.App.Components;
using Pelvevan.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorComponents()
    .AddInteractiveServerComponents();
builder.Services.AddPelvevanEditor(builder.Configuration);

var app = builder.Build();

app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode();

app.Run();
