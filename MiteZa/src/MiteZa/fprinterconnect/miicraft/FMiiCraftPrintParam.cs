/*
 * Holds print parameter values as plain settable properties with no validation or logic. The two
 * thickness fields are doubles, while the counts, times and calibration values are all integers,
 * so only thickness can carry fractional values.
 */
namespace MiteZa.fprinterconnect.miicraft
{
    internal class FMiiCraftPrintParam
    {
        public int resin_total_num { get; set; }
        public double real_thickness { get; set; }
        public double work_thickness { get; set; }
        public int speed { get; set; }
        public int pwr_ratio { get; set; }
        public int estimate_time { get; set; }
        public int total_running_time {  get; set; }
        public int proj_running_time { get; set; }
        public int resin { get; set; }
        public int total_resin { get; set; }
        public int cartridge_calb { get; set; }
        public int zbottom_calb { get; set; }
        public int front_focus_calb { get; set; }
        public int rear_focus_calb { get; set; }
        public int focus_micro_step { get; set; }
    }
}
