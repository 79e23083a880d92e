/*
 * Gives a short, user-facing description of a SharpCompress archive type.
 */
using SharpCompress.Common;

namespace Pelvevan.Services;

/// <summary>
/// What the archive types a convertor action can compress to are.
/// </summary>
public static class ZipHelper
{
    /// <summary>
    /// A type without its own text falls back to its enum member name from ToString.
    /// </summary>
    public static string GetDescription(ArchiveType archiveType) => archiveType switch
    {
        ArchiveType.Zip => "ZIP: the most widely supported archive; each file is compressed on its own and can be extracted alone.",
        ArchiveType.Tar => "TAR: bundles the files into one archive without compressing them; common on Linux and Unix.",
        ArchiveType.GZip => "GZIP: compresses a single stream; used for one file, or around a TAR archive (.tar.gz).",
        ArchiveType.SevenZip => "7-Zip: high compression ratio, compressing the files together; needs a 7-Zip capable tool to open.",
        ArchiveType.Rar => "RAR: a proprietary format with strong compression; creating RAR archives needs licensed software, reading is widely supported.",
        _ => archiveType.ToString()
    };
}
