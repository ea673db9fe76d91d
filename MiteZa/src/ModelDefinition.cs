/*
 * Holds a model's settings as JSON-mapped properties. System.Text.Json puts any key with no
 * matching property into ExtraValues. ApplyProjectExtras makes sure a machine profile exists and
 * fills it. It then looks through those extra keys for one whose value it reads as ProjectInfo,
 * and passes that projectId on as the profile name.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

internal sealed class ModelDefinition {
    private string id;
    private string versionText;
    private MaterialSettings materialSettings;
    private MachineProfile machineProfile;
    private OptimizationSettings optimizationSettings;
    private List<AuditRecord> auditRecords;
    private List<string> modelNames;
    private Dictionary<string, JsonElement> extraValues;

    public string Id {
        get { return this.id; }
        set { this.id = value; }
    }

    public string version {
        get { return this.versionText; }
        set { this.versionText = value; }
    }

    public MaterialSettings materialParameters {
        get { return this.materialSettings; }
        set { this.materialSettings = value; }
    }

    public MachineProfile printParameters {
        get { return this.machineProfile; }
        set { this.machineProfile = value; }
    }

    public OptimizationSettings placementParameters {
        get { return this.optimizationSettings; }
        set { this.optimizationSettings = value; }
    }

    public List<AuditRecord> modifications {
        get { return this.auditRecords; }
        set { this.auditRecords = value; }
    }

    public List<string> models {
        get { return this.modelNames; }
        set { this.modelNames = value; }
    }

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtraValues {
        get { return this.extraValues; }
        set { this.extraValues = value; }
    }

    public void ApplyProjectExtras() {
        // A missing profile is created here so that FillFromMachine always has an object to fill,
        // also when the JSON had no printParameters.
        if (this.printParameters == null)
        {
            this.printParameters = new MachineProfile();
        }

        this.printParameters.FillFromMachine();


        // ExtraValues stays null when it was never filled, so the null check skips the scan rather
        // than throwing.
        if (this.ExtraValues is { } extraValues)
        {
            foreach (KeyValuePair<string, JsonElement> keyValuePair in extraValues) {
                if (!keyValuePair.Key.Equals(StringPool.GetString(313567197)))
                    continue;

                // Deserialize returns null for a JSON null value, so the pattern check below then
                // leaves the profile name unchanged.
                ProjectInfo projectInfo = JsonSerializer.Deserialize<ProjectInfo>(keyValuePair.Value, JsonFile.CreateJsonOptions(false));
                if (projectInfo is { } info)
                {
                    ModelCacheLoader.SetProfileName(info.projectId);
                }
            }
        }
            
    }
}
