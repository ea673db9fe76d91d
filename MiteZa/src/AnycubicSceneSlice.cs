using System;
using System.IO;
using System.Text;
using MiteZa.fsettings;

/// <summary>
/// scene.slice of the Anycubic zip job: a binary header ("ANYCUBIC-PWSZ", the software, the layer
/// count and the bounds of the whole model) and one definition per layer (top height, solid area,
/// bounds, object count and largest object area). Bounds are millimetres from the screen centre
/// with Y pointing down; all values are little-endian.
/// </summary>
internal sealed class AnycubicSceneSlice
{
    private readonly int layerCount;

    private readonly float[] heights;

    private readonly float[] areas;

    private readonly float[] minX;

    private readonly float[] minY;

    private readonly float[] maxX;

    private readonly float[] maxY;

    private readonly uint[] objectCounts;

    private readonly float[] maxContourAreas;

    /// <summary>
    /// Layers not yet added keep the top height the profile gives them and no area.
    /// </summary>
    public AnycubicSceneSlice(Machine machine, PrintProfile profile, int layerCount)
    {
        this.layerCount = layerCount;
        heights = new float[layerCount];
        areas = new float[layerCount];
        minX = new float[layerCount];
        minY = new float[layerCount];
        maxX = new float[layerCount];
        maxY = new float[layerCount];
        objectCounts = new uint[layerCount];
        maxContourAreas = new float[layerCount];
        float thickness = profile.GetLayerThicknessMm();
        for (int i = 0; i < layerCount; i++)
        {
            heights[i] = (i + 1) * thickness;
        }
    }

    /// <summary>
    /// Takes the values of one layer from its outlines.
    /// </summary>
    public void AddLayer(ShapeRecord record)
    {
        int index = record.LayerNrZeroBased;
        if (index < 0 || index >= layerCount)
        {
            return;
        }
        record.MeasureOutlines();
        heights[index] = record.ZMmTop;
        areas[index] = record.Area;
        minX[index] = record.MinX;
        minY[index] = record.MinY;
        maxX[index] = record.MaxX;
        maxY[index] = record.MaxY;
        objectCounts[index] = record.ObjectCount;
        maxContourAreas[index] = record.MaxContourArea;
    }

    public static void Write(Stream stream, AnycubicSceneSlice scene)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(FixedText("ANYCUBIC-PWSZ", 16));
        writer.Write(FixedText(UiTheme.GetPreviewText(), 64));
        // Binary type 3 (release), version 1, slice type 0, model unit 0 (mm), point ratio 1.
        writer.Write(3u);
        writer.Write(1u);
        writer.Write(0u);
        writer.Write(0u);
        writer.Write(1f);
        writer.Write((uint)scene.layerCount);
        // Bounds of the whole model: the union of the layers that have objects.
        float sceneMinX = 0f, sceneMinY = 0f, sceneMaxX = 0f, sceneMaxY = 0f, zMax = 0f;
        bool any = false;
        for (int i = 0; i < scene.layerCount; i++)
        {
            zMax = Math.Max(zMax, scene.heights[i]);
            if (scene.objectCounts[i] == 0u)
            {
                continue;
            }
            sceneMinX = any ? Math.Min(sceneMinX, scene.minX[i]) : scene.minX[i];
            sceneMinY = any ? Math.Min(sceneMinY, scene.minY[i]) : scene.minY[i];
            sceneMaxX = any ? Math.Max(sceneMaxX, scene.maxX[i]) : scene.maxX[i];
            sceneMaxY = any ? Math.Max(sceneMaxY, scene.maxY[i]) : scene.maxY[i];
            any = true;
        }
        writer.Write(sceneMinX);
        writer.Write(sceneMinY);
        writer.Write(0f);
        writer.Write(sceneMaxX);
        writer.Write(sceneMaxY);
        writer.Write(zMax);
        // Model status flags, then 64 reserved words.
        writer.Write(0u);
        writer.Write(new byte[64 * 4]);
        writer.Write(Encoding.ASCII.GetBytes("<---"));
        writer.Write((uint)scene.layerCount);
        for (int i = 0; i < scene.layerCount; i++)
        {
            writer.Write(scene.heights[i]);
            writer.Write(scene.areas[i]);
            writer.Write(scene.minX[i]);
            writer.Write(scene.minY[i]);
            writer.Write(scene.maxX[i]);
            writer.Write(scene.maxY[i]);
            writer.Write(scene.objectCounts[i]);
            writer.Write(scene.maxContourAreas[i]);
            writer.Write(new byte[8 * 4]);
        }
        writer.Write(Encoding.ASCII.GetBytes("--->"));
        writer.Flush();
    }

    /// <summary>
    /// ASCII text cut to length - 1 bytes and padded with zeros to length.
    /// </summary>
    private static byte[] FixedText(string text, int length)
    {
        byte[] bytes = new byte[length];
        byte[] textBytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
        Array.Copy(textBytes, bytes, Math.Min(textBytes.Length, length - 1));
        return bytes;
    }
}
