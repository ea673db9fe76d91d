/*
 * Holds the program's user settings as one object: FParams groups simulation, autodetect, UI,
 * animation, cache, snapping and renderer options with nested _light_ and _background_ records.
 * Its constructor gives every group a default value. The constructor also seeds a static list of
 * eight preset materials that all instances share; only a construction that finds the list empty
 * fills it, and later ones leave it as it is. Two static methods write and read a ProofParams
 * object as JSON in a fixed file under FConfig.directoryPath, separate from any FParams instance.
 */
using MiteZa.fsettings;
using FSimpleMath;
using System.Text.Json;
using static FauxCore.FauxDGCode;
using static FauxCore.FauxScript;

namespace FauxCore;

#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CS8618

/// <summary>
/// Light-source settings. The FParams constructor allocates position, diffuceColor and
/// spotDirection, but leaves shadowColor null and shadows false, so readers of those two must cope
/// with the unset state.
/// </summary>
public class _light_ 
{ 
    public float[] position; 
    public float[] diffuceColor; 
    public float power; 
    public float[] spotDirection; 
    public float angle; 
    public float hardAngle;
    public bool shadows;
    public float[] shadowColor;
}

/// <summary>
/// Viewport background settings. Colors here are three-element RGB arrays, while the material
/// presets use four-element arrays. The FParams constructor never assigns backgroundImage, so it
/// stays null, and backgroundAboveGrid stays false.
/// </summary>
public class _background_
{
    public string backgroundImage;
    public bool backgroundImageEnabled; 
    public int backgroundImageChangeType; 
    public bool backgroundImageProportions; 
    public bool backgroundImageProportionsLock; 
    public bool backgroundImageMoveEnabled;

    /// <summary>
    /// Default (0.2, 0.3, 0.6), set in the FParams constructor.
    /// </summary>
    public float[] clearColor;
    public float[] backGradColor1; 
    public float[] backGradColor2; 
    public bool backGradEnabled; 
    public int gradType; 
    public float gradTypeParam; 
    public float gradAlpha; 
    public float gradAlphaParam; 
    public float gradRotation; 
    /// <summary>
    /// Two-element arrays; the constructor starts both backImgOffset and backImgSize at (0, 0).
    /// </summary>
    public float[] backImgOffset; 
    public float[] backImgSize;
    public bool backgroundAboveGrid;
}

/// <summary>
/// Instance fields carry one set of settings, while presetMaterials is static, so all FParams
/// objects read and change the same preset list.
/// </summary>
public class FParams : FPatchPlace
{
    //program settings
    public bool lockSimulation;

    //autodetect
    public bool autodetectMultithreading;
    public bool autodetectRenderer;
    public bool autodetectShutdown;
        
    //UI
    public bool compactMode;
    public bool borders;
    public bool autotransparency;
    public bool autorotation;
    public bool autoplay;
    public bool ambientOcculusion;
    public bool consolePanel;

    //frames animation
    public int smpFrames;
    /// <summary>
    /// Defaults to 10, next to smpFrames at 4.
    /// </summary>
    public int MergerFramesSMP;

    //cache
    public bool cacheForViewing;
    
    /// <summary>
    /// Both nested records are created in the constructor, so they are non-null on any freshly
    /// built instance.
    /// </summary>
    public _light_ lightPosition;
    public _background_ background;

    /// <summary>
    /// The declaration initializers and the constructor body set the same values here, so changing
    /// a default means editing both places or they disagree only until the constructor runs.
    /// </summary>
    public bool ctrlScrollInversed = false;

    public bool gridSnapping = false; 
    public float gridSnappingStep = 0.05f;

    public float ctrlMoveStep = 1f;

    //renderers 
    public RenderingMethod renderingMethod = RenderingMethod.Default;

    //material presets
    public static List<FMacMaterial> presetMaterials = new List<FMacMaterial>();

    public bool autoselectPrinterBeforeSlicing = true;

    public bool terrainMirrorTiling = true;    

    /// <summary>
    /// Serializes p with default JsonSerializer options and overwrites the file on every call. The
    /// path is joined with a literal backslash and uses the same file name as
    /// LoadCtbProoofSettings, so the two round-trip.
    /// </summary>
    public static void SaveCtbProofSettings(ProofParams p)
    {
        string ofile = FConfig.directoryPath + "\\ctb_proofing_parameters.json";
        File.WriteAllText(ofile, JsonSerializer.Serialize(p));
    }

    /// <summary>
    /// Reads back what SaveCtbProofSettings wrote. File.ReadAllText throws if the file does not
    /// exist yet and nothing here catches it, so callers must save first or handle the exception; a
    /// file holding JSON null yields null.
    /// </summary>
    public static ProofParams LoadCtbProoofSettings()
    {
        string ifile = FConfig.directoryPath + "\\ctb_proofing_parameters.json";
        return JsonSerializer.Deserialize<ProofParams>(File.ReadAllText(ifile));
    }

    //functional
    public FParams()
    {
        // Default light at (10, 10, -50), white, power 1000, direction (0, 0, 1), with both angles
        // 360.
        lightPosition = new _light_();
        lightPosition.position = new float[] { 10f, 10f, -50f };
        lightPosition.diffuceColor = new float[] { 1f, 1f, 1f };
        lightPosition.power = 1000f;
        lightPosition.spotDirection = new float[] { 0, 0, 1 };
        lightPosition.angle = 360f;
        lightPosition.hardAngle = 360f;

        // Gradient and image are both disabled by default, so clearColor is the starting
        // background; gradAlpha 1 and gradAlphaParam 0.5 only matter once backGradEnabled is
        // turned on.
        background = new _background_();
        background.clearColor = new float[] { 0.2f, 0.3f, 0.6f };
        background.backGradColor1 = new float[] { 0.36f, 0.55f, 0.98f };
        background.backGradColor2 = new float[] { 0.6f, 0.81f, 0.99f };
        background.backgroundImageEnabled = false;
        background.backGradEnabled = false;
        background.gradType = 0;
        background.gradTypeParam = 0;
        background.gradAlpha = 1;
        background.gradAlphaParam = 0.5f;
        background.gradRotation = 0;
        background.backImgOffset = new float[] { 0, 0 };
        background.backImgSize = new float[] { 0, 0 };
        background.backgroundImageProportions = true;
        background.backgroundImageProportionsLock = true;
        background.backgroundImageMoveEnabled = false;
        background.backgroundImageChangeType = 0;

        //frames animation
        smpFrames = 4;
        // smpFrames is set just above this to 4; both values replace nothing, since their fields
        // have no initializers.
        MergerFramesSMP = 10;
        
        compactMode = false;
        borders = true;
        autodetectMultithreading = true;
        autodetectRenderer = false;
        autodetectShutdown = false;
        autorotation = false;
        autoplay = false;

        autotransparency = false;
        ambientOcculusion = false;
        consolePanel = false;

        lockSimulation = false;

        //cache
        cacheForViewing = false;

        ctrlScrollInversed = false;

        gridSnapping = false;
        gridSnappingStep = 0.05f;

        ctrlMoveStep = 1f;

        // Field initializers run before the constructor body, so this SMP value replaces the
        // Default from the field declaration in every new instance.
        renderingMethod = RenderingMethod.SMP;

        autoselectPrinterBeforeSlicing = true;

        //materials presets

        if (presetMaterials.Count > 0)
            return;

        // Reached only when the shared list is empty. The early return sits after all per-instance
        // defaults, so every instance still gets those. Each preset gets a fresh Guid, so preset
        // ids differ from one program run to the next.
        FMacMaterial material = new FMacMaterial(Guid.NewGuid(), "Aluminium");
        material.alphaMode = 0;
        material.alphaCutoff = 1;
        material.indexOfRefraction = 1.333f;
        material.metallic = 1;
        material.roughness = 0.25f;
        material.specular = 1;
        material.specularTint = 0;
        material.refractionRoughness = 0;
        material.opacity = 1f;
        // Colors are four-element RGBA arrays; every preset uses alpha 1 here and a black
        // emission.
        material.color = new float[] { 0.3428633f, 0.34764695f, 0.42135698f, 1f };
        material.emission = new float[] { 0f, 0f, 0f, 1f };
        material.cd = 0;
        // The array is indexed rather than replaced, so FMacMaterial's constructor must already
        // have allocated it; only element 0 is set.
        material.absorptionScattering[0] = 0;
        material.subsurfaceRadius = new float[] { 0, 0, 0 };
        // clearcoatColor is changed in place, not reassigned; all eight presets use the same 0.9
        // grey with alpha 1.
        material.clearcoatColor.red = 0.9f;
        material.clearcoatColor.green = 0.9f;
        material.clearcoatColor.blue = 0.9f;
        material.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material);

        // Aluminium and Steel are the only presets with metallic 1; this one is dielectric with
        // mid roughness 0.5.
        FMacMaterial material2 = new FMacMaterial(Guid.NewGuid(), "Default");
        material2.alphaMode = 0;
        material2.alphaCutoff = 1;
        material2.indexOfRefraction = 1.49f;
        material2.metallic = 0;
        material2.roughness = 0.5f;
        material2.specular = 1;
        material2.specularTint = 0;
        material2.refractionRoughness = 0;
        material2.opacity = 1;
        material2.color = new float[] { 0.43f, 0.43f, 0.43f, 1f };
        material2.emission = new float[] { 0f, 0f, 0f, 1f };
        material2.cd = 0;
        material2.absorptionScattering[0] = 0;
        material2.subsurfaceRadius = new float[] { 0, 0, 0 };
        material2.clearcoatColor.red = 0.9f;
        material2.clearcoatColor.green = 0.9f;
        material2.clearcoatColor.blue = 0.9f;
        material2.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material2);

        FMacMaterial material3 = new FMacMaterial(Guid.NewGuid(), "Perl");
        material3.alphaMode = 0;
        material3.alphaCutoff = 1;
        material3.indexOfRefraction = 1.515f;
        material3.metallic = 0;
        material3.roughness = 0.33f;
        material3.specular = 1;
        material3.specularTint = 0.8f;
        material3.refractionRoughness = 0;
        material3.opacity = 1f;
        material3.color = new float[] { 0.6f, 0.6f, 0.6f, 1f };
        material3.emission = new float[] { 0f, 0f, 0f, 1f };
        material3.cd = 0;
        material3.absorptionScattering[0] = 0;
        material3.subsurfaceRadius = new float[] { 0, 0, 0 };
        material3.clearcoatColor.red = 0.9f;
        material3.clearcoatColor.green = 0.9f;
        material3.clearcoatColor.blue = 0.9f;
        material3.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material3);

        // The only preset with roughness 0.
        FMacMaterial material4 = new FMacMaterial(Guid.NewGuid(), "Rubber");
        material4.alphaMode = 0;
        material4.alphaCutoff = 1;
        material4.indexOfRefraction = 1.515f;
        material4.metallic = 0;
        material4.roughness =  0;
        material4.specular = 1;
        material4.specularTint = 0;
        material4.refractionRoughness = 0;
        material4.opacity = 1;
        material4.color = new float[] { 0.5f, 0.5f, 0.5f, 1f };
        material4.emission = new float[] { 0f, 0f, 0f, 1f };
        material4.cd = 0;
        material4.absorptionScattering[0] = 0;
        material4.subsurfaceRadius = new float[] { 0, 0, 0 };
        material4.clearcoatColor.red = 0.9f;
        material4.clearcoatColor.green = 0.9f;
        material4.clearcoatColor.blue = 0.9f;
        material4.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material4);

        FMacMaterial material5 = new FMacMaterial(Guid.NewGuid(), "Plastic");
        material5.alphaMode = 0;
        material5.alphaCutoff = 1;
        material5.indexOfRefraction = 1.523f;
        material5.metallic = 0;
        material5.roughness = 0.5f;
        material5.specular = 1;
        material5.specularTint = 0.8f;
        material5.refractionRoughness = 0;
        material5.opacity = 1f;
        material5.color = new float[] { 0.85f, 0.85f, 0.85f, 1f };
        material5.emission = new float[] { 0f, 0f, 0f, 1f };
        material5.cd = 0;
        material5.absorptionScattering[0] = 0;
        material5.subsurfaceRadius = new float[] { 0, 0, 0 };
        material5.clearcoatColor.red = 0.9f;
        material5.clearcoatColor.green = 0.9f;
        material5.clearcoatColor.blue = 0.9f;
        material5.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material5);

        // Metallic like Aluminium, but with specular halved to 0.5 and roughness 0.333.
        FMacMaterial material6 = new FMacMaterial(Guid.NewGuid(), "Steel");
        material6.alphaMode = 0;
        material6.alphaCutoff = 1;
        material6.indexOfRefraction = 1.333f;
        material6.metallic = 1;
        material6.roughness = 0.333f;
        material6.specular = 0.5f;
        material6.specularTint = 0;
        material6.refractionRoughness = 0;
        material6.opacity = 1f;
        material6.color = new float[] { 0.43f, 0.43f, 0.43f, 1f };
        material6.emission = new float[] { 0f, 0f, 0f, 1f };
        material6.cd = 0;
        material6.absorptionScattering[0] = 0;
        material6.subsurfaceRadius = new float[] { 0, 0, 0 };
        material6.clearcoatColor.red = 0.9f;
        material6.clearcoatColor.green = 0.9f;
        material6.clearcoatColor.blue = 0.9f;
        material6.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material6);

        // The only preset with opacity below 1 (0.95) and a nonzero alphaMode (0.1). Like Wax, it
        // uses alphaCutoff 0 where the other six use 1.
        FMacMaterial material7 = new FMacMaterial(Guid.NewGuid(), "Water");
        material7.alphaMode = 0.1f;
        material7.alphaCutoff = 0;
        material7.indexOfRefraction = 1.333f;
        material7.metallic = 0;
        material7.roughness = 0.05f;
        material7.specular = 1;
        material7.specularTint = 0;
        material7.refractionRoughness = 0;
        material7.opacity = 0.95f;
        material7.color = new float[] { 0.6f, 0.6f, 0.6f, 1f };
        material7.emission = new float[] { 0f, 0f, 0f, 1f };
        material7.cd = 0;
        material7.absorptionScattering[0] = 0;
        material7.subsurfaceRadius = new float[] { 0, 0, 0 };
        material7.clearcoatColor.red = 0.9f;
        material7.clearcoatColor.green = 0.9f;
        material7.clearcoatColor.blue = 0.9f;
        material7.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material7);

        // The only preset with specular 0, and the roughest at 0.7. It is the eighth and last
        // entry, so the list holds eight presets after the first construction.
        FMacMaterial material8 = new FMacMaterial(Guid.NewGuid(), "Wax");
        material8.alphaMode = 0;
        material8.alphaCutoff = 0;
        material8.indexOfRefraction = 1.5f;
        material8.metallic = 0;
        material8.roughness = 0.7f;
        material8.specular = 0f;
        material8.specularTint = 0;
        material8.refractionRoughness = 0;
        material8.opacity = 1f;
        material8.color = new float[] { 0.5f, 0.5f, 0.5f, 1f };
        material8.emission = new float[] { 0f, 0f, 0f, 1f };
        material8.cd = 0;
        material8.absorptionScattering[0] = 0;
        material8.subsurfaceRadius = new float[] { 0, 0, 0 };
        material8.clearcoatColor.red = 0.9f;
        material8.clearcoatColor.green = 0.9f;
        material8.clearcoatColor.blue = 0.9f;
        material8.clearcoatColor.alpha = 1.0f;
        presetMaterials.Add(material8);
    }
}
