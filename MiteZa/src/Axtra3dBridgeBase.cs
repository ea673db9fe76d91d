/*
 * Defines a settings reader that answers every typed request with a fixed default, an abstract
 * tree node that opens a document for its key and converts itself into a display tree, a record
 * parsed from one delimited line, and event arguments that carry one untyped value. In the reader,
 * each typed getter first lowers the depth counter in TypeRegistry and then appends a pooled name
 * to TypeRegistry.SecondPassNames, so every value read through it leaves a trace in that shared
 * list. The tree node keeps its fields private behind get and set methods and builds its display
 * item recursively from its children.
 */
#pragma warning disable IDE1006, CA1050, CA1707, IDE0060, CA1822, CA1051, CA2211, CA1069, CA1806, CA1869

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
#pragma warning restore IDE1006, CA1050, CA1707, IDE0060, CA1822, CA1051, CA2211, CA1069, CA1806, CA1869
/// <summary>
/// Implements ISettingsReader without any backing data. GetShortValue and IsDefaultProvider touch
/// no shared state; every other getter calls DecrementDepth and then records a name before
/// returning its value. A caller that reads N values through this reader therefore lowers the depth
/// N times and adds N entries to SecondPassNames.
/// </summary>
internal sealed class DefaultValueProvider : ISettingsReader
{
    /// <summary>
    /// Returns 0 and records nothing, while GetShort returns 1 and does record a name, so the two
    /// short getters are not interchangeable.
    /// </summary>
    public Int16 GetShortValue() => 0;

    public Boolean IsDefaultProvider() => true;

    public Dictionary<Single, List<List<PointPair3>>> GetPointPairLayers()
    {
        // The depth counter is lowered before the name is recorded; every getter below keeps the
        // same order.
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731116));
        // A new empty collection is built on each call, so a caller can fill it without changing
        // what later calls return.
        return new Dictionary<Single, List<List<PointPair3>>>();
    }

    public SortedDictionary<Single, List<Vector2[]>> GetSortedHeightMap()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731083));
        return new SortedDictionary<Single, List<Vector2[]>>();
    }

    public List<List<Edge>> GetLayerGroups()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731301));
        return new List<List<Edge>>();
    }

    public List<Int32> GetIntList()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731262));
        return new List<Int32>();
    }

    public List<Guid> GetIdList()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731248));
        return new List<Guid>();
    }

    public BoundingBox3 GetVector()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731524));
        // Returns a BoundingBox3 made by its parameterless constructor, not a preset value.
        return new BoundingBox3();
    }

    public Boolean GetBool()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731361));
        // Boolean defaults to false, while the numeric scalar getters in this class (byte, double,
        // float, int, long, short, uint) return 1 rather than 0.
        return false;
    }

    public Byte GetByte()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731688));
        return 1;
    }

    public Byte[] GetByteArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731512));
        // The array getters return null rather than an empty array, so callers must check for null
        // before reading Length or indexing.
        return null;
    }

    public Color GetColor()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731402));
        return Color.White;
    }

    public SkiaSharp.SKColor GetSkColor()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731390));
        return SkiaSharp.SKColors.White;
    }

    public Double GetDouble()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731703));
        return 1.0;
    }

    public Double[] GetDoubleArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731433));
        return null;
    }

    public Single[] GetFloatArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731449));
        return null;
    }

    public Triangle[] GetItemArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731648));
        return null;
    }

    public Single GetFloat()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731335));
        return 1.0f;
    }

    public Guid GetGuid()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731635));
        return Guid.Empty;
    }

    public Int32 GetInt()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731679));
        return 1;
    }

    public Int32[] GetIntArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731622));
        return null;
    }

    public List<T> GetObjectList<T>() where T : IPersistable
    {
        TypeRegistry.DecrementDepth();
        // The type name is appended to the pooled prefix, so requests for different T leave
        // different entries: for a type named Part, the entry is the prefix followed by "Part".
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731596) + typeof(T).Name);
        return new List<T>();
    }

    public Int64 GetLong()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731456));
        return 1;
    }

    public DateTime GetTimestamp()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731235));
        // One tick after DateTime.MinValue, which sets this value apart from default(DateTime).
        return new DateTime(1);
    }

    public Matrix2x2 GetBounds()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731484));
        return Matrix2x2.Identity;
    }

    public Category2 GetMatrix()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731538));
        return Category2.Identity;
    }

    public Matrix42 GetTransform()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731498));
        return Matrix42.Identity;
    }

    public T GetObject<T>() where T : IPersistable
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731611) + typeof(T).Name);
        // The constraint only requires IPersistable, not new(), so a T without a public
        // parameterless constructor makes Activator.CreateInstance throw at run time instead of
        // failing to compile.
        return (T)Activator.CreateInstance(typeof(T));
    }

    public Int16 GetShort()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731347));
        return 1;
    }

    public String GetText()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731417));
        return String.Empty;
    }

    public UInt32 GetUInt()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731579));
        return 1;
    }

    public Vector2 GetTriangle()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731566));
        return Vector2.One;
    }

    public Vector2[] GetTriangleArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731667));
        return null;
    }

    public Vector32 GetPoint()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731470));
        return Vector32.One;
    }

    public Vector32[] GetPointArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731376));
        return null;
    }

    public ColorValue GetQuad()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731552));
        return ColorValue.One;
    }

    public Quad2[] GetSegmentArray()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731585));
        return null;
    }

    public MiteZa.objects.FSupportGeometryType GetGeometryType()
    {
        TypeRegistry.DecrementDepth();
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731218));
        return MiteZa.objects.FSupportGeometryType.Cylinder;
    }

    public String GetName()
    {
        TypeRegistry.DecrementDepth();
        // Records the same pooled string as GetText, so the two requests cannot be told apart in
        // SecondPassNames.
        TypeRegistry.SecondPassNames.Add(StringPool.GetString(313731417));
        return String.Empty;
    }
}
/// <summary>
/// Subclasses supply the activation lifecycle through Activate, Deactivate, CanActivate and Reset.
/// The base class holds the display data and the document opened from the key.
/// </summary>
internal abstract class TreeItemBase
{
    private System.String key;
    private System.String text;
    private SkiaSharp.SKBitmap icon;
    private System.Boolean isChecked;
    private System.Collections.Generic.List<TreeItemBase> children;
    private readonly Document document;
    public abstract void Activate();
    public abstract void Deactivate();
    public abstract System.Boolean CanActivate();
    public abstract void Reset();
    /// <summary>
    /// Field initializers run before a constructor body, so this size is already 16 when the first
    /// constructor asks IconCache for an enum icon.
    /// </summary>
    private System.Int32 iconSize = 16;
    public TreeItemBase(System.String key, System.String text, System.Type enumType = null, System.Collections.Generic.List<TreeItemBase> childrens = null)
    {
        // The document is opened from the key parameter before SetKey runs. It must be opened
        // before the next line, because IsCompact is called on the handle right away.
        document = AppBootstrap.ResourceProvider.OpenFile(key, false);
        GetHandle().IsCompact(true);
        SetKey(key);
        // The supplied list is stored first and replaced by a new empty list when it is null.
        // After construction, children is never null, so ToTreeItem can iterate it.
        SetChildren(childrens);
        if (childrens == null)
            SetChildren(new System.Collections.Generic.List<TreeItemBase>());
        SetText(text);
        // Without an enum type, no icon is set and GetIcon returns null.
        if (enumType != null)
        {
            SetIcon(IconCache.GetIcon(enumType, iconSize));
        }
    }

    /// <summary>
    /// This overload always starts with a fresh empty child list. The image, possibly null, is
    /// stored as given.
    /// </summary>
    public TreeItemBase(System.String key, System.String text, SkiaSharp.SKBitmap image = null)
    {
        document = AppBootstrap.ResourceProvider.OpenFile(key, false);
        GetHandle().IsCompact(true);
        SetKey(key);
        SetChildren(new System.Collections.Generic.List<TreeItemBase>());
        SetText(text);
        SetIcon(image);
    }

    public System.String GetKey()
    {
        return key;
    }

    public void SetKey(System.String value)
    {
        key = value;
    }

    public System.String GetText()
    {
        return text;
    }

    public void SetText(System.String value)
    {
        text = value;
    }

    public SkiaSharp.SKBitmap GetIcon()
    {
        return icon;
    }

    public void SetIcon(SkiaSharp.SKBitmap value)
    {
        icon = value;
    }

    public System.Boolean GetChecked()
    {
        return isChecked;
    }

    public void SetChecked(System.Boolean value)
    {
        isChecked = value;
    }

    public System.Collections.Generic.List<TreeItemBase> GetChildren()
    {
        return children;
    }

    public void SetChildren(System.Collections.Generic.List<TreeItemBase> value)
    {
        children = value;
    }

    public Document GetHandle()
    {
        return document;
    }

    /// <summary>
    /// Converts depth-first: each child's whole subtree is built before this item's own fields are
    /// set. The children lists must form a tree, because a node reachable from itself would recurse
    /// without end.
    /// </summary>
    public FTreeListObjects.FTreeItem ToTreeItem()
    {
        var ret = new FTreeListObjects.FTreeItem();
        foreach (var child in GetChildren())
            ret.FChildren.Add(child.ToTreeItem());
        ret.FIcon = GetIcon();
        ret.FName = GetText();
        ret.FKey = GetKey();
        // Storing this node as the tag lets code that receives the display item reach back to the
        // node that built it.
        ret.FTag = this;
        return ret;
    }

    /// <summary>
    /// Both hooks have empty bodies, so a subclass that does not override them ignores text changes
    /// and selection.
    /// </summary>
    public virtual void OnTextChanged(System.String value)
    {
    }

    public virtual void OnSelected()
    {
    }
}
/// <summary>
/// Splits one text line on a pooled delimiter and keeps the second field as Label, the third as
/// Sequence and the whole input as Line. The first field is not kept.
/// </summary>
internal sealed class SplitRecord
{
    public System.Int32 Sequence;
    public System.String Line = System.String.Empty;
    public System.String Label = System.String.Empty;
    /// <summary>
    /// The constructor creates this list empty and never adds to it.
    /// </summary>
    public System.Collections.Generic.List<ProfileDescriptor> Entries;
    public SplitRecord(System.String info)
    {
        Entries = new System.Collections.Generic.List<ProfileDescriptor>();
        // With RemoveEmptyEntries, adjacent delimiters yield no empty field, so indices count only
        // non-empty pieces. For the fields "A", "B" and "7" joined by the delimiter, Label becomes
        // "B" and Sequence becomes 7. A null info throws before any field is set.
        System.String[] dataElements = info.Split(new System.String[] { StringPool.GetString(313760837) }, System.StringSplitOptions.RemoveEmptyEntries);
        // With fewer than three fields, Sequence stays 0 and Line and Label stay empty. The record
        // is still created, so callers cannot tell a short line from a real one except by those
        // values.
        if (dataElements.Length >= 3)
        {
            // Int32.Parse throws FormatException when the third field is not an integer, and
            // OverflowException when it is outside the Int32 range.
            Sequence = System.Int32.Parse(dataElements[2]);
            // Line holds the original input, delimiters included, not a rebuilt or trimmed form.
            Line = info;
            Label = dataElements[1];
        }
    }
}
/// <summary>
/// Carries one untyped payload that starts as null until SetPayload is called, so handlers must
/// cast it and allow for null.
/// </summary>
internal sealed class ValueEventArgs : System.EventArgs
{
    private System.Object payload;
    public System.Object GetPayload()
    {
        return payload;
    }

    public void SetPayload(System.Object value)
    {
        payload = value;
    }
}
