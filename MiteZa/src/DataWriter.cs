/*
 * Serialization sink with one Write overload for each supported type, from primitives and arrays
 * up to nested geometry collections and IPersistable objects. Overloads are chosen at compile time
 * from the static type of the argument.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

public interface DataWriter
{
    void Ignore(short value);
    /// <summary>
    /// The two generic overloads accept only types that implement IPersistable, one for a list and
    /// one for a single item.
    /// </summary>
    void Write<T>(List<T> items) where T : IPersistable;
    void Write<T>(T item) where T : IPersistable;
    void Write(MiteZa.objects.FSupportGeometryType value);
    void Write(List<Guid> values);
    void Write(List<int> values);
    void Write(List<List<Edge>> values);
    void Write(Dictionary<float, List<List<PointPair3>>> values);
    void Write(SortedDictionary<float, List<Vector2[]>> values);
    void Write(int[] values);
    void Write(byte[] values);
    void Write(float[] values);
    void Write(double[] values);
    void Write(string value);
    void Write(Guid value);
    void Write(DateTime value);
    /// <summary>
    /// System.Drawing.Color and SkiaSharp SKColor each have their own overload, so either kind of
    /// colour can be written without converting it first.
    /// </summary>
    void Write(System.Drawing.Color value);
    void Write(SKColor value);
    void Write(Triangle[] values);
    void Write(Quad2[] values);
    void Write(Vector32[] values);
    void Write(Vector2[] values);
    void Write(bool value);
    /// <summary>
    /// Because several integer widths have overloads, a bare literal such as 5 selects Write(int);
    /// cast it, for example (short)5 or 5L, to reach the short or long overload.
    /// </summary>
    void Write(int value);
    void Write(short value);
    void Write(byte value);
    void Write(float value);
    void Write(double value);
    void Write(uint value);
    void Write(long value);
    void Write(Vector2 value);
    void Write(Vector32 value);
    void Write(ColorValue value);
    void Write(Matrix2x2 value);
    void Write(Category2 value);
    void Write(Matrix42 value);
    void Write(BoundingBox3 value);
}
