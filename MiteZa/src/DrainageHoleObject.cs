/*
 * Persists, clones and configures a scene object whose first child is a cylinder shape. Writing
 * and reading skip the base properties while TypeRegistry is validating, then write or load a
 * depth entry for zero properties of its own. ApplySettings stores the new settings and sizes the
 * cylinder's two edges from the inside and outside diameters.
 */
using System.Linq;
using MiteZa.objects;


[FileType(MiteZa.io.FTypes.FDrainageHole)]
internal sealed class DrainageHoleObject : SceneObject, IPersistable
{
    public short PropertyCount => 0;

    public void WriteProperties(DataWriter bw)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.WriteProperties(bw);
        }

        // PropertyCount is always 0 here, so this type adds no properties of its own.
        TypeRegistry.ApplyDepth(bw, this.PropertyCount);
    }

    public void ReadProperties(ISettingsReader br)
    {
        if (!TypeRegistry.IsValidating)
        {
            base.ReadProperties(br);
        }

        // LoadDepth mirrors ApplyDepth in WriteProperties, so the two methods must keep the same
        // order.
        TypeRegistry.LoadDepth(br);
    }

    public DrainageHoleObject CloneHole()
    {
        DrainageHoleObject result = (DrainageHoleObject)this.CloneObject();
        return result;
    }

    protected override Part CloneObject()
    {
        DrainageHoleObject drainagehole = (DrainageHoleObject)base.CloneObject();
        drainagehole.SetAttachedSettings(this.GetAttachedSettings().Clone());
        return drainagehole;
    }

    public override void ApplyDefaultBorder()
    {
        // All gumball options on the first child are cleared first, then only enabling,
        // translation and free scaling are turned back on.
        this.GetChildren().First().Gumball.SetAll(false);
        this.GetChildren().First().Gumball.Enabled = true;
        this.GetChildren().First().Gumball.TranslateEnabled = true;
        this.GetChildren().First().Gumball.ScaleFree = true;
    }

    public override void ApplySettings(FAttachedObjectSettings settings)
    {
        // cast
        _ = (FDrainageHoleSettings)this.GetAttachedSettings();
        // Both casts throw InvalidCastException if the settings are not FDrainageHoleSettings, so
        // this object accepts only that type.
        FDrainageHoleSettings settings2 = (FDrainageHoleSettings)settings;
        this.SetAttachedSettings(settings2);
        CylinderShape o = (CylinderShape)this.GetChildren().First();
        // Edges take half the diameters: DiameterInside 4 gives a bottom edge of 2, and
        // DiameterOutside 6 gives a top edge of 3.
        o.SetBottomEdgeLength(settings2.DiameterInside / 2f);
        o.SetTopEdgeLength(settings2.DiameterOutside / 2f);
    }
}
