using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MiteZa.objects;
using SkiaSharp;

/// <summary>
/// Reads back what BinaryStateWriter wrote, value for value in the same layout: collections carry
/// an int count with -1 for null, objects a presence bool and their registered type id.
/// </summary>
internal sealed class StreamDataReader : ISettingsReader, IDisposable
{
    private BinaryReader reader;

    public StreamDataReader(Stream stream)
    {
        reader = new BinaryReader(stream);
    }

    public void Dispose()
    {
        reader.Dispose();
    }

    public bool IsDefaultProvider() => false;

    /// <summary>
    /// The depth marker written by DataWriter.Ignore.
    /// </summary>
    public short GetShortValue() => reader.ReadInt16();

    public List<T> GetObjectList<T>() where T : IPersistable
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        List<T> list = new List<T>(count);
        for (int i = 0; i < count; i++)
        {
            list.Add(ReadObject<T>(reader.ReadInt32()));
        }
        return list;
    }

    public T GetObject<T>() where T : IPersistable
    {
        if (!reader.ReadBoolean())
        {
            return default(T);
        }
        return ReadObject<T>(reader.ReadInt32());
    }

    private T ReadObject<T>(int typeId) where T : IPersistable
    {
        // Each object is created from its stored type id, so a list may hold subtypes of T.
        T item = (T)Activator.CreateInstance(TypeRegistry.GetTypesById()[typeId]);
        item.ReadProperties(this);
        return item;
    }

    public List<Guid> GetIdList()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        List<Guid> list = new List<Guid>(count);
        for (int i = 0; i < count; i++)
        {
            list.Add(new Guid(reader.ReadBytes(16)));
        }
        return list;
    }

    public List<int> GetIntList()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        List<int> list = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            list.Add(reader.ReadInt32());
        }
        return list;
    }

    public List<List<Edge>> GetLayerGroups()
    {
        int count = reader.ReadInt32();
        if (count == -1)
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
    }

    public Dictionary<float, List<List<PointPair3>>> GetPointPairLayers()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        Dictionary<float, List<List<PointPair3>>> layers = new Dictionary<float, List<List<PointPair3>>>(count);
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
                    pairs.Add(new PointPair3(GetPoint(), GetPoint()));
                }
                lists.Add(pairs);
            }
            layers.Add(key, lists);
        }
        return layers;
    }

    public SortedDictionary<float, List<Vector2[]>> GetSortedHeightMap()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        SortedDictionary<float, List<Vector2[]>> map = new SortedDictionary<float, List<Vector2[]>>();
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
            map.Add(key, lists);
        }
        return map;
    }

    public FSupportGeometryType GetGeometryType() => (FSupportGeometryType)reader.ReadInt32();

    public int[] GetIntArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        int[] values = new int[count];
        Buffer.BlockCopy(reader.ReadBytes(count * 4), 0, values, 0, count * 4);
        return values;
    }

    public byte[] GetByteArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        return reader.ReadBytes(count);
    }

    public float[] GetFloatArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        float[] values = new float[count];
        Buffer.BlockCopy(reader.ReadBytes(count * 4), 0, values, 0, count * 4);
        return values;
    }

    public double[] GetDoubleArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        double[] values = new double[count];
        Buffer.BlockCopy(reader.ReadBytes(count * 8), 0, values, 0, count * 8);
        return values;
    }

    /// <summary>
    /// The prefix is the UTF-8 byte count; -1 gives null and 0 an empty string.
    /// </summary>
    public string GetText()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        if (count == 0)
        {
            return string.Empty;
        }
        return Encoding.UTF8.GetString(reader.ReadBytes(count));
    }

    public string GetName() => GetText();

    public Guid GetGuid() => new Guid(reader.ReadBytes(16));

    public System.Drawing.Color GetColor() => System.Drawing.Color.FromArgb(reader.ReadInt32());

    public DateTime GetTimestamp() => new DateTime(reader.ReadInt64());

    public SKColor GetSkColor() => SkiaHelpers.FromArgb(reader.ReadInt32());

    public Triangle[] GetItemArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        Triangle[] triangles = new Triangle[count];
        for (int i = 0; i < count; i++)
        {
            triangles[i].Vertices = new IntTriple(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            triangles[i].Neighbors = new IntTriple(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            triangles[i].Normal = GetPoint();
        }
        return triangles;
    }

    public Quad2[] GetSegmentArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        Quad2[] quads = new Quad2[count];
        for (int i = 0; i < count; i++)
        {
            quads[i] = new Quad2(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        }
        return quads;
    }

    public Vector32[] GetPointArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        Vector32[] points = new Vector32[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = GetPoint();
        }
        return points;
    }

    public Vector2[] GetTriangleArray()
    {
        int count = reader.ReadInt32();
        if (count == -1)
        {
            return null;
        }
        Vector2[] points = new Vector2[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = GetTriangle();
        }
        return points;
    }

    public bool GetBool() => reader.ReadBoolean();

    public int GetInt() => reader.ReadInt32();

    public short GetShort() => reader.ReadInt16();

    public byte GetByte() => reader.ReadByte();

    public float GetFloat() => reader.ReadSingle();

    public double GetDouble() => reader.ReadDouble();

    public uint GetUInt() => reader.ReadUInt32();

    public long GetLong() => reader.ReadInt64();

    public Vector2 GetTriangle() => new Vector2(reader.ReadSingle(), reader.ReadSingle());

    public Vector32 GetPoint() => new Vector32(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

    public ColorValue GetQuad() => new ColorValue(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

    public Matrix2x2 GetBounds()
    {
        Matrix2x2 matrix = new Matrix2x2();
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                matrix[i, j] = reader.ReadSingle();
            }
        }
        return matrix;
    }

    public Category2 GetMatrix()
    {
        Category2 matrix = new Category2();
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                matrix[i, j] = reader.ReadSingle();
            }
        }
        return matrix;
    }

    public Matrix42 GetTransform()
    {
        Matrix42 matrix = new Matrix42();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                matrix[i, j] = reader.ReadSingle();
            }
        }
        return matrix;
    }

    public BoundingBox3 GetVector()
    {
        Vector32 min = GetPoint();
        Vector32 max = GetPoint();
        return new BoundingBox3(min, max);
    }
}
