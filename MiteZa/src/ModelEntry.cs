/*
 * Holds display data for one imported model. The identifier, name and importer come from the
 * StlModel; the bounds, triangle count, volume and mesh come from its first child when that child
 * is a ConnectedMesh. Describe and Summary turn these values into display text.
 */
using System;
using MiteZa.objects;

internal sealed class ModelEntry
{
    private Guid id;
    private int level;
    private string label;
    private bool? visible;
    private BoundingBox3 bounds;
    private int count;
    private float scale;
    private int order;
    private bool? locked;
    private float opacity;
    public StlModel source;
    public ConnectedMesh mesh;
    public ImporterBase importer;
    public bool pending = true;

    public ModelEntry(StlModel a, ImporterBase d)
    {
        SetId(a.Id);
        importer = d;
        SetLabel(a.Name);
        SetVisible(null);
        SetOpacity(1f);
        SetLevel(1);
        // Only the first child is inspected. If it is missing or is not a ConnectedMesh, the
        // bounds, count, scale, order and mesh keep their default values.
        if (a.GetChildren().Count > 0)
        {
            var t = a.GetChildren()[0] as ConnectedMesh;
            if (t != null)
            {
                SetBounds(t.GetBounds());
                SetCount(t.CountTriangles());
                // Scale holds the mesh volume, which Describe divides by 1000.
                SetScale(t.GetVolume());
                SetOrder(1);
                mesh = t;
            }
        }
        source = a;
    }

    public Guid GetId() { return id; }
    public void SetId(Guid a) { id = a; }

    public int GetLevel() { return level; }
    public void SetLevel(int a) { level = a; }

    public string GetLabel() { return label; }
    public void SetLabel(string a) { label = a; }

    public bool? GetVisible() { return visible; }
    public void SetVisible(bool? a) { visible = a; }

    public BoundingBox3 GetBounds() { return bounds; }
    public void SetBounds(BoundingBox3 a) { bounds = a; }

    public int GetCount() { return count; }
    public void SetCount(int a) { count = a; }

    public float GetScale() { return scale; }
    public void SetScale(float a) { scale = a; }

    public int GetOrder() { return order; }
    public void SetOrder(int a) { order = a; }

    public bool? GetLocked() { return locked; }
    public void SetLocked(bool? a) { locked = a; }

    public float GetOpacity() { return opacity; }
    public void SetOpacity(float a) { opacity = a; }

    public string Describe()
    {
        // Depends on the bounds set in the constructor, so it needs a model whose first child is a
        // ConnectedMesh.
        Vector32 size = GetBounds().Size();
        string dimensions = string.Format(StringPool.GetString(313600697), size.VectorX, size.VectorY, size.Z);
        // A stored volume of 2500 gives 2.5.
        float volume = GetScale() / 1000f;
        return ResourceStrings.GetString162() + StringPool.GetString(313760777) + volume.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313600658)
            + Environment.NewLine + dimensions;
    }

    public string Summary()
    {
        // The triangle count, followed by a pooled separator and a localized label.
        return GetCount().ToString() + StringPool.GetString(313760837) + ResourceStrings.ResourceString304();
    }
}
