/*
 * Provides the abstract base for one slice layer. It stores an id, zero- and one-based layer
 * numbers, a centre height and thickness in millimetres, exposure time, tags, levels, a filename
 * and the layer's polygons. Top, bottom, micron thickness and exposure seconds are derived values
 * rather than stored ones. ExpandPlaceholders fills layer, date, slice-count and model-name tokens
 * into a template string, and GetFilenameOrDefault supplies a name when none is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FArtBasics.Measurements;

using MiteZa.objects;


[LocalizedTextAttribute("Layers")]
public abstract class Layer : IDisposable, IVariableProvider
{
    private Guid _id;
    private int _layerNrZeroBased;
    private int _layerNrOneBased;
    private float _zMm;
    private float _tMm;
    private float _exposureTimeMs;
    private List<string> _tags;
    private List<float> _levels;
    private string _filename;
    private List<Polygon>? _parts;

    public abstract long GetEstimatedSize();

    public abstract void Dispose();

    /// <summary>
    /// The exposure argument is stored as ZMm and thickness as TMm. ExposureTimeMs stays 0 until it
    /// is set.
    /// </summary>
    public Layer(int sliceNr, float exposure, float thickness, string fromfile = null)
    {
        // Every new layer gets a fresh Guid.
        SetId(Guid.NewGuid());

        LayerNrZeroBased = (sliceNr); // layer 0 = layer nr 1
        // The one-based number is computed only here, so setting LayerNrZeroBased later does not
        // update it. For example, sliceNr 4 gives 5.
        LayerNrOneBased = LayerNrZeroBased + 1;

        ZMm = (exposure);  // zMm
        TMm = (thickness); // tMm
        Filename = (fromfile);
    }


    public Guid GetId()
    {
        return _id;
    }
    public void SetId(Guid value)
    {
        _id = value;
    }


    [LocalizedKeyAttribute("LayerNrZeroBased")]
    public int LayerNrZeroBased
    {
        get
        {
            return _layerNrZeroBased;
        }
        set
        {
            _layerNrZeroBased = value;
        }
    }

    [LocalizedKeyAttribute("LayerNrOneBased")]
    public int LayerNrOneBased
    {
        get
        {
            return _layerNrOneBased;
        }
        set
        {
            _layerNrOneBased = value;
        }
    }


    [LocalizedKeyAttribute("zMm")]
    public float ZMm
    {
        get
        {
            return _zMm;
        }
        set
        {
            _zMm = value;
        }
    }

    [LocalizedKeyAttribute("tMm")]
    public float TMm
    {
        get
        {
            return _tMm;
        }
        set
        {
            _tMm = value;
        }
    }


    [LocalizedKeyAttribute("zMmTop")]
    public float ZMmTop { get { return ZMm + 0.5f * TMm; } }

    [LocalizedKeyAttribute("zMmBottom")]
    public float ZMmBottom { get { return ZMm - 0.5f * TMm; } }


    [LocalizedKeyAttribute("tMicron")]
    public float TMicron { get { return TMm * 1000f; } }


    [LocalizedKeyAttribute("ExposureTimeMs")]
    public float ExposureTimeMs
    {
        get
        {
            return _exposureTimeMs;
        }
        set
        {
            _exposureTimeMs = value;
        }
    }

    [LocalizedKeyAttribute("ExposureTimeSeconds")]
    public float ExposureTimeSeconds { get { return ExposureTimeMs / 1000f; } }







    public List<string> GetTags()
    {
        return _tags;
    }
    public void SetTags(List<string> value)
    {
        _tags = value;
    }

    public List<float> GetLevels()
    {
        return _levels;
    }
    public void SetLevels(List<float> value)
    {
        _levels = value;
    }


    [LocalizedKeyAttribute("Filename")]
    public string Filename
    {
        get
        {
            return _filename;
        }
        set
        {
            _filename = value;
        }
    }





    /// <summary>
    /// Returns null until SetParts or AssignParts has been called.
    /// </summary>
    public List<Polygon> GetParts()
    {
        return _parts;
    }

    public List<Polygon> GetPolygons() => GetParts();
    public void SetParts(List<Polygon> value)
    {
        _parts = value;
    }

    public void AssignParts(List<Polygon> ilitems)
    {
        SetParts(ilitems);
    }





    /// <summary>
    /// Each token is replaced in turn: both layer numbers raw and in two formats, the micron
    /// thickness, today's date, the current time with colons turned into hyphens, and the slice
    /// count. A null template or cfog throws.
    /// </summary>
    public virtual string ExpandPlaceholders(string s, PrintJob cfog)
    {
        s = s.Replace(StringPool.GetString(313730258), LayerNrZeroBased.ToString());
        s = s.Replace(StringPool.GetString(313730221), LayerNrOneBased.ToString());

        s = s.Replace(StringPool.GetString(313730193), LayerNrZeroBased.ToString(StringPool.GetString(313730415)));
        s = s.Replace(StringPool.GetString(313730404), LayerNrOneBased.ToString(StringPool.GetString(313730415)));

        s = s.Replace(StringPool.GetString(313730383), LayerNrZeroBased.ToString(StringPool.GetString(313730350)));
        s = s.Replace(StringPool.GetString(313730343), LayerNrOneBased.ToString(StringPool.GetString(313730350)));


        // custom tracking system
        s = s.Replace(StringPool.GetString(313730323), TMicron.ToString(StringPool.GetString(313763240)));
        s = s.Replace(StringPool.GetString(313730559), DateTime.Now.Date.ToString(StringPool.GetString(313759889)));
        s = s.Replace(StringPool.GetString(313730544), DateTime.Now.ToString(StringPool.GetString(313730533)).Replace(':', '-'));
        s = s.Replace(StringPool.GetString(313730519), cfog.SliceCount.ToString());

        List<StlModel> fslList = PrintSession.GetSliceableModels(true);
        // When no sliceable model exists, the model-name token is left in the text unchanged.
        if (fslList.Count > 0)
        {
            // The name is taken from the first sliceable model, with two pooled substrings
            // stripped out.
            s = s.Replace(StringPool.GetString(313730499), fslList.First().Name.Replace(StringPool.GetString(313769306), string.Empty).Replace(StringPool.GetString(313760837), string.Empty));
        }


        return s;
    }


    public virtual string GetFilenameOrDefault()
    {
        if (!string.IsNullOrEmpty(Filename))
            return Filename;

        // The fallback uses the zero-based number, so layer 0 ends in 0.
        return ResourceStrings.LocalizedString1252() + StringPool.GetString(313760837) + (LayerNrZeroBased).ToString();
    }

    public void Reset() { }


    /// <summary>
    /// A new empty list is returned on every call.
    /// </summary>
    public List<ConfigEntry> GetVariables()
    {
        return new List<ConfigEntry>();
    }


    public static List<ConfigEntry> CreateEmptyChildren()
    {
        return new List<ConfigEntry>();
    }



}
