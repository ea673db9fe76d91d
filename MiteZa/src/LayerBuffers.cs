/*
 * Holds per-layer working data. This is a list of slices, each a list of Vector2 arrays, a list of
 * timestamps, three flags and four rows-by-columns grids: one of shorts and three of floats. All
 * state is reached through paired Get/Set methods.
 */
using System.Collections.Generic;

internal sealed class LayerBuffers
{
    private List<List<Vector2[]>> slices;
    private List<float> timestamps;
    private bool isSmoothed;
    private bool isDirty;
    private bool isLocked;
    private short[][] pixelRows;
    private float[][] weights;
    private float[][] biases;
    private float[][] gradients;

    /// <summary>
    /// Every grid gets rows arrays of columns entries each, and allocation must come before the
    /// FillArray calls. Only the three float grids are passed to RandomUtil.FillArray with
    /// initialValue; pixelRows keeps its zero defaults. Slices and timestamps start as empty lists,
    /// and the three flags start false.
    /// </summary>
    public LayerBuffers(int rows, int columns, float initialValue)
    {
        this.SetSlices(new List<List<Vector2[]>>());
        this.SetTimestamps(new List<float>());
        this.SetPixelRows(new short[rows][]);
        for (int i = 0; i < this.GetPixelRows().Length; i++)
        {
            this.GetPixelRows()[i] = new short[columns];
        }
        this.SetWeights(new float[rows][]);
        for (int j = 0; j < this.GetWeights().Length; j++)
        {
            this.GetWeights()[j] = new float[columns];
        }
        this.SetBiases(new float[rows][]);
        for (int k = 0; k < this.GetBiases().Length; k++)
        {
            this.GetBiases()[k] = new float[columns];
        }
        this.SetGradients(new float[rows][]);
        for (int m = 0; m < this.GetGradients().Length; m++)
        {
            this.GetGradients()[m] = new float[columns];
        }
        RandomUtil.FillArray(this.GetGradients(), initialValue);
        RandomUtil.FillArray(this.GetBiases(), initialValue);
        RandomUtil.FillArray(this.GetWeights(), initialValue);
    }

    public List<List<Vector2[]>> GetSlices()
    {
        return this.slices;
    }

    public void SetSlices(List<List<Vector2[]>> value)
    {
        this.slices = value;
    }

    public List<float> GetTimestamps()
    {
        return this.timestamps;
    }

    public void SetTimestamps(List<float> value)
    {
        this.timestamps = value;
    }

    public bool GetIsSmoothed()
    {
        return this.isSmoothed;
    }

    public void SetIsSmoothed(bool value)
    {
        this.isSmoothed = value;
    }

    public bool GetIsDirty()
    {
        return this.isDirty;
    }

    public void SetIsDirty(bool value)
    {
        this.isDirty = value;
    }

    public bool GetIsLocked()
    {
        return this.isLocked;
    }

    public void SetIsLocked(bool value)
    {
        this.isLocked = value;
    }

    /// <summary>
    /// Each getter returns the stored array or list reference itself. Writes through it change this
    /// object's buffers.
    /// </summary>
    public short[][] GetPixelRows()
    {
        return this.pixelRows;
    }

    /// <summary>
    /// The setters replace the reference without checking its size against the rows and columns
    /// used in the constructor.
    /// </summary>
    public void SetPixelRows(short[][] value)
    {
        this.pixelRows = value;
    }

    public float[][] GetWeights()
    {
        return this.weights;
    }

    public void SetWeights(float[][] value)
    {
        this.weights = value;
    }

    public float[][] GetBiases()
    {
        return this.biases;
    }

    public void SetBiases(float[][] value)
    {
        this.biases = value;
    }

    public float[][] GetGradients()
    {
        return this.gradients;
    }

    public void SetGradients(float[][] value)
    {
        this.gradients = value;
    }
}
