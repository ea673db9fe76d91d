namespace MiteZa.fprinterconnect.evrevia
{
    /// <summary>
    /// Status reply of an EvreVia printer. Property names are lowercase, matching the field names
    /// of the remote response; the connector copies them into the common status fields.
    /// </summary>
    class FEvreViaStatus : FDeviceStatus
    {
        public string serial { get; set; }
        public string software_version { get; set; }
        public string selected_model_name { get; set; }
        public int progress { get; set; }
        public string status { get; set; }
    }
}
