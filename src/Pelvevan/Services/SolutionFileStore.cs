using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelvevan.Services;

/// <summary>
/// The data folder: one JSON file per solution (Solutions/{solution id}.json) with the parts
/// "Solution", "Configurations", "BusinessEntities", "Controllers", "Lookups" and "Dashboards";
/// business entity records in Records/{business entity}.json; the rows of a lookup in
/// Lookups/{lookup name}.json; submitted flows in ActionFlows/.
/// All services read and write the files through this class, one at a time.
/// </summary>
public class SolutionFileStore
{
    public const string SolutionPart = "Solution";
    public const string ConfigurationsPart = "Configurations";
    public const string BusinessEntitiesPart = "BusinessEntities";
    public const string ControllersPart = "Controllers";
    public const string LookupsPart = "Lookups";
    public const string DashboardsPart = "Dashboards";

    private readonly object fileLock = new();

    public SolutionFileStore(string dataFolder, JsonSerializerSettings settings)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        Settings = settings;
        Serializer = JsonSerializer.Create(settings);
    }

    public string DataFolder { get; }
    public JsonSerializerSettings Settings { get; }
    public JsonSerializer Serializer { get; }

    public string SolutionsFolder => Path.Combine(DataFolder, "Solutions");
    public string RecordsFolder => Path.Combine(DataFolder, "Records");

    /// <summary>
    /// The records file of a business entity; null for no name or one that is not a plain file
    /// name.
    /// </summary>
    public string RecordsFile(string entityName) =>
        string.IsNullOrEmpty(entityName) || Path.GetFileName(entityName) != entityName
            ? null
            : Path.Combine(RecordsFolder, entityName + ".json");
    public string LookupsFolder => Path.Combine(DataFolder, "Lookups");
    public string ActionFlowsFolder => Path.Combine(DataFolder, "ActionFlows");

    /// <summary>
    /// The ids of all solutions: the names of the files in the solutions folder.
    /// </summary>
    public List<string> GetSolutionIds()
    {
        if (!Directory.Exists(SolutionsFolder)) return new List<string>();
        return Directory.GetFiles(SolutionsFolder, "*.json")
            .Select(Path.GetFileNameWithoutExtension)
            .OrderBy(id => id, StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>
    /// The file of the solution with this id; null if there is none. The id is matched against
    /// the existing file names, never used as a path.
    /// </summary>
    public string GetSolutionFile(string solutionId)
    {
        if (string.IsNullOrEmpty(solutionId) || !Directory.Exists(SolutionsFolder)) return null;
        return Directory.GetFiles(SolutionsFolder, "*.json")
            .FirstOrDefault(file => string.Equals(Path.GetFileNameWithoutExtension(file), solutionId, StringComparison.Ordinal));
    }

    /// <summary>
    /// One part of the solution's file as a fresh object; null when the solution or the part is
    /// missing.
    /// </summary>
    public T ReadPart<T>(string solutionId, string part)
    {
        var token = ReadPartToken(solutionId, part);
        return token == null || token.Type == JTokenType.Null ? default : token.ToObject<T>(Serializer);
    }

    /// <summary>
    /// One part of the solution's file as JSON; null when the solution or the part is missing.
    /// </summary>
    public JToken ReadPartToken(string solutionId, string part)
    {
        var document = Read(solutionId);
        return document?[part];
    }

    /// <summary>
    /// Replaces one part of the solution's file. Throws when the solution has no file.
    /// </summary>
    public void WritePart(string solutionId, string part, object value)
    {
        Update(solutionId, document => document[part] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer));
    }

    /// <summary>
    /// Reads the solution's file, lets change alter it and writes it back, with no other read or
    /// write in between. Throws when the solution has no file.
    /// </summary>
    public void Update(string solutionId, Action<JObject> change)
    {
        lock (fileLock)
        {
            var file = GetSolutionFile(solutionId)
                ?? throw new FileNotFoundException($"Solution '{solutionId}' has no file in {SolutionsFolder}.");
            var document = JObject.Parse(File.ReadAllText(file));
            change(document);
            WriteText(file, document.ToString(Formatting.Indented));
        }
    }

    /// <summary>
    /// The JSON array stored in a file of the data folder (e.g. records); null if the file (or
    /// its name) is missing.
    /// </summary>
    public List<T> ReadList<T>(string file)
    {
        lock (fileLock)
        {
            if (file == null || !File.Exists(file)) return null;
            return JToken.Parse(File.ReadAllText(file)).ToObject<List<T>>(Serializer);
        }
    }

    /// <summary>
    /// Writes a file of the data folder, creating its folder.
    /// </summary>
    public void WriteFile(string file, string content)
    {
        lock (fileLock)
        {
            WriteText(file, content);
        }
    }

    private JObject Read(string solutionId)
    {
        lock (fileLock)
        {
            var file = GetSolutionFile(solutionId);
            return file == null ? null : JObject.Parse(File.ReadAllText(file));
        }
    }

    private static void WriteText(string file, string content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, content);
    }
}
