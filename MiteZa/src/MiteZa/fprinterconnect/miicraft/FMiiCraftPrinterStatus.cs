/*
 * Carries a printer's identity, network, progress, running-time, temperature and error fields as
 * plain settable properties with no logic. Flag-like fields such as is_upload_ok, is_print_lock
 * and is_batch_mode are ints rather than bools, so the caller decides which values count as set.
 */
namespace MiteZa.fprinterconnect.miicraft
{
    internal class FMiiCraftPrinterStatus
    {
        public string model_name { get; set; }
        public string device_name { get; set; }
        public string serial_number { get; set; }
        public string FW_version { get; set; }
        public string FW_revision { get; set; }
        public string HW_version { get; set; }
        public string UI_version { get; set; }
        public string printer_date { get; set; }
        public int is_upload_ok { get; set; }
        public int is_upload3dp_state { get; set; }
        public int upload3dp_time { get; set; }
        /// <summary>
        /// current_layer and total_layer are independent ints, and nothing here keeps current_layer
        /// within total_layer. A progress ratio built from them needs a zero check on total_layer.
        /// </summary>
        public int current_layer { get; set; }
        public int total_layer { get; set; }
        public int estimate_time { get; set; }
        public int state { get; set; }
        public int is_print_lock { get; set; }
        public int is_batch_processing { get; set; }
        public int is_batch_mode { get; set; }
        public string host_ip { get; set; }
        public string printer_ip { get; set; }
        public int memory_size { get; set; }
        public int machine_op_time { get; set; }
        public int le_op_time { get; set; }
        public float env_temp { get; set; }
        public float tec_dac { get; set; }
        public float le_temp { get; set; }
        public float le_humidity {  get; set; }
        public float dmd_temp {  get; set; }
        public float led_temp { get; set; }
        public int printer_error { get; set; }
    }
}
