namespace FauxCore;

/// <summary>
/// Render material preset (PBR parameters) of the FauxCore settings. Colours are RGBA floats in
/// 0..1. The constructor creates absorptionScattering and clearcoatColor, which the presets only
/// write into.
/// </summary>
public class FMacMaterial
{
    public Guid id;
    public string name;
    public float alphaMode;
    public float alphaCutoff;
    public float indexOfRefraction;
    public float metallic;
    public float roughness;
    public float specular;
    public float specularTint;
    public float refractionRoughness;
    public float opacity;
    public float[] color;
    public float[] emission;
    public float cd;
    public float[] absorptionScattering;
    public float[] subsurfaceRadius;
    public FMacColor clearcoatColor;

    public FMacMaterial(Guid id, string name)
    {
        this.id = id;
        this.name = name;
        absorptionScattering = new float[4];
        clearcoatColor = new FMacColor();
    }
}

/// <summary>
/// RGBA colour with public channel fields.
/// </summary>
public class FMacColor
{
    public float red;
    public float green;
    public float blue;
    public float alpha;
}
