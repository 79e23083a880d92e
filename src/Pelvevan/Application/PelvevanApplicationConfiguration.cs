using System;

namespace Pelvevan.Application;

/// <summary>
/// The settings of the running application: ApplicationPath is the folder its templates live
/// under (ends with a directory separator).
/// </summary>
public class PelvevanApplicationConfiguration
{
    public string ApplicationPath { get; set; } = AppContext.BaseDirectory;
}
