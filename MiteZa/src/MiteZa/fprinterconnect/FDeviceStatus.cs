/*
 * Holds a printer's reported state: layer progress, time estimate and current file as public
 * fields, identity details as properties, and lastUpdate, set at construction. GetStatusDetail
 * returns empty unless overridden.
 */
using System;

namespace MiteZa.fprinterconnect
{
    class FDeviceStatus
    {
        public int CurrentLayer = 0;
        public int TotalLayers = 0;
        public string TimeEstimate = string.Empty;
        public string CurrentFile = string.Empty;

        public DateTime lastUpdate = DateTime.Now;

        string printerType;
        string firmWareVersion;
        string serialNumber;
        string ipAddress;

        public string PrinterType { get => printerType; set => printerType = value; }
        public string FirmWareVersion { get => firmWareVersion; set => firmWareVersion = value; }
        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public string IpAddress { get => ipAddress; set => ipAddress = value; }

        
        public virtual string GetStatusDetail()
        {
            return string.Empty;
        }
    }
}
