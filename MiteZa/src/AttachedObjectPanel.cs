using System.Linq;
using MiteZa.objects;

/// <summary>
/// Settings-window page for one attached-object (sprue) settings object of the app settings: the
/// page shows the settings' field editors and writes the edited values back into that live
/// settings object.
/// </summary>
internal sealed class AttachedObjectPanel : TreeItemBase
{
    private readonly FAttachedObjectSettings settings;
    private SettingsRenderer renderer;

    public AttachedObjectPanel(FAttachedObjectSettings settings) : base(settings.GetType().Name, settings.GetLabel(), settings.GetIcon())
    {
        this.settings = settings;
    }

    public override void Activate()
    {
        renderer?.Dispose();
        renderer = new SettingsRenderer(settings);
        GetHandle().AddItems(new INamedObject[] { renderer.ViewHost });
    }

    public override void Deactivate()
    {
    }

    /// <summary>
    /// Writes the editor values into the settings object and returns true if any field changed.
    /// </summary>
    public override bool CanActivate()
    {
        if (renderer == null)
        {
            return false;
        }
        System.Reflection.FieldInfo[] fields = settings.GetType().GetFields();
        object[] before = fields.Select(field => field.GetValue(settings)).ToArray();
        renderer.PushEditorValues(settings);
        for (int i = 0; i < fields.Length; i++)
        {
            if (!Equals(before[i], fields[i].GetValue(settings)))
            {
                return true;
            }
        }
        return false;
    }

    public override void Reset()
    {
        renderer?.Dispose();
        renderer = null;
        GetHandle().ReleaseResources();
    }
}
