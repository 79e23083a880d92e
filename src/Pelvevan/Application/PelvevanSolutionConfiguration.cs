namespace Pelvevan.Application;

/// <summary>
/// The identity and settings of a solution: ID is what the editor's URLs carry
/// (/grapheditor/{ID}/...).
/// </summary>
public class PelvevanSolutionConfiguration
{
    public string ID { get; set; }
    public AuthorizationConfiguration Authorizations { get; set; } = new();
}
