namespace Pelvevan.Application;

/// <summary>
/// A solution the editor works on; the services read and write its parts by it.
/// </summary>
public class PelvevanSolution
{
    public PelvevanSolutionConfiguration Configuration { get; set; } = new();
}
