/// <summary>
/// Keeps one true/false flag per triangle of a model's first child mesh, for ids from the start
/// value up to start plus the triangle count. Contains tests that window, and Mark and IsMarked
/// turn an id into an array position. Reset clears every flag. Enumerable.First throws if the model
/// has no children.
/// </summary>
internal sealed class FlagRange
{
    private System.Guid id;
    private uint first_vtx_number;
    private bool[] using_flags;

    public FlagRange(StlModel model)
    {
        FoldableMesh mesh = System.Linq.Enumerable.First(model.GetChildren());
        SetStartIndex(mesh.GetFlags());
        SetFlags(new bool[mesh.CountTriangles()]);
        SetIdentifier(model.Id);
    }
    public System.Guid GetIdentifier()
    {
        return id;
    }
    public void SetIdentifier(System.Guid a)
    {
        id = a;
    }
    public uint GetStartIndex()
    {
        return first_vtx_number;
    }
    public void SetStartIndex(uint a)
    {
        first_vtx_number = a;
    }
    public bool[] GetFlags()
    {
        return using_flags;
    }
    public void SetFlags(bool[] a)
    {
        using_flags = a;
    }
    public bool Contains(uint a)
    {
        uint current = a;
        if(current >= first_vtx_number && current < first_vtx_number + using_flags.Length)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public void Mark(uint v_id)
    {
        // An id below the start wraps in uint subtraction: start 10 and id 5 give -5 after the int
        // cast, which is left to IsValidIndex.
        int l_index = (int) (v_id - first_vtx_number);
        if(ArrayExtensions.IsValidIndex(using_flags, l_index))
        {
            using_flags[l_index] = true;
        }
    }
    public bool IsMarked(uint v_id)
    {
        int l_index = (int) (v_id - first_vtx_number);
        if(ArrayExtensions.IsValidIndex(using_flags, l_index))
        {
            return using_flags[l_index];
        }
        return false;
    }
    public void Reset()
    {
        System.Array.Clear(using_flags, 0, using_flags.Length);
    }
}
