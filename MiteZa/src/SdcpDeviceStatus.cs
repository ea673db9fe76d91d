/*
 * Extends a device status with an SDCP machine status and a print sub-status, and renders both as
 * multi-line text. Each line is a pooled label followed by a value. The file, layer and time lines
 * are added only while the status is printing.
 */
using MiteZa.fprinterconnect;
using MiteZa.fprinterconnect.sdcp_ctb;
using System;

internal sealed class SdcpDeviceStatus : FDeviceStatus
{

    /// <summary>
    /// ToString reads both fields directly through ToString, with no empty fallback.
    /// </summary>
    private FSdcpStatus status;
    private FSdcpPrintStatus subStatus;

    public FSdcpStatus GetSdcpStatus() { return this.status; }
    public void SetSdcpStatus(FSdcpStatus value) { this.status = value; }

    public FSdcpPrintStatus GetPrintStatus() { return this.subStatus; }
    public void SetPrintStatus(FSdcpPrintStatus value) { this.subStatus = value; }

    public override string ToString()
    {
        // Every line, including the last one, ends with Environment.NewLine.
        String str = StringPool.GetString(313628926) + lastUpdate.ToString() + Environment.NewLine;
        str = str + StringPool.GetString(313629138) + status.ToString() + Environment.NewLine;
        str = str + StringPool.GetString(313629117) + subStatus.ToString() + Environment.NewLine;
        // These three base-class values go through ToStringOrEmpty, unlike the lines above them.
        str = str + StringPool.GetString(313629033) + CoreExtensions.ToStringOrEmpty(PrinterType) + Environment.NewLine;
        str = str + StringPool.GetString(313629010) + CoreExtensions.ToStringOrEmpty(SerialNumber) + Environment.NewLine;
        str = str + StringPool.GetString(313628989) + CoreExtensions.ToStringOrEmpty(FirmWareVersion) + Environment.NewLine;
        if (status == FSdcpStatus.SDCP_MACHINE_STATUS_PRINTING)
        {
            str = str + StringPool.GetString(313629094) + CurrentFile + Environment.NewLine;
            // The layer line joins the current and total layers with a pooled separator, for
            // example 120 and 500.
            str = str + StringPool.GetString(313629079) + CurrentLayer.ToString() + StringPool.GetString(313761022) + TotalLayers.ToString() + Environment.NewLine;
            str = str + StringPool.GetString(313629065) + TimeEstimate + Environment.NewLine;
        }
        return str;
    }
}
