/*
 * Holds several unrelated pieces that plug into the wider program. A menu command opens a slice
 * viewer editor when that tool type is active, then broadcasts a selection change. An
 * implicit-surface node cuts one surface out of another. A generic combo box lists the members of
 * an enum, can draw thumbnails, and sends any choice of a disabled entry to a fallback index. The
 * rest are a glyph of nested squares, a base class that binds "name=value" filter strings to
 * attributed properties, and a triangle thickened into a six-vertex prism mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[MenuItem("Show slice properties",CommandCategory.Job,"This command allows you to take a look at a pixel based slice. \r\nIt will give you details about the color values used in the slice.",0)]
internal sealed class ShowSlicePropertiesCommand : DocumentBase
{
    /// <summary>
    /// The tag and the description are both set from the same pooled string, and the tool name and
    /// tool description below also return one shared localized string.
    /// </summary>
    public ShowSlicePropertiesCommand() : base(StringPool.GetString(313601158))
    {
        SetTag(StringPool.GetString(313706403));
        SetDescription(StringPool.GetString(313706403));
        SetItemType(typeof(PreviewSetup));
        SetCategory(ResourceStrings.LocalizedString224());
    }
    public override string GetToolName()
    {
        return ResourceStrings.LocalizedString0682();
    }
    public override string GetToolDescription()
    {
        return ResourceStrings.LocalizedString0682();
    }
    protected override void OnChanged(EventArgs e)
    {
        base.OnChanged(e);
        // Base handling runs first. The file is opened and a new editor attached only when the
        // main form's active tool is a SliceViewerEditor, but the selection-changed message is
        // published every time.
        if (AppBootstrap.GetMainForm().IsActiveToolType<SliceViewerEditor>())
        {
            Document document=AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313728362),true);
            var editor=new SliceViewerEditor(document);
            Attach(editor,document);
        }
        MessageBus.GetInstance().Publish<SelectionChangedMessage>(new SelectionChangedMessage());
    }
}
/// <summary>
/// Subtracts one implicit surface from another by taking max(source, -subtracted) at each point.
/// With source -2 and subtracted -1, the result is max(-2, 1) = 1. The result is never below the
/// source value, so any point the source reports as non-negative stays non-negative, which is why
/// the bounds come from source alone.
/// </summary>
internal sealed class MaxDistanceNode : ImplicitSurface
{
    ImplicitSurface source;
    ImplicitSurface subtracted;
    public MaxDistanceNode(ImplicitSurface source,ImplicitSurface subtracted)
    {
        this.source=source;
        this.subtracted=subtracted;
    }
    public override Vector32 GetMin()
    {
        return source.GetMin();
    }
    public override Vector32 GetMax()
    {
        return source.GetMax();
    }
    public override float Evaluate(ref Vector32 point)
    {
        float distance=source.Evaluate(ref point);
        return Math.Max(distance,-subtracted.Evaluate(ref point));
    }
}
public sealed class EnumComboBox<T0>:ComboBox, EnumSelector<T0>,IVisualItem,INamedObject where T0:Enum
{
    string unitSuffix;
    bool locked;
    string note;
    int stateCode;
    int kind;
    /// <summary>
    /// Filled only when at least one enum entry has a thumbnail. Each index matches the same index
    /// in Items, which the owner-draw code relies on.
    /// </summary>
    List<SkiaSharp.SKBitmap> images=new List<SkiaSharp.SKBitmap>();
    List<string> labels=new List<string>();
    int iconSize=16;
    List<int> disabledIndices=new List<int>();
    /// <summary>
    /// Stays -1 until MarkDisabledIndex runs, so a disabled index hit before then selects -1,
    /// meaning no selection.
    /// </summary>
    int fallbackIndex=-1;
    public EnumComboBox(string name,string note="")
    {
        SetName(name);
        SetStateCode(1);
        // DropDownList stops free typing, so SelectedIndex is always a list position or -1.
        DropDownStyle=ComboBoxStyle.DropDownList;
        LoadEnumItems(typeof(T0));
        MouseWheel+=ToolTipHelper.SuppressMouseWheel;
        if(!String.IsNullOrEmpty(note))
        {
            SetNote(note);
        }
        SelectionChangeCommitted+=OnSelectionChangeCommitted;
    }
    void OnSelectionChangeCommitted(object? sender,EventArgs e)
    {
        // Disabled entries stay visible in the list, so a user can still pick one. The choice is
        // rejected here and the selection is reset to the fallback index.
        if(disabledIndices.Contains(SelectedIndex))
        {
            MessageBox.Show(StringPool.GetString(313525736));
            SelectedIndex=fallbackIndex;
        }
    }
    /// <summary>
    /// Called only once LoadEnumItems has switched on owner draw. The background and focus are
    /// drawn before the checks, so an index missing from either parallel list still gets a cleared
    /// row. Text starts after the image width and 2 pixels down.
    /// </summary>
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();
        e.DrawFocusRectangle();
        if(e.Index==-1)
        {
            return;
        }
        if(!ListExtensions.HasIndex(images,e.Index)||!ListExtensions.HasIndex(labels,e.Index))
        {
            return;
        }
        var color=e.ForeColor;
        var label=labels[e.Index];
        if(disabledIndices.Contains(e.Index))
        {
            color=System.Drawing.Color.Gray;
            // UnitSuffix is added only to disabled labels, after a pooled separator string, and
            // those labels are drawn gray with strikeout.
            if(!String.IsNullOrEmpty(UnitSuffix))
            {
                label+=StringPool.GetString(313760837)+UnitSuffix;
            }
        }
        var image=images[e.Index];
        using(var bitmap=BitmapExtensions.SkBitmapToBitmap(image))
        {
            e.Graphics.DrawImage(bitmap,e.Bounds.Left,e.Bounds.Top);
        }
        if(e.Font!=null)
        {
            if(disabledIndices.Contains(e.Index))
            {
                using(var font=new System.Drawing.Font(e.Font,System.Drawing.FontStyle.Strikeout))
                using(var brush=new System.Drawing.SolidBrush(color))
                {
                    e.Graphics.DrawString(label,font,brush,e.Bounds.Left + image.Width,e.Bounds.Top+2 );
                }
            }
            else
            {
                using(var brush=new System.Drawing.SolidBrush(color))
                {
                    e.Graphics.DrawString(label,e.Font,brush,e.Bounds.Left + image.Width,e.Bounds.Top+2 );
                }
            }
        }
        base.OnDrawItem(e);
    }
    public void AddSelectionListener(EventHandler handler)
    {
        SelectedIndexChanged+=handler;
    }
    public void RemoveSelectionListener(EventHandler handler)
    {
        SelectedIndexChanged-=handler;
    }
    public T0 GetValue() => SelectedValue;
    public void SetValue(T0 value) => SelectedValue = value;
    /// <summary>
    /// Converts by position: SelectedIndex 2 yields the member whose numeric value is 2, and the
    /// setter uses the value's number as the index. The unboxing cast (int)(object) needs an
    /// int-backed enum.
    /// </summary>
    public new T0 SelectedValue
    {
        get
        {
            var type=typeof(T0);
            return (T0)Enum.ToObject(type,SelectedIndex);
        }
        set
        {
            var index=(int)(object)value;
            if(disabledIndices.Contains(index))
            {
                index=fallbackIndex;
            }
            SelectedIndex=index;
        }
    }
    /// <summary>
    /// Clears items, images, labels and disabled indices together, so disabled marks do not survive
    /// a reload. Owner draw turns on if any single entry has a thumbnail. Entries without one get a
    /// blank iconSize square, so images and labels stay the same length as Items. An empty enum
    /// leaves the list empty and the selection untouched.
    /// </summary>
    public void LoadEnumItems(Type type)
    {
        var items=ReflectionMapper.GetEnumInfos(type);
        Items.Clear();
        images.Clear();
        labels.Clear();
        disabledIndices.Clear();
        if(items.Count>0)
        {
            var hasImages=items.Count(item=>item.Thumbnail!=null)>0;
            if(hasImages)
            {
                DrawMode=DrawMode.OwnerDrawFixed;
            }
            foreach(var item in items)
            {
                Items.Add(item.GetLabel());
                if(hasImages)
                {
                    labels.Add(item.GetLabel());
                    if(item.Thumbnail!=null)
                    {
                        images.Add(item.Thumbnail);
                    }
                    else
                    {
                        images.Add(new SkiaSharp.SKBitmap(iconSize, iconSize, false));
                    }
                }
            }
            SelectedIndex=0;
        }
    }
    /// <summary>
    /// The caption is just the selected index as text. SetCaption ignores text that is not an
    /// integer; "3" with index 3 disabled selects fallbackIndex instead.
    /// </summary>
    public string GetCaption()
    {
        return SelectedIndex.ToString();
    }
    public void SetCaption(string text)
    {
        int index=0;
        if(Int32.TryParse(text, out index))
        {
            if(disabledIndices.Contains(index))
            {
                index=fallbackIndex;
            }
            SelectedIndex=index;
        }
    }
    /// <summary>
    /// Expects a boxed int, since the cast throws for other types, and applies the same
    /// disabled-to-fallback redirect as SetCaption and SelectedValue.
    /// </summary>
    public void SetTag2(object? value)
    {
        int index=(int)value;
        if(disabledIndices.Contains(index))
        {
            index=fallbackIndex;
        }
        SelectedIndex=index;
    }
    public object GetTag2()
    {
        return SelectedValue;
    }
    /// <summary>
    /// Recomputes the fallback as the first enabled position. With 4 items and indices 0 and 1
    /// disabled, the fallback becomes 2. If every entry is disabled it falls back to 0. The current
    /// selection is not changed even when it is now disabled.
    /// </summary>
    public void MarkDisabledIndex(int index)
    {
        CoreExtensions.AddIfMissing<int>(disabledIndices,index);
        fallbackIndex=-1;
        for(int i=0;i<Items.Count;i++)
        {
            if(!disabledIndices.Contains(i))
            {
                fallbackIndex=i;
                break;
            }
        }
        if(fallbackIndex<0)
        {
            fallbackIndex=0;
        }
    }
    public void UnmarkDisabledIndex(int index)
    {
        // The fallback is not recomputed here, so it keeps the position chosen at the last
        // MarkDisabledIndex.
        disabledIndices.Remove(index);
    }
    public string UnitSuffix
    {
        get
        {
            return unitSuffix;
        }
        set
        {
            unitSuffix=value;
        }
    }
    public bool Locked
    {
        get
        {
            return locked;
        }
        set
        {
            locked=value;
        }
    }
    public string GetName()
    {
        return Name;
    }
    public void SetName(string value)
    {
        Name=value;
    }
    public string GetNote()
    {
        return note;
    }
    public void SetNote(string value)
    {
        note=value;
    }
    /// <summary>
    /// These interface accessors map straight onto control properties: visibility to Enabled, order
    /// to Height, depth to Width, locked to Visible, parent id to Location.Y and group id to
    /// Location.X.
    /// </summary>
    public bool GetIsVisible()
    {
        return Enabled;
    }
    public void SetIsVisible(bool value)
    {
        Enabled=value;
    }
    public int GetOrder()
    {
        return Height;
    }
    public void SetOrder(int value)
    {
        Height=value;
    }
    public int GetDepth()
    {
        return Width;
    }
    public void SetDepth(int value)
    {
        Width=value;
    }
    public bool GetIsLocked()
    {
        return Visible;
    }
    public void SetIsLocked(bool value)
    {
        Visible=value;
    }
    public int GetParentId()
    {
        return Location.Y;
    }
    public void SetParentId(int value)
    {
        Location=new System.Drawing.Point(Location.X,value);
    }
    public int GetGroupId()
    {
        return Location.X;
    }
    public void SetGroupId(int value)
    {
        Location=new System.Drawing.Point(value,Location.Y);
    }
    public int GetStateCode()
    {
        return stateCode;
    }
    public void SetStateCode(int value)
    {
        stateCode=value;
    }
    public object GetTag()
    {
        return Tag;
    }
    public void SetTag(object? value)
    {
        Tag=value;
    }
    public int GetKind()
    {
        return kind;
    }
    public void SetKind(int value)
    {
        kind=value;
    }
}
internal sealed class TargetIconShapes:GlyphRenderer
{
    /// <summary>
    /// Coordinates are in glyph units: the outer square reaches 0.1 past each side. Foreground and
    /// background squares alternate, and the sky-blue dot is drawn last.
    /// </summary>
    protected override void Initialize()
    {
        DrawRectangle(-.1f,-.1f,1.2f,1.2f,ForegroundColor(),false,1f);
        DrawRectangle(.1f,.1f,.75f,.75f,BackgroundColor(),false,1f);
        DrawRectangle(.225f,.225f,.5f,.5f,ForegroundColor(),false,1f);
        DrawDot(new SkiaSharp.SKPoint(.45f,.45f),.3f,SkiaSharp.SKColors.SkyBlue,false);
    }
}
internal class PropertyAttributeBase
{
    /// <summary>
    /// Each public property with any custom attribute has its first attribute cast to
    /// PropertyBindingAttribute, and the cast throws if that attribute is another type. Every
    /// filter is then checked against that property. So a malformed filter fails on the first
    /// attributed property, and a type with no attributed properties returns true for any filters.
    /// </summary>
    public virtual bool ValidateFilters(string[] filters)
    {
        foreach(var property in GetType().GetProperties())
        {
            var attributes=property.GetCustomAttributes();
            if(attributes!=null)
            {
                if(attributes.Count()>0)
                {
                    var binding=(PropertyBindingAttribute)attributes.First();
                    foreach(var filter in filters)
                    {
                        if(!filter.Contains(StringPool.GetString(313782700)))
                        {
                            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782692)+filter);
                            return false;
                        }
                        // "width=10" gives two parts and passes. "a=b=c" gives three and "=5"
                        // gives one, since empty entries are dropped, so both are rejected with a
                        // message.
                        var parts=filter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries );
                        if(parts.Length!=2)
                        {
                            AppBootstrap.WriteHeadlessLine(StringPool.GetString(313782660)+filter);
                            return false;
                        }
                        // Names are compared case-insensitively via ToLower. A false from
                        // SetBoundValue stops the whole validation.
                        if(parts[0].ToLower().Equals(binding.SourceName.ToLower()))
                        {
                            if(!binding.SetBoundValue(this,property,parts[1]))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }
        return true;
    }
    public byte[] SerializeState()
    {
        using (var stream = new System.IO.MemoryStream())
        {
            using (var writer = new System.IO.BinaryWriter(stream))
            {
                // The buffer holds only PrintSession.FormatVersion.
                writer.Write(PrintSession.FormatVersion);
                return stream.ToArray();
            }
        }
    }
    public void DeserializeState(byte[] data)
    {
        using (var stream = new System.IO.MemoryStream(data))
        {
            using (var reader = new System.IO.BinaryReader(stream))
            {
                // ReadInt32 throws EndOfStreamException when the data is shorter than four bytes.
                var version=reader.ReadInt32();
                var ok =PrintSession.FormatVersion;
            }
        }
    }
    public string DescribeProperties()
    {
        // Joins the bound values of attributed properties in GetProperties order, each followed by
        // a pooled separator string. TextUtils.RemoveLast is then applied with a count of 1 to the
        // joined text.
        var text=string.Empty;
        foreach(var property in GetType().GetProperties())
        {
            var attributes=property.GetCustomAttributes();
            if(attributes!=null && attributes.Count()>0)
            {
                var binding=(PropertyBindingAttribute)attributes.First();
                text=text+binding.GetBoundValue(this,property)+ StringPool.GetString(313760837);
            }
        }
        return TextUtils.RemoveLast(text,1);
    }
    public void ApplySettings(GridLayout settings)
    {
    }
}
[FileType(MiteZa.io.FTypes.FThickTriangle)]
internal sealed class ThickTriangle:FoldableMesh,IPersistable
{
    public ThickTriangle(SkiaSharp.SKColor color,Vector32 a,Vector32 b,Vector32 c,float thickness,bool unusedFirst=false,bool unusedSecond=false):base(color)
    {
        BuildTriangle(a, b, c, thickness);
    }
    public short PropertyCount {get{ return 0;}}
    /// <summary>
    /// The write and read paths must stay symmetric. Base data goes in or out only when
    /// TypeRegistry.SkipBaseData is false, and the depth step follows with PropertyCount 0.
    /// </summary>
    public new void WriteData(DataWriter writer)
    {
        if(!TypeRegistry.SkipBaseData)
        {
            base.WriteProperties(writer);
        }
        TypeRegistry.ApplyDepth(writer, PropertyCount);
    }
    public void ApplyEffects(ISettingsReader reader)
    {
        if(!TypeRegistry.SkipBaseData)
        {
            base.ReadProperties(reader);
        }
        TypeRegistry.LoadDepth(reader);
    }
    public BoxShape Clone()
    {
        return (BoxShape)(object)CloneCore();
    }
    protected override FoldableMesh CloneCore()
    {
        return (ThickTriangle)base.CloneCore();
    }
    /// <summary>
    /// The arrays are installed before the writes because the later writes go through GetVertices
    /// and GetTriangles. The unit normal scaled by half the thickness gives top vertices 0–2 and
    /// bottom vertices 3–5. For a=(0,0,0), b=(1,0,0), c=(0,1,0) and thickness 2, the offset is
    /// (0,0,1), so the top lies at z=1 and the bottom at z=-1.
    /// </summary>
    public void BuildTriangle(Vector32 a,Vector32 b,Vector32 c,float thickness)
    {
        var vertices=new Vector32[6];
        var triangles=new Triangle[8];
        SetVertices(vertices);
        SetTriangles(triangles);
        ResetTriangleIndices();
        var normal=Vector32.Cross(b - a, c - a);
        var offset =normal.Normalized() * thickness / 2f;
        GetVertices()[0]=a + offset;
        GetVertices()[1]=b + offset;
        GetVertices()[2]=c + offset;
        GetVertices()[3]=a - offset;
        GetVertices()[4]=b - offset;
        GetVertices()[5]=c - offset;
        GetTriangles()[0].Vertices = new IntTriple(0, 1, 2);
        // The bottom face reverses the top's winding. The six triangles after it form the three
        // side quads, two each: edge b–c, edge c–a, then edge a–b. RecomputeNormals runs only
        // after every index is set.
        GetTriangles()[1].Vertices = new IntTriple(3, 5, 4);
        GetTriangles()[2].Vertices = new IntTriple(1, 4, 2);
        GetTriangles()[3].Vertices = new IntTriple(2, 4, 5);
        GetTriangles()[4].Vertices = new IntTriple(2, 5, 3);
        GetTriangles()[5].Vertices = new IntTriple(0, 2, 3);
        GetTriangles()[6].Vertices = new IntTriple(3, 4, 1);
        GetTriangles()[7].Vertices = new IntTriple(3, 1, 0);
        RecomputeNormals();
    }
}
