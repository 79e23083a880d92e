using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Pelvevan.Application;
using Pelvevan.Services;

namespace Pelvevan.Blazor.Editor.Components.Actions.Tests;

/// <summary>
/// A bunit context joined as app/Program.cs joins the program: the services come from
/// AddPelvevanEditor over a fresh copy of the sample data (app/Data), and components render inside
/// the sample solution's cascade.
/// </summary>
public abstract class EditorTestBase : BunitContext
{
    protected string DataFolder { get; }

    protected PelvevanSolution Solution { get; }

    protected EditorTestBase()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "pelvevan-tests", Guid.NewGuid().ToString("N"));
        CopyFolder(Path.Combine(FindRepositoryRoot(), "app", "Data"), DataFolder);
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Pelvevan:DataFolder"] = DataFolder,
                ["Pelvevan:User:Id"] = "1",
                ["FileSelector:RootPath"] = DataFolder
            })
            .Build();
        Services.AddSingleton<IConfiguration>(configuration);
        Services.AddPelvevanEditor(configuration);
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Renders that wait on the dialog service or the runtime can take longer than bunit's
        // one second while the test classes run side by side.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Solution = Services.GetRequiredService<ISolutionService>().GetSolution("sample");
    }

    protected T GetService<T>() => Services.GetRequiredService<T>();

    /// <summary>Renders a component inside the sample solution's cascade, as the app's pages do.</summary>
    protected IRenderedComponent<T> RenderInSolution<T>(Action<ComponentParameterCollectionBuilder<T>> parameters = null)
        where T : IComponent
    {
        return Render<T>(builder =>
        {
            builder.AddCascadingValue(Solution);
            parameters?.Invoke(builder);
        });
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing && Directory.Exists(DataFolder))
        {
            Directory.Delete(DataFolder, true);
        }
    }

    private static string FindRepositoryRoot()
    {
        // Set by the test project at build time, so it holds wherever the binaries are built to.
        return typeof(EditorTestBase).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
            .Cast<System.Reflection.AssemblyMetadataAttribute>()
            .Single(attribute => attribute.Key == "RepositoryRoot").Value;
    }

    private static void CopyFolder(string source, string target)
    {
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(target, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
    }
}
