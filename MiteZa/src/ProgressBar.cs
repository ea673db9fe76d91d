/// <summary>
/// Named progress bar with an int value, minimum and maximum, each read and written through its own
/// get/set method pair.
/// </summary>
public interface ProgressBar : INamedObject
{
    int GetMaximum();
    void SetMaximum(int value);

    int GetMinimum();
    void SetMinimum(int value);

    int GetValue();
    void SetValue(int value);
}
