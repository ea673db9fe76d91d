using System.IO;

/// <summary>
/// Request sent to the licence server: the machine's identity, the product and white label, the
/// platform, the kind of request and the licence it is about. Serialize writes the fields in the
/// order LicenseManager2 sets them, with the conventions TileRecord (the reply) uses: strings as
/// length-prefixed UTF-8, enums as ints.
/// </summary>
internal sealed class ServerRequest
{
    private string machineFingerprint;
    private string machineNameHash;
    private string machineName;
    private string systemSerial;
    private string processorId;
    private string osVersion;
    private string baseBoardId;
    private int productId;
    private int whiteLabelId;
    private string platformUuid;
    private bool headless;
    private int platform;
    private RequestKind requestKind;
    private string licenseString;
    private LicenseType licenseType;

    public void SetMachineFingerprint(string value) => machineFingerprint = value;

    public void SetMachineNameHash(string value) => machineNameHash = value;

    public void SetMachineName(string value) => machineName = value;

    public void SetSystemSerial(string value) => systemSerial = value;

    public void SetProcessorId(string value) => processorId = value;

    public void SetOsVersion(string value) => osVersion = value;

    public void SetBaseBoardId(string value) => baseBoardId = value;

    public void SetProductId(int value) => productId = value;

    public void SetWhiteLabelId(int value) => whiteLabelId = value;

    public void SetPlatformUuid(string value) => platformUuid = value;

    public void SetHeadless(bool value) => headless = value;

    public void SetPlatform(int value) => platform = value;

    public void SetRequestKind(RequestKind value) => requestKind = value;

    public void SetLicenseString(string value) => licenseString = value;

    public void SetLicenseType(LicenseType value) => licenseType = value;

    public void Serialize(BinaryWriter writer)
    {
        SerializationExtensions.WriteString(writer, machineFingerprint);
        SerializationExtensions.WriteString(writer, machineNameHash);
        SerializationExtensions.WriteString(writer, machineName);
        SerializationExtensions.WriteString(writer, systemSerial);
        SerializationExtensions.WriteString(writer, processorId);
        SerializationExtensions.WriteString(writer, osVersion);
        SerializationExtensions.WriteString(writer, baseBoardId);
        writer.Write(productId);
        writer.Write(whiteLabelId);
        SerializationExtensions.WriteString(writer, platformUuid);
        writer.Write(headless);
        writer.Write(platform);
        writer.Write((int)requestKind);
        SerializationExtensions.WriteString(writer, licenseString);
        writer.Write((int)licenseType);
    }
}
