/*
 * Pairs a string identifier with a nested FSdcpDeviceInfo object, which stays null until one is
 * assigned.
 */
namespace MiteZa.fprinterconnect.sdcp_ctb;

internal class FSdcpFindDeviceResponse
{
    private string id;

    private FSdcpDeviceInfo data;

    public string Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public FSdcpDeviceInfo Data
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }
}
