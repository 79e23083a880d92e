using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Settings of a compression: the files and the archive type (a SharpCompress ArchiveType name).
/// </summary>
public class ConvertorZipSettings
{
    public PelvevanParameters Files { get; set; } = new();
    public string ArchiveType { get; set; } = "Zip";
}
