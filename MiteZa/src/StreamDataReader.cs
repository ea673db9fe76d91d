using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SkiaSharp;

/// <summary>
/// Reads back what BinaryStateWriter writes, value for value in the same layout: BinaryWriter's
/// little-endian encoding, collections and arrays prefixed by an int count with -1 for null,
/// strings as a UTF-8 byte count and bytes, persistable objects as their registered type id
/// followed by their own properties.
/// </summary>
internal sealed class StreamDataReader : ISettingsReader, IDisposable
{
    private BinaryReader reader = null;

    public StreamDataReader(Stream stream)
    {
        reader = new BinaryReader(stream);
    }//end constructor

    public void Dispose()
    {
        reader.Dispose();
    }//end procedure

    /// <summary>
    /// A stream reader reads stored data; only the stand-in reader answers true.
    /// </summary>
    public bool IsDefaultProvider()
    {
        return false;
    }//end function

    /// <summary>
    /// Reads the short written by DataWriter.Ignore.
    /// </summary>
    public short GetShortValue()
    {
        return reader.ReadInt16();
    }//end function

    /// <summary>
    /// Each element is its type id followed by its properties, so a list may mix subtypes.
    /// </summary>
    public List<T> GetObjectList<T>() where T : IPersistable
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        List<T> items = new List<T>(count);
        for (int i = 0; i < count; i++)
        {
            items.Add(CreateObject<T>());
        }
        return items;
    }//end function

    /// <summary>
    /// A false presence flag gives the default (null) value.
    /// </summary>
    public T GetObject<T>() where T : IPersistable
    {
        if (!reader.ReadBoolean())
        {
            return default(T);
        }
        return CreateObject<T>();
    }//end function

    private T CreateObject<T>() where T : IPersistable
    {
        // The indexer throws when the stored id is not registered.
        Type type = TypeRegistry.GetTypesById()[reader.ReadInt32()];
        T item = (T)Activator.CreateInstance(type, true);
        item.ReadProperties(this);
        return item;
    }//end function

    public List<Guid> GetIdList()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        List<Guid> values = new List<Guid>(count);
        for (int i = 0; i < count; i++)
        {
            values.Add(new Guid(reader.ReadBytes(16)));
        }
        return values;
    }//end function

    public List<int> GetIntList()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        List<int> values = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            values.Add(reader.ReadInt32());
        }
        return values;
    }//end function

    /// <summary>
    /// Per group its edge count, per edge first, second, first source and second source index.
    /// </summary>
    public List<List<Edge>> GetLayerGroups()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        List<List<Edge>> groups = new List<List<Edge>>(count);
        for (int i = 0; i < count; i++)
        {
            int edgeCount = reader.ReadInt32();
            List<Edge> edges = new List<Edge>(edgeCount);
            for (int j = 0; j < edgeCount; j++)
            {
                edges.Add(new Edge(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()));
            }
            groups.Add(edges);
        }
        return groups;
    }//end function

    /// <summary>
    /// Per bucket the float key and its lists; per list its pair count and six floats per pair.
    /// </summary>
    public Dictionary<float, List<List<PointPair3>>> GetPointPairLayers()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        Dictionary<float, List<List<PointPair3>>> buckets = new Dictionary<float, List<List<PointPair3>>>(count);
        for (int i = 0; i < count; i++)
        {
            float key = reader.ReadSingle();
            int listCount = reader.ReadInt32();
            List<List<PointPair3>> lists = new List<List<PointPair3>>(listCount);
            for (int j = 0; j < listCount; j++)
            {
                int pairCount = reader.ReadInt32();
                List<PointPair3> pairs = new List<PointPair3>(pairCount);
                for (int k = 0; k < pairCount; k++)
                {
                    Vector32 first = GetPoint();
                    pairs.Add(new PointPair3(first, GetPoint()));
                }
                lists.Add(pairs);
            }
            buckets[key] = lists;
        }
        return buckets;
    }//end function

    public SortedDictionary<float, List<Vector2[]>> GetSortedHeightMap()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        SortedDictionary<float, List<Vector2[]>> buckets = new SortedDictionary<float, List<Vector2[]>>();
        for (int i = 0; i < count; i++)
        {
            float key = reader.ReadSingle();
            int listCount = reader.ReadInt32();
            List<Vector2[]> lists = new List<Vector2[]>(listCount);
            for (int j = 0; j < listCount; j++)
            {
                Vector2[] points = new Vector2[reader.ReadInt32()];
                for (int k = 0; k < points.Length; k++)
                {
                    points[k] = GetTriangle();
                }
                lists.Add(points);
            }
            buckets[key] = lists;
        }
        return buckets;
    }//end function

    public MiteZa.objects.FSupportGeometryType GetGeometryType()
    {
        return (MiteZa.objects.FSupportGeometryType)reader.ReadInt32();
    }//end function

    public int[] GetIntArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        int[] values = new int[count];
        Buffer.BlockCopy(reader.ReadBytes(count * 4), 0, values, 0, count * 4);
        return values;
    }//end function

    public byte[] GetByteArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        return reader.ReadBytes(count);
    }//end function

    public float[] GetFloatArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        float[] values = new float[count];
        Buffer.BlockCopy(reader.ReadBytes(count * 4), 0, values, 0, count * 4);
        return values;
    }//end function

    public double[] GetDoubleArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        double[] values = new double[count];
        Buffer.BlockCopy(reader.ReadBytes(count * 8), 0, values, 0, count * 8);
        return values;
    }//end function

    /// <summary>
    /// -1 is a null string, 0 an empty one; otherwise that many UTF-8 bytes follow.
    /// </summary>
    public string GetText()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        if (count == 0)
        {
            return string.Empty;
        }
        return Encoding.UTF8.GetString(reader.ReadBytes(count));
    }//end function

    /// <summary>
    /// Names are stored like any other string.
    /// </summary>
    public string GetName()
    {
        return GetText();
    }//end function

    public Guid GetGuid()
    {
        return new Guid(reader.ReadBytes(16));
    }//end function

    public System.Drawing.Color GetColor()
    {
        return System.Drawing.Color.FromArgb(reader.ReadInt32());
    }//end function

    /// <summary>
    /// Only the ticks are stored, so the kind comes back unspecified.
    /// </summary>
    public DateTime GetTimestamp()
    {
        return new DateTime(reader.ReadInt64());
    }//end function

    public SKColor GetSkColor()
    {
        return SkiaHelpers.FromArgb(reader.ReadInt32());
    }//end function

    /// <summary>
    /// Per triangle three vertex indices, three neighbour indices and the normal.
    /// </summary>
    public Triangle[] GetItemArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        Triangle[] values = new Triangle[count];
        for (int i = 0; i < count; i++)
        {
            int v0 = reader.ReadInt32();
            int v1 = reader.ReadInt32();
            int v2 = reader.ReadInt32();
            int n0 = reader.ReadInt32();
            int n1 = reader.ReadInt32();
            int n2 = reader.ReadInt32();
            values[i] = new Triangle(v0, v1, v2, GetPoint(), n0, n1, n2);
        }
        return values;
    }//end function

    public Quad2[] GetSegmentArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        Quad2[] values = new Quad2[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = new Quad2(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        }
        return values;
    }//end function

    public Vector32[] GetPointArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        Vector32[] values = new Vector32[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = GetPoint();
        }
        return values;
    }//end function

    public Vector2[] GetTriangleArray()
    {
        int count = reader.ReadInt32();
        if (count < 0)
        {
            return null;
        }
        Vector2[] values = new Vector2[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = GetTriangle();
        }
        return values;
    }//end function

    public bool GetBool()
    {
        return reader.ReadBoolean();
    }//end function

    public int GetInt()
    {
        return reader.ReadInt32();
    }//end function

    public short GetShort()
    {
        return reader.ReadInt16();
    }//end function

    public byte GetByte()
    {
        return reader.ReadByte();
    }//end function

    public float GetFloat()
    {
        return reader.ReadSingle();
    }//end function

    public double GetDouble()
    {
        return reader.ReadDouble();
    }//end function

    public uint GetUInt()
    {
        return reader.ReadUInt32();
    }//end function

    public long GetLong()
    {
        return reader.ReadInt64();
    }//end function

    /// <summary>
    /// Two floats, x then y.
    /// </summary>
    public Vector2 GetTriangle()
    {
        float x = reader.ReadSingle();
        return new Vector2(x, reader.ReadSingle());
    }//end function

    /// <summary>
    /// Three floats, x, y and z.
    /// </summary>
    public Vector32 GetPoint()
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        return new Vector32(x, y, reader.ReadSingle());
    }//end function

    /// <summary>
    /// Four floats, x, y, z and w.
    /// </summary>
    public ColorValue GetQuad()
    {
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        float z = reader.ReadSingle();
        return new ColorValue(x, y, z, reader.ReadSingle());
    }//end function

    /// <summary>
    /// The four cells row by row.
    /// </summary>
    public Matrix2x2 GetBounds()
    {
        Matrix2x2 value = new Matrix2x2();
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                value[i, j] = reader.ReadSingle();
            }
        }
        return value;
    }//end function

    /// <summary>
    /// The nine cells row by row.
    /// </summary>
    public Category2 GetMatrix()
    {
        Category2 value = new Category2();
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                value[i, j] = reader.ReadSingle();
            }
        }
        return value;
    }//end function

    /// <summary>
    /// The sixteen cells row by row.
    /// </summary>
    public Matrix42 GetTransform()
    {
        Matrix42 value = new Matrix42();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                value[i, j] = reader.ReadSingle();
            }
        }
        return value;
    }//end function

    /// <summary>
    /// The minimum corner, then the maximum corner.
    /// </summary>
    public BoundingBox3 GetVector()
    {
        Vector32 min = GetPoint();
        return new BoundingBox3(min, GetPoint());
    }//end function
}//end class
