using System.Collections.Generic;
using Pelvevan.Application;
using Pelvevan.Models;

namespace Pelvevan.Services;

/// <summary>
/// Loads a solution and its configuration (actions, built user interface) from the solution's
/// JSON file in the data folder, and stores the configuration back.
/// </summary>
public interface ISolutionService
{
    /// <summary>
    /// The solution with this id (the name of its file, Solutions/{id}.json); null if there is none.
    /// </summary>
    PelvevanSolution GetSolution(string solutionId);

    /// <summary>
    /// All solutions of the data folder.
    /// </summary>
    List<PelvevanSolution> GetSolutions();

    /// <summary>
    /// A fresh copy of the solution's configuration, read from its file.
    /// </summary>
    SolutionConfigurations GetSolutionConfigurations(PelvevanSolution solution);

    void SaveSolutionConfigurations(PelvevanSolution solution, SolutionConfigurations solutionConfigurations);
}
