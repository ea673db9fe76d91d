/*
 * Holds a flat record of public auto-properties and has no methods or logic. It nests two
 * parameter objects and carries integer, floating-point and string values. Every member can be
 * read and written freely, with no validation and no required order of assignment. Values stay at
 * the language defaults until they are assigned: 0 for numbers and null for strings and objects.
 */
namespace MiteZa.fprinterconnect.miicraft;

internal class FMiiCraftPrint
{
    /// <summary>
    /// Both nested parameter objects are null until assigned, so callers must assign them or check
    /// them for null before they read any of their members.
    /// </summary>
    public FMiiCraftDeviceParam device_param { get; set; }

    public FMiiCraftPrintParam print_param { get; set; }

    public int warnmsgsetting { get; set; }

    public int uniform_cal { get; set; }

    public int printjob_save { get; set; }

    public int ui_type { get; set; }

    public int initial_curing_time { get; set; }

    public int initial_layer { get; set; }

    public int middle_layer { get; set; }

    /// <summary>
    /// Temperature-style values are doubles, so they start at 0.0 rather than holding any sentinel
    /// for a reading that has not been taken.
    /// </summary>
    public double led_temp0 { get; set; }

    public double led_temp1 { get; set; }

    public double dmd_temp0 { get; set; }

    public int light_sensor0 { get; set; }

    /// <summary>
    /// These strings start as null, not as empty strings.
    /// </summary>
    public string zipfile_name { get; set; }

    public string model_name { get; set; }

    public string videofile_name { get; set; }

    public string resin_name { get; set; }

    /// <summary>
    /// The is_ members are plain ints, not bools, so nothing limits them to 0 or 1.
    /// </summary>
    public int is_preview_building { get; set; }

    public int is_fpga_upload_ok { get; set; }

    public int resin_lock { get; set; }

    public int resin_lock_result { get; set; }

    public int resin_volume { get; set; }

    public int rfid_print { get; set; }

    public int model_volume { get; set; }

    public int layer { get; set; }

    public int total_layer { get; set; }

    public int state { get; set; }

    public int le_hdmi_unplug { get; set; }

    public int system_fan_fail { get; set; }

    public int door_opened { get; set; }

    public int doorlocksetting { get; set; }

    public int is_print_lock { get; set; }

    /// <summary>
    /// The three address strings are independent, and setting one does not update the others.
    /// </summary>
    public string remote_ip { get; set; }

    public string local_ip { get; set; }

    public string current_ip { get; set; }

    public int motor_location { get; set; }

    public int curing_time { get; set; }

    public int upload_percent { get; set; }

    public int upload3dp_time { get; set; }

    public int is_upload3dp_state { get; set; }

    public int machine_time { get; set; }

    public int print_time { get; set; }

    public int is_batch_processing { get; set; }

    public int is_batch_mode { get; set; }

    public int is_processing_state { get; set; }

    public int is_motor_busy { get; set; }

    public int is_factory_mode { get; set; }

    public int resin_check { get; set; }

    public int is_advanced_thickness { get; set; }

    public int is_warm_up { get; set; }

    public int test_mode { get; set; }

    public int runin_mode { get; set; }

    public int calb_rw_mode { get; set; }

    public int setup_mode { get; set; }

    public int mixing_mode { get; set; }

    public int releaseip_countdown { get; set; }

    public int upgrade_processing { get; set; }

    public int releaseip_max { get; set; }

    public int system_errorcode { get; set; }

    public int config_type { get; set; }

    public int display_width { get; set; }

    public int display_height { get; set; }

    /// <summary>
    /// Each base value and its _user counterpart are stored separately, and nothing here derives
    /// one from the other.
    /// </summary>
    public double scale_x { get; set; }

    public double scale_y { get; set; }

    public double scale_x_user { get; set; }

    public double scale_y_user { get; set; }

    public double power_calb { get; set; }

    public double power_calb_user { get; set; }

    public int is_pump_enable { get; set; }

    public int request_picker { get; set; }

    /// <summary>
    /// The min, max and current members are never checked against each other, so current0 can hold
    /// 500 while current_max0 holds 400. The set ending in 1 behaves the same way.
    /// </summary>
    public int current_min0 { get; set; }

    public int current_max0 { get; set; }

    public int current0 { get; set; }

    public int current_min1 { get; set; }

    public int current_max1 { get; set; }

    public int current1 { get; set; }

    public int print_delay { get; set; }

    public int max_zmotor_position { get; set; }

    public int pwr_key_push { get; set; }

    /// <summary>
    /// zmotor_position is not checked against max_zmotor_position, so it can exceed it.
    /// </summary>
    public int zmotor_position { get; set; }

    public int tmotor_position { get; set; }

    public int zmicro_step { get; set; }

    public int zstep_um { get; set; }

    public int ztop_sensor { get; set; }

    public int zbottom_sensor { get; set; }

    public int tilt_sensor { get; set; }

    public int rfront_sensor { get; set; }

    public int rrear_sensor { get; set; }

    public int led_on { get; set; }

    public int memory_size { get; set; }

    public double env_temp { get; set; }

    public double le_temp { get; set; }

    public int le_humidity { get; set; }

    public int tec_dac { get; set; }

    /// <summary>
    /// This int also accepts any value and does not reject values other than 0 or 1.
    /// </summary>
    public int heater_is_installed { get; set; }

    public int motor_objdetection { get; set; }
}
