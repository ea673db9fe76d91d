/// <summary>
/// Holds a lower and an upper Vector32 bound, an optional step size (null when absent) and a
/// precision that defaults to -1. Each has a plain getter and setter, and the constructor assigns
/// all four through the setters. Nothing checks the order of the bounds or the ranges of the
/// values.
/// </summary>
internal sealed class RangeBounds
{
    private Vector32 lowerBound;
    private Vector32 upperBound;
    private Vector32? stepSize;
    private int precision;
    public RangeBounds(Vector32 lowerBound, Vector32 upperBound, Vector32? stepSize, int precision = -1)
    {
        SetLowerBound(lowerBound);
        SetUpperBound(upperBound);
        SetPrecision(precision);
        SetStepSize(stepSize);
    }
    public Vector32 GetLowerBound()
    {
        return lowerBound;
    }

    public void SetLowerBound(Vector32 lowerBound)
    {
        this.lowerBound = lowerBound;
    }
    public Vector32 GetUpperBound()
    {
        return upperBound;
    }

    public void SetUpperBound(Vector32 upperBound)
    {
        this.upperBound = upperBound;
    }
    public Vector32? GetStepSize()
    {
        return stepSize;
    }

    public void SetStepSize(Vector32? stepSize)
    {
        this.stepSize = stepSize;
    }
    public int GetPrecision()
    {
        return precision;
    }

    public void SetPrecision(int precision)
    {
        this.precision = precision;
    }
}
