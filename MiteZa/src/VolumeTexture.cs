/*
 * Samples an implicit surface onto a regular grid of clamped distances and uploads it as a
 * single-channel float 3D texture. SampleField fills the CPU array and sets the dirty flag; Bind
 * calls ResetState to upload when no handle exists or the flag is set, then binds. ResetState
 * drops the CPU array after uploading, and Apply deletes the GPU texture.
 */
using System;

internal sealed class VolumeTexture : IResettable
{
    protected string Name;

    private int width;

    private int height;

    private int depth;

    private float voxelSize;

    public Vector32 BoundsMin;

    public Vector32 BoundsMax;

    private bool dirty;

    /// <summary>
    /// Minus one means no GPU texture exists yet; HasTexture, Bind and Apply all test this value.
    /// </summary>
    protected int TextureHandle = -1;

    private float[] voxelData;

    /// <summary>
    /// Applied to the S, T and R axes alike, and only read during ResetState.
    /// </summary>
    public TextureWrapMode WrapMode = TextureWrapMode.ClampToEdge;

    public VolumeTexture(string name)
    {
        Name = name;
    }

    public int GetWidth()
    {
        return width;
    }

    public void SetWidth(int value)
    {
        width = value;
    }

    public int GetHeight()
    {
        return height;
    }

    public void SetHeight(int value)
    {
        height = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    public void SetDepth(int value)
    {
        depth = value;
    }

    public float GetVoxelSize()
    {
        return voxelSize;
    }

    public void SetVoxelSize(float value)
    {
        voxelSize = value;
    }

    private bool IsDirty()
    {
        return dirty;
    }

    private void SetDirty(bool value)
    {
        dirty = value;
    }

    protected float[] GetVoxelData()
    {
        return voxelData;
    }

    protected void SetVoxelData(float[] value)
    {
        voxelData = value;
    }

    /// <summary>
    /// With no CPU data it returns at once and leaves the dirty flag set, so after the array is
    /// released a MarkDirty only makes Bind rebind the existing texture.
    /// </summary>
    public void ResetState()
    {
        // Quick check for null
        if (GetVoxelData() == null)
            return;
        // Get a texture object id
        if (TextureHandle == -1)
            TextureHandle = AppBootstrap.GetDeviceService().GlGenTexture();
        // Bind the texture object
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture3D, TextureHandle);
        // Set the texture behaviors
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture3D, TextureParameterName.TextureMinFilter,
                9729);
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture3D, TextureParameterName.TextureMagFilter,
                9729);
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture3D, TextureParameterName.TextureWrapS,
                (int)WrapMode);
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture3D, TextureParameterName.TextureWrapT,
                (int)WrapMode);
        AppBootstrap.GetDeviceService().TexParameter(TextureTarget.Texture3D, TextureParameterName.TextureWrapR,
                (int)WrapMode);
        // Specify the texture's data
        AppBootstrap.GetDeviceService().GlTexImage3D<float>(TextureTarget.Texture3D, 0,
                PixelInternalFormat.R32f, GetWidth(), GetHeight(), GetDepth(), 0, PixelFormat.Red,
                PixelType.Float, GetVoxelData());
        // Unbind
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture3D, 0);
        // prune the data
        SetVoxelData(null);
        SetDirty(false);
    }

    public bool HasTexture()
    {
        return TextureHandle != -1;
    }

    public void SampleField(ImplicitSurface surface)
    {
        // The grid origin comes from GetMax and the extent is GetMin minus that origin; every
        // later position and bound is built from these two.
        Vector32 min = surface.GetMax();
        Vector32 extent = surface.GetMin() - min;
        // The largest extent component is split into 128 steps; an extent of (2, 1, 0.5) gives a
        // step of 0.015625 and counts of 129, 65 and 33.
        float step = MathUtil.Max3(extent.X,
                extent.Y, extent.Z) / 128f;
        int countX = (int)Math.Floor(extent.X / step) + 1;
        int countY = (int)Math.Floor(extent.Y / step) + 1;
        int countZ = (int)Math.Floor(extent.Z / step) + 1;
        float[] data = new float[countX * countY * countZ];
        Vector32 point = Vector32.Zero;
        for (int z = 0; z < countZ; z++)
        {
            point.Z = min.Z + z * step;
            for (int y = 0; y < countY; y++)
            {
                point.Y = min.Y + y * step;
                for (int x = 0; x < countX; x++)
                {
                    point.X = min.X + x * step;
                    // X varies fastest, then Y, then Z, matching the width, height, depth order of
                    // the upload in ResetState.
                    int index = x + countX *
                            (y + countY * z);
                    float distance = surface.Evaluate(ref point);
                    // Distances above one step are clamped to the step, so far samples share one
                    // value while near ones keep their exact distance.
                    if (distance > step)
                    {
                        distance = step;
                    }
                    data[index] = distance;
                }

            }
        }
        SetVoxelSize(step);
        SetVoxelData(data);
        SetWidth(countX);
        SetHeight(countY);
        SetDepth(countZ);
        BoundsMin = min;
        // Spans count times step from the origin, one step past the last sample point on each
        // axis.
        BoundsMax = min + new Vector32(countX, countY, countZ) * step;
        SetDirty(true);
    }

    public void Bind(bool value)
    {
        if (TextureHandle == -1 || IsDirty())
        {
            ResetState();
        }
        // Bind texture
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture3D, TextureHandle);
    }

    public void Unbind()
    {
        // Unbind texture
        AppBootstrap.GetDeviceService().BindTexture(TextureTarget.Texture3D, 0);
    }

    public void MarkDirty()
    {
        SetDirty(true);
    }
    void IResettable.Invalidate() => MarkDirty();

    public void Apply()
    {
        // Only the GPU object is freed; the CPU array was already dropped by ResetState, so Bind
        // cannot upload again until SampleField runs.
        if (TextureHandle != -1)
        {
            AppBootstrap.GetDeviceService().GlDeleteTexture(TextureHandle);
            TextureHandle = -1;
        }
    }
}
