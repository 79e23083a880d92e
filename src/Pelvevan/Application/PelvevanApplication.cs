namespace Pelvevan.Application;

/// <summary>
/// The running application; Instance holds its configuration, which the host sets at start-up.
/// </summary>
public class PelvevanApplication
{
    public static PelvevanApplication Instance { get; set; } = new();

    public PelvevanApplicationConfiguration Configuration { get; set; } = new();
}
