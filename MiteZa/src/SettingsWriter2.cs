/*
 * Each Write overload records the kind of value passed in place of the value itself: it raises
 * TypeRegistry's depth and appends the pooled string for that overload to TypeRegistry.Entries.
 * Calling the writer in the order that a type writes its properties therefore builds a list of
 * type entries in that same order, one per call. The value argument is never read, so null or
 * empty values give the same entry as filled ones. The two generic overloads append a pooled
 * prefix followed by the type argument's name.
 */
using System;
using System.Collections.Generic;
using MiteZa.objects;
using SkiaSharp;

internal sealed class SettingsWriter2 : DataWriter
{
    /// <summary>
    /// Takes a short but records no entry and leaves the depth unchanged, unlike Write(short).
    /// </summary>
    public void Ignore(short value)
    {
    }

    public void Write(Dictionary<float, List<List<PointPair3>>> value)
    {
        // The depth is raised before the entry is appended; every overload except Ignore follows
        // this same two-step order.
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731116));
    }

    public void Write(SortedDictionary<float, List<Vector2[]>> value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731083));
    }

    public void Write(List<List<Edge>> value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731301));
    }

    /// <summary>
    /// List&lt;int&gt; and int[] have separate overloads, so the entry follows the static type of
    /// the argument, not its contents.
    /// </summary>
    public void Write(List<int> value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731262));
    }

    public void Write(List<Guid> value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731248));
    }

    public void Write(DateTime value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731235));
    }

    public void Write(FSupportGeometryType value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731218));
    }

    public void Write(float[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731449));
    }

    public void Write(double[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731433));
    }

    /// <summary>
    /// A null string still records an entry, since the value is never read.
    /// </summary>
    public void Write(string value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731417));
    }

    public void Write(System.Drawing.Color value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731402));
    }

    public void Write(SKColor value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731390));
    }

    public void Write(Vector32[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731376));
    }

    public void Write(bool value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731361));
    }

    /// <summary>
    /// Unlike Ignore, this records an entry for a short.
    /// </summary>
    public void Write(short value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731347));
    }

    public void Write(float value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731335));
    }

    /// <summary>
    /// uint, long and int each have their own overload, so Write(5) picks int while Write(5u) picks
    /// uint.
    /// </summary>
    public void Write(uint value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731579));
    }

    public void Write(Vector2 value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731566));
    }

    public void Write(ColorValue value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731552));
    }

    public void Write(Category2 value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731538));
    }

    public void Write(BoundingBox3 value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731524));
    }

    public void Write(byte[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731512));
    }

    public void Write(Matrix42 value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731498));
    }

    public void Write(Matrix2x2 value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731484));
    }

    public void Write(Vector32 value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731470));
    }

    public void Write(long value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731456));
    }

    public void Write(double value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731703));
    }

    public void Write(byte value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731688));
    }

    public void Write(int value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731679));
    }

    public void Write(Vector2[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731667));
    }

    public void Write(Triangle[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731648));
    }

    public void Write(Guid value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731635));
    }

    public void Write(int[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731622));
    }

    /// <summary>
    /// typeof(T) is the type argument, so a value passed as a base or interface type records that
    /// name and not its runtime type. Example: Write&lt;InfillItem&gt;(item) appends the prefix
    /// followed by InfillItem.
    /// </summary>
    public void Write<T>(T value) where T : IPersistable
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731611) + typeof(T).Name);
    }

    /// <summary>
    /// A List&lt;T&gt; is not itself IPersistable, so lists of persistables reach this overload and
    /// record the element type's name, whatever the length.
    /// </summary>
    public void Write<T>(List<T> value) where T : IPersistable
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731596) + typeof(T).Name);
    }

    /// <summary>
    /// Quad2 arrays get their own entry, separate from the Vector2[] and Vector32[] overloads.
    /// </summary>
    public void Write(Quad2[] value)
    {
        TypeRegistry.IncrementDepth();
        TypeRegistry.Entries.Add(StringPool.GetString(313731585));
    }
}
