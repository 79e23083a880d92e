using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Pelvevan.Application;
using Pelvevan.BusinessEntities;
using Pelvevan.Services;
using Pelvevan.Services.EditorServices;

namespace Pelvevan.Core.BusinessControllers.Actions;

/// <summary>
/// The business entity records the entity steps of a run read and change: the records file of the
/// entity in the data folder (Records/{business entity}.json). A step names a business controller
/// or a business entity; a controller stands for its business entity.
/// </summary>
internal class EntityRecordStore
{
    private readonly SolutionFileStore store;
    private readonly IPelvevanControllerEditService controllers;
    private readonly IBusinessEntityEditService entities;
    private readonly PelvevanSolution solution;

    public EntityRecordStore(IServiceProvider serviceProvider, PelvevanSolution solution)
    {
        store = serviceProvider.GetRequiredService<SolutionFileStore>();
        controllers = serviceProvider.GetService<IPelvevanControllerEditService>();
        entities = serviceProvider.GetService<IBusinessEntityEditService>();
        this.solution = solution;
    }

    /// <summary>
    /// The business entity a step's target names.
    /// </summary>
    public string EntityName(string targetName)
    {
        if (string.IsNullOrEmpty(targetName) || solution == null)
        {
            return targetName;
        }
        var controller = controllers?.GetController(solution, targetName);
        return string.IsNullOrEmpty(controller?.PelvevanBusinessEntity?.BusinessEntityName)
            ? targetName
            : controller.PelvevanBusinessEntity.BusinessEntityName;
    }

    public List<BusinessEntityData> Read(string entityName)
    {
        var file = store.RecordsFile(entityName);
        return (file == null ? null : store.ReadList<BusinessEntityData>(file))?.Where(r => r != null).ToList()
            ?? new List<BusinessEntityData>();
    }

    public void Write(string entityName, List<BusinessEntityData> records)
    {
        var file = store.RecordsFile(entityName)
            ?? throw new InvalidOperationException($"'{entityName}' is not a business entity name.");
        store.WriteFile(file, JsonConvert.SerializeObject(records, Formatting.Indented, store.Settings));
    }

    public static bool HasKey(IBusinessEntity record, string key)
    {
        return record?.KeyProperty != null && record.KeyProperty.ValueToString == key;
    }

    /// <summary>
    /// Writes the record into the entity's file: replaces the record with its key, or adds it
    /// (with a new key when it has none: the next number for a numeric key, else a new GUID).
    /// Returns the stored record.
    /// </summary>
    public BusinessEntityData Upsert(string entityName, IBusinessEntity record) => Upsert(entityName, new[] { record }).Single();

    /// <summary>
    /// Writes the records as the single-record Upsert does, reading and writing the file once.
    /// </summary>
    public List<BusinessEntityData> Upsert(string entityName, IEnumerable<IBusinessEntity> changed)
    {
        var records = Read(entityName);
        var stored = new List<BusinessEntityData>();
        foreach (var record in changed)
        {
            var data = ToData(record, entityName);
            var key = data.KeyProperty;
            if (key != null && string.IsNullOrEmpty(key.ValueToString))
            {
                key.Value = NewKey(records, key);
            }
            var index = records.FindIndex(r => key != null && HasKey(r, key.ValueToString));
            if (index >= 0)
            {
                records[index] = data;
            }
            else
            {
                records.Add(data);
            }
            stored.Add(data);
        }
        if (stored.Count > 0)
        {
            Write(entityName, records);
        }
        return stored;
    }

    /// <summary>
    /// Removes the records with these keys; returns how many were removed.
    /// </summary>
    public int Delete(string entityName, IEnumerable<string> keys)
    {
        var keySet = new HashSet<string>(keys.Where(k => k != null));
        var records = Read(entityName);
        int removed = records.RemoveAll(r => r.KeyProperty != null && keySet.Contains(r.KeyProperty.ValueToString));
        if (removed > 0)
        {
            Write(entityName, records);
        }
        return removed;
    }

    /// <summary>
    /// An empty record of the entity: its fields from the entity's definition, else from a stored
    /// record of it.
    /// </summary>
    public BusinessEntityData NewRecord(string entityName)
    {
        var record = new BusinessEntityData { Configuration = new BusinessEntityConfiguration { Name = entityName } };
        var definition = solution == null ? null : entities?.Get(solution, entityName);
        var fields = definition?.AllProperties().ToList();
        if (fields != null && fields.Count > 0)
        {
            foreach (var field in fields)
            {
                record.Properties.Add(new BusinessEntityProperty
                {
                    Name = field.Name,
                    MappingPropertyName = field.BaseEntityPropertyName,
                    MappingDataType = field.DataType,
                    PrimaryKey = field.PrimaryKey,
                    Required = field.Required
                });
            }
            return record;
        }

        var sample = Read(entityName).FirstOrDefault();
        if (sample != null)
        {
            record.Configuration.CardTemplate = sample.Configuration?.CardTemplate;
            foreach (var field in ToData(sample, entityName).Properties)
            {
                field.Value = field.LookUpValue = null;
                record.Properties.Add(field);
            }
        }
        return record;
    }

    /// <summary>
    /// A copy of the record as stored data.
    /// </summary>
    public static BusinessEntityData ToData(IBusinessEntity record, string entityName)
    {
        var data = new BusinessEntityData
        {
            DisplayText = record?.DisplayText,
            Configuration = new BusinessEntityConfiguration
            {
                Name = record?.Configuration?.Name ?? entityName,
                CardTemplate = record?.Configuration?.CardTemplate
            }
        };
        foreach (var field in record?.Properties ?? new BusinessEntityProperties())
        {
            if (field == null)
            {
                continue;
            }
            data.Properties.Add(new BusinessEntityProperty
            {
                Name = field.Name,
                MappingPropertyName = field.MappingPropertyName,
                MappingDataType = field.MappingDataType,
                PrimaryKey = field.PrimaryKey,
                ReadOnly = field.ReadOnly,
                Required = field.Required,
                Value = field.Value,
                LookUpValue = field.LookUpValue
            });
        }
        return data;
    }

    private static object NewKey(List<BusinessEntityData> records, BusinessEntityProperty key)
    {
        var type = (key.MappingDataType ?? "").ToLowerInvariant();
        var existing = records.Select(r => ActionVariableResolver.GetField(r, key.Name)?.Value).Where(v => v != null).ToList();
        bool numeric = type is "int" or "integer" or "long" or "short" or "decimal" or "number"
            || (type.Length == 0 && existing.Count > 0 && existing.All(v => ActionVariableResolver.TryNumber(v, out _)));
        if (numeric)
        {
            long max = 0;
            foreach (var value in existing)
            {
                if (ActionVariableResolver.TryNumber(value, out var number) && number > max)
                {
                    max = (long)number;
                }
            }
            return max + 1;
        }
        return Guid.NewGuid().ToString();
    }
}
