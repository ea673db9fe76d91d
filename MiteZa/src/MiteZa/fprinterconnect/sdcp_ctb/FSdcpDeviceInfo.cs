/*
 * Describes a device with seven string values: a name, a machine name, a brand, a mainboard
 * address and identifier, and protocol and firmware versions. Each property maps one-to-one onto
 * its own private field with no validation or parsing. An address or version is kept as text
 * exactly as assigned and is null until set.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpDeviceInfo
{
    private string name;

    private string machineName;

    private string brandName;

    /// <summary>
    /// Stored as a string rather than a parsed address, so setting it performs no format check.
    /// </summary>
    private string mainboardIp;

    private string mainboardId;

    /// <summary>
    /// Both version values are plain strings, so comparing them as strings orders them by text:
    /// "10" sorts before "9".
    /// </summary>
    private string protocolVersion;

    private string firmwareVersion;

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string MachineName
    {
        get
        {
            return machineName;
        }
        set
        {
            machineName = value;
        }
    }

    public string BrandName
    {
        get
        {
            return brandName;
        }
        set
        {
            brandName = value;
        }
    }

    public string MainboardIP
    {
        get
        {
            return mainboardIp;
        }
        set
        {
            mainboardIp = value;
        }
    }

    public string MainboardID
    {
        get
        {
            return mainboardId;
        }
        set
        {
            mainboardId = value;
        }
    }

    public string ProtocolVersion
    {
        get
        {
            return protocolVersion;
        }
        set
        {
            protocolVersion = value;
        }
    }

    public string FirmwareVersion
    {
        get
        {
            return firmwareVersion;
        }
        set
        {
            firmwareVersion = value;
        }
    }
}
