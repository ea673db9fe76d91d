/*
 * Serializes application state into a binary stream through one BinaryWriter, with a Write
 * overload for each kind of value. Scalars and fixed-size structs are written as their bare
 * components. Arrays, lists, dictionaries and strings start with an int count and use -1 for null,
 * so a reader can tell null from empty. Persistable objects get a presence flag or a count plus a
 * TypeRegistry id, and then call back into this writer through WriteProperties, so nested objects
 * land inline in the same stream. A reader must consume fields in exactly the order and widths
 * written here.
 */
using MiteZa.objects;
using FPng;
using FTreeListObjects;
using OpenTK;
using OpenTK.Graphics;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using FClipper2DotNet;
using System.Text;
using System.Runtime.InteropServices;
using static System.Net.Mime.MediaTypeNames;


internal sealed class BinaryStateWriter : DataWriter, IDisposable
{
    /// <summary>
    /// Wraps the stream given to the constructor; every overload writes through this one writer, so
    /// bytes appear in the order the Write calls are made.
    /// </summary>
    private BinaryWriter writer = null;

    public BinaryStateWriter(Stream stream)
    {
        writer = new BinaryWriter(stream);
    }//end constructor

    /// <summary>
    /// Flushes the BinaryWriter and its underlying stream, so every written byte has reached the
    /// stream before it is read or copied elsewhere.
    /// </summary>
    public void Flush()
    {
        writer.Flush();
    }//end procedure

    /// <summary>
    /// The BinaryWriter was created without leaveOpen, so disposing it also closes the stream
    /// passed to the constructor.
    /// </summary>
    public void Dispose()
    {
        writer.Dispose();
    }//end procedure

    #region FWND

    /// <summary>
    /// The value is still written as two bytes, exactly like Write(short); the name does not keep
    /// it out of the stream.
    /// </summary>
    public void Ignore(short value)
    {
        writer.Write(value);
    }//end procedure

    /// <summary>
    /// Layout: entry count, then for each entry its float key, the number of lists, and for each
    /// list its pair count followed by the pairs.
    /// </summary>
    public void Write(Dictionary<float, List<List<PointPair3>>> value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }

        writer.Write(value.Count);

        // Each entry carries its own key, so a reader can rebuild the dictionary without relying
        // on the order entries were enumerated.
        foreach (var bucket in value)
        {
            writer.Write(bucket.Key);
            writer.Write(bucket.Value.Count);
            foreach (var item in bucket.Value)
            {
                writer.Write(item.Count);
                foreach (var item2 in item)
                {
                    // Each pair takes six components: X, Y and Z of the first point, then X, Y and
                    // Z of the second.
                    writer.Write(item2.first.VectorX);
                    writer.Write(item2.first.VectorY);
                    writer.Write(item2.first.Z);
                    writer.Write(item2.second.VectorX);
                    writer.Write(item2.second.VectorY);
                    writer.Write(item2.second.Z);
                }//end foreach
            }//end foreach
        }//end foreach
    }//end procedure

    /// <summary>
    /// Same framing as the PointPair3 dictionary, but each point has two components;
    /// SortedDictionary enumerates in ascending key order, so keys appear sorted in the stream.
    /// </summary>
    public void Write(SortedDictionary<float, List<Vector2[]>> value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }

        writer.Write(value.Count);

        foreach (var bucket in value)
        {
            writer.Write(bucket.Key);
            writer.Write(bucket.Value.Count);
            foreach (var item in bucket.Value)
            {
                writer.Write(item.Length);
                foreach(var item2 in item)
                {
                    writer.Write(item2.VectorX);
                    writer.Write(item2.VectorY);
                }//end foreach
            }//end foreach
        }//end foreach
    }//end procedure

    public void Write(List<List<Edge>> value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }
        writer.Write(value.Count);
        foreach (var item in value)
        {
            writer.Write(item.Count);
            foreach(var item2 in item)
            {
                // Each edge is four values in fixed order: both indices, then both source indices.
                writer.Write(item2.FirstIndex);
                writer.Write(item2.SecondIndex);
                writer.Write(item2.FirstSourceIndex);
                writer.Write(item2.SecondSourceIndex);
            }//end foreach
        }//end for
    }//end procedure

    public void Write(List<int> value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }
        writer.Write(value.Count);
        foreach (var item in value)
        {
            writer.Write(item);
        }//end for
    }//end procedure

    public void Write(List<Guid> value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }
        writer.Write(value.Count);
        foreach (var item in value)
        {
            // ToByteArray gives 16 bytes per Guid with no length prefix, so the leading count is
            // the only framing.
            writer.Write(item.ToByteArray());
        }//end for
    }//end procedure

    public void Write(FSupportGeometryType value)
    {
        writer.Write((int)value);
    }//end procedure

    /// <summary>
    /// Only the tick count is stored; the value's DateTimeKind is not part of the output.
    /// </summary>
    public void Write(DateTime value)
    {
        writer.Write(value.Ticks);
    }//end procedure

    public void Write(float[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }

        // The element count is written, not the byte count. For example, three floats produce a
        // count of 3 followed by 12 bytes.
        writer.Write(value.Length);

        var bytes = new byte[value.Length * 4];
        // BlockCopy copies the array's raw memory, so each element's bytes are in the machine's
        // byte order rather than going through BinaryWriter.Write(float).
        Buffer.BlockCopy(value, 0, bytes, 0, bytes.Length);

        writer.Write(bytes);
    }//end procedure

    public void Write(int[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }

        writer.Write(value.Length);

        var bytes = new byte[value.Length * 4];
        Buffer.BlockCopy(value, 0, bytes, 0, bytes.Length);

        writer.Write(bytes);
    }//end procedure

    public void Write(double[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }

        writer.Write(value.Length);

        // Doubles take eight bytes each, so five values give a count of 5 and then 40 bytes.
        var bytes = new byte[value.Length * 8];
        Buffer.BlockCopy(value, 0, bytes, 0, bytes.Length);

        writer.Write(bytes);
    }//end procedure

    /// <summary>
    /// Writes raw UTF-8 bytes behind an int byte count, not BinaryWriter's own length-prefixed
    /// string format. Null gives -1, and empty gives 0 with nothing after it.
    /// </summary>
    public void Write(string value)
    {
        if (value==null)
        {
            writer.Write(-1);
            return;
        }
        else if (Encoding.UTF8.GetByteCount(value)==0)
        {
            writer.Write(0);
            return;
        }

        // The prefix counts bytes, not chars: "é" gives 2 followed by two bytes.
        writer.Write(Encoding.UTF8.GetByteCount(value));
        writer.Write(Encoding.UTF8.GetBytes(value));
    }//end procedure

    public void Write(Color value)
    {
        // Stored as a single 32-bit ARGB int.
        writer.Write(value.ToArgb());
    }//end procedure

    public void Write(SKColor value)
    {
        // Converted to the same 32-bit ARGB int form as Color, so both colour types share one
        // encoding.
        writer.Write(SkiaHelpers.ToArgb(value));
    }//end procedure

    public void Write(Vector32[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                writer.Write(value[i].VectorX);
                writer.Write(value[i].VectorY);
                writer.Write(value[i].Z);
            }//end for
        }
    }//end procedure

    public void Write(bool value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(short value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(float value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(uint value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(Vector2 value)
    {
        writer.Write(value.VectorX);
        writer.Write(value.VectorY);
    }//end procedure

    public void Write(ColorValue value)
    {
        writer.Write(value.VectorX);
        writer.Write(value.VectorY);
        writer.Write(value.Z);
        writer.Write(value.VectorW);
    }//end procedure

    public void Write(Category2 value)
    {
        // Nine values with the first index outer: [0,0], [0,1], [0,2], [1,0] and so on.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                writer.Write(value[i, j]);
            }//end for
        }//end for
    }//end procedure

    public void Write(BoundingBox3 value)
    {
        // Minimum corner first, then maximum, each as X, Y, Z.
        writer.Write(value.GetMin().VectorX);
        writer.Write(value.GetMin().VectorY);
        writer.Write(value.GetMin().Z);
        writer.Write(value.GetMax().VectorX);
        writer.Write(value.GetMax().VectorY);
        writer.Write(value.GetMax().Z);
    }//end procedure

    public void Write(Matrix42 value)
    {
        // Sixteen values in the same order as Category2, with the first index outer.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                writer.Write(value[i, j]);
            }//end for
        }//end for
    }//end procedure

    public void Write(Matrix2x2 value)
    {
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                writer.Write(value[i, j]);
            }//end for
        }//end for
    }//end procedure

    public void Write(Vector32 value)
    {
        writer.Write(value.VectorX);
        writer.Write(value.VectorY);
        writer.Write(value.Z);
    }//end procedure

    public void Write(long value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(double value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(byte value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(int value)
    {
        writer.Write(value);
    }//end procedure

    public void Write(Vector2[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                writer.Write(value[i].VectorX);
                writer.Write(value[i].VectorY);
            }//end for
        }
    }//end procedure

    public void Write(Triangle[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                // Each triangle is nine values: three vertex indices, three neighbor entries, then
                // the normal's X, Y and Z.
                writer.Write(value[i].Vertices.First);
                writer.Write(value[i].Vertices.Second);
                writer.Write(value[i].Vertices.Third);
                writer.Write(value[i].Neighbors.First);
                writer.Write(value[i].Neighbors.Second);
                writer.Write(value[i].Neighbors.Third);
                writer.Write(value[i].Normal.VectorX);
                writer.Write(value[i].Normal.VectorY);
                writer.Write(value[i].Normal.Z);
            }//end for
        }
    }//end procedure

    public void Write(Quad2[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
        }
        else
        {
            writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                writer.Write(value[i].X);
                writer.Write(value[i].Y);
                writer.Write(value[i].Z);
                writer.Write(value[i].W);
            }//end for
        }
    }//end procedure

    public void Write(Guid value)
    {
        // Sixteen bytes with no prefix, unlike the nullable collection overloads.
        writer.Write(value.ToByteArray());
    }//end procedure

    public void Write(byte[] value)
    {
        if (value == null)
        {
            writer.Write(-1);
        }
        else
        {
            // Gives the same layout as a count followed by the raw bytes, written one at a time.
            writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                writer.Write(value[i]);
            }
        }
    }//end procedure

    /// <summary>
    /// A single object gets a bool presence flag instead of a -1 count, and false is the whole
    /// record for null.
    /// </summary>
    public void Write<T>(T value) where T : IPersistable
    {
        if (value == null)
        {
            writer.Write(false);
            return;
        }

        writer.Write(true);

        // The id comes from the runtime type, not T, so a derived object is recorded as its own
        // type. WriteProperties then writes its fields into this same writer.
        writer.Write(TypeRegistry.GetIdsByType()[value.GetType()]);
        value.WriteProperties(this);
    }//end procedure

    /// <summary>
    /// Unlike the single-object overload, items get no presence flag: each starts directly with its
    /// type id.
    /// </summary>
    public void Write<T>(List<T> value) where T : IPersistable
    {
        if (value == null)
        {
            writer.Write(-1);
            return;
        }

        writer.Write(value.Count);

        if (value.Count > 0)
        {
            foreach (T item in value)
            {
                int num = TypeRegistry.GetIdsByType()[item.GetType()];
                writer.Write(num);
                item.WriteProperties(this);
            }
        }
    }//end procedure

    #endregion
}//end class
