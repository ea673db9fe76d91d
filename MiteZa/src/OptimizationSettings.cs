/*
 * Settings bag for JSON serialization. Each property only reads or writes its backing field, and
 * the field initializers supply the defaults kept when the JSON omits a key. ExtraValues collects
 * unrecognized JSON properties so they are not lost when the object is written back.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

internal sealed class OptimizationSettings
{
    private Dictionary<string, System.Text.Json.JsonElement>? extraValues;

    private string optimizationMode_m = StringPool.GetString(313567024);

    /// <summary>
    /// Starts at 45 degrees.
    /// </summary>
    private float criticalOverhangAngle_degree_m = 45f;

    /// <summary>
    /// Starts as the text form of Guid.Empty, not null.
    /// </summary>
    private string supportProfile_m = Guid.Empty.ToString();

    private string nestingMode_m = StringPool.GetString(313567042);

    /// <summary>
    /// The nesting origin starts at 0, 0 in millimetres.
    /// </summary>
    private PositionInfo nestingOrigin_m = new PositionInfo
    {
        x_mm = 0f,
        y_mm = 0f
    };

    /// <summary>
    /// Parts start with at least 10 mm between them.
    /// </summary>
    private float minPartDistance_mm_m = 10f;

    public string optimizationMode
    {
        get
        {
            return optimizationMode_m;
        }
        set
        {
            optimizationMode_m = value;
        }
    }

    public float criticalOverhangAngle_degree
    {
        get
        {
            return criticalOverhangAngle_degree_m;
        }
        set
        {
            criticalOverhangAngle_degree_m = value;
        }
    }

    public string supportProfile
    {
        get
        {
            return supportProfile_m;
        }
        set
        {
            supportProfile_m = value;
        }
    }

    public string nestingMode
    {
        get
        {
            return nestingMode_m;
        }
        set
        {
            nestingMode_m = value;
        }
    }

    public PositionInfo nestingOrigin
    {
        get
        {
            return nestingOrigin_m;
        }
        set
        {
            nestingOrigin_m = value;
        }
    }

    public float minPartDistance_mm
    {
        get
        {
            return minPartDistance_mm_m;
        }
        set
        {
            minPartDistance_mm_m = value;
        }
    }

    /// <summary>
    /// With System.Text.Json, unmatched keys land here when reading and are written back as
    /// top-level properties; it stays null until one appears.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, System.Text.Json.JsonElement>? ExtraValues
    {
        get
        {
            return extraValues;
        }
        set
        {
            extraValues = value;
        }
    }

    /// <summary>
    /// Empty body, so calling it changes no value.
    /// </summary>
    public void Reset()
    {
    }
}
