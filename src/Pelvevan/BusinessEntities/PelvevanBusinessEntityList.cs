using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelvevan.BusinessEntities;

/// <summary>
/// A list of business entity records of one entity, with that entity named in Configuration.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PelvevanBusinessEntityList : List<PelvevanBusinessEntity>
{
    [JsonProperty]
    public PelvevanBusinessEntityListConfiguration Configuration { get; set; } = new();

    /// <summary>
    /// The records, so that the list and its configuration serialize together.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<PelvevanBusinessEntity> Items
    {
        get => new List<PelvevanBusinessEntity>(this);
        set { Clear(); if (value != null) AddRange(value); }
    }
}
