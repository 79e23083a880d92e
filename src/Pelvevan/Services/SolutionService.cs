/*
 * Serves solutions from the SolutionFileStore. A solution is the Solution part of its file and its
 * configuration is the Configurations part; both are read fresh from the file on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvevan.Application;
using Pelvevan.Models;

namespace Pelvevan.Services;

public class SolutionService : ISolutionService
{
    private readonly SolutionFileStore store;

    public SolutionService(SolutionFileStore store)
    {
        this.store = store;
    }

    public PelvevanSolution GetSolution(string solutionId)
    {
        // The file check comes first, so an unknown id gives null instead of an empty solution.
        if (store.GetSolutionFile(solutionId) == null) return null;
        // A file that lacks the Solution part still yields a solution, whose id is taken from the
        // file name.
        var solution = store.ReadPart<PelvevanSolution>(solutionId, SolutionFileStore.SolutionPart) ?? new PelvevanSolution();
        // The file name is the solution's id, whatever the file says.
        solution.Configuration ??= new PelvevanSolutionConfiguration();
        solution.Configuration.ID = solutionId;
        return solution;
    }

    public List<PelvevanSolution> GetSolutions()
    {
        return store.GetSolutionIds().Select(GetSolution).Where(solution => solution != null).ToList();
    }

    public SolutionConfigurations GetSolutionConfigurations(PelvevanSolution solution)
    {
        // The Actions and Building collections are never null on return, even when the part is
        // missing.
        var configurations = store.ReadPart<SolutionConfigurations>(solution.Configuration.ID, SolutionFileStore.ConfigurationsPart) ?? new SolutionConfigurations();
        configurations.Actions ??= new();
        configurations.Building ??= new();
        return configurations;
    }

    public void SaveSolutionConfigurations(PelvevanSolution solution, SolutionConfigurations solutionConfigurations)
    {
        // This replaces the whole Configurations part and throws FileNotFoundException when the
        // solution has no file.
        store.WritePart(solution.Configuration.ID, SolutionFileStore.ConfigurationsPart, solutionConfigurations);
    }
}
