/*
 * Holds a model record for System.Text.Json: its identity, its source and file locations, its
 * measured volume, area and support ratio, and a list of audit records.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

internal sealed class ModelManifest
{
  public string? id { get; set; }

  public string? version { get; set; }

  public string? name { get; set; }

  public string? sourceUri { get; set; }

  public float volume_mm3 { get; set; }

  public float surface_mm2 { get; set; }

  public float supportRatio { get; set; }

  public string? modelUri { get; set; }

  public string? supportsUri { get; set; }

  public List<AuditRecord>? modifications { get; set; }

  /// <summary>
  /// Any JSON member that matches no property is kept here.
  /// </summary>
  [JsonExtensionData]
  public Dictionary<string, JsonElement>? ExtraValues { get; set; }

  [NonSerialized]
  public string? sessionTag;
}
