/// <summary>
/// Holds one item's index, count, label, source FormulaNode2 and timestamp behind plain get/set
/// method pairs. Nothing validates or links the values, and unset fields keep their type defaults.
/// </summary>
internal sealed class ItemRecord
{
    private int index;
    private int count;
    private string label;
    private FormulaNode2 source;
    private long timestamp;

    public int GetIndex()
    {
        return index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int value)
    {
        count = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public FormulaNode2 GetSource()
    {
        return source;
    }

    public void SetSource(FormulaNode2 value)
    {
        source = value;
    }

    public long GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(long value)
    {
        timestamp = value;
    }
}
