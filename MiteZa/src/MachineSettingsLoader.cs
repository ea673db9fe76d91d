/*
 * Turns a JSON print-job file into a DLP Machine. LoadMachine reads and deserializes the file.
 * BuildMachine copies dimensions, resolution, mirroring, dead-zone offsets and G-code onto a new
 * Machine, and replaces its print profiles with one per slice entry of the first material.
 * UpdatePrintProfile maps each slice's timing, lift and resin settings onto a profile, turning
 * seconds into milliseconds and percentages into factors. fdecodegc rewrites stored G-code
 * placeholders into the Machine's tag syntax.
 */
using MiteZa.fsettings;
using FMath;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

internal sealed class MachineSettingsLoader : SettingsLoader
{


    /// <summary>
    /// File read and JSON errors are thrown, not reported through errmessage. iserr starts true and
    /// is set false only where deserialization yields null; that path returns null with a message.
    /// </summary>
    public override Machine LoadMachine(string ject, out bool iserr, out string errmessage)
    {
        iserr = true;
        errmessage = string.Empty;
        var obj = JsonSerializer.Deserialize<PrintJobInfo>(File.ReadAllText(ject)); //读取并反序列化
        if (obj == null)
        {
            iserr = false;
            errmessage = "解析参数文件错误";
            return null;
        }
        return BuildMachine(obj);
    }


    public static Machine BuildMachine(PrintJobInfo jc)
    {
        Machine m = new Machine(MachineType.DLP, "topdlp");
        m.SliceFormatId = SliceFormat.CTBSdk;
        m.SectionGCode = true;
        m.GCodeExportForDlp = true;
        m.GcodeFilename = "cz4.0.gcode";

        var printerinfo = jc.printerinfo;
        // Only the dead-zone switch depends on this flag. The four offsets below are copied
        // whenever the machine already has a build platform.
        if (jc.printerinfo.bbuildareaoffsetenable.currentvalue == true)
        {
            m.SectionDeadZone = true;
        }
        if (m.buildplatforms != null && m.buildplatforms.Count > 0)
        {
            m.buildplatforms[0].BpDeadzoneYmin = (float)printerinfo.buildareaoffsetbottom.currentvalue;
            m.buildplatforms[0].BpDeadzoneXmin = (float)printerinfo.buildareaoffsetleft.currentvalue;
            m.buildplatforms[0].BpDeadzoneXmax = (float)printerinfo.buildareaoffsetright.currentvalue;
            m.buildplatforms[0].BpDeadzoneYmax = (float)printerinfo.buildareaoffsettop.currentvalue;
        }

        // All three G-code blocks come from the first slice of the first material, and First
        // throws if either list is empty.
        m.GCodeLayer = fdecodegc(m, jc.material.First().slice.First().gcode.layergcode.currentvalue);
        m.GCodeEnd = fdecodegc(m, jc.material.First().slice.First().gcode.endgcode.currentvalue);
        m.GCodeStart = fdecodegc(m, jc.material.First().slice.First().gcode.startgcode.currentvalue);

        m.SizeZ = (float)printerinfo.machineheight.currentvalue;
        m.SizeX = (float)printerinfo.machinewidth.currentvalue;
        m.SizeY = (float)printerinfo.machinedepth.currentvalue;
        m.PixelsX = printerinfo.resolutionx.currentvalue;
        m.PixelsY = printerinfo.resolutiony.currentvalue;
        m.Name = printerinfo.machinename.currentvalue;
        // Project type 0 means no mirroring, 1 mirrors X and 2 mirrors Y. Any other value leaves
        // the Machine's existing flip flags.
        if (printerinfo.projecttype.currentvalue.Equals(0))
        {
            m.FlipX = false;
            m.FlipY = false;
        }
        else if (printerinfo.projecttype.currentvalue.Equals(1))
        {
            m.FlipX = true;
            m.FlipY = false;

        }
        else if (printerinfo.projecttype.currentvalue.Equals(2))
        {
            m.FlipX = false;
            m.FlipY = true;
        }

        // Profiles already on the Machine are dropped, so the result holds one profile per slice,
        // named from that slice.
        if(jc.material[0].slice.Count > 0 )
        {
            m.printprofiles.Clear();
        }
        foreach (var s in jc.material[0].slice)
        {
            PrintJobSettings p1 = s;
            var pr = new PrintProfile(m);
            pr.PName = p1.name;
            UpdatePrintProfile(pr, p1);

            m.printprofiles.Add(pr);
        }
        return m;
    }


    private static void UpdatePrintProfile(PrintProfile self, PrintJobSettings printprofile)
    {
        // Layer height is scaled by 1000, so 0.05 becomes 50.
        self.LayerThickness = (((float)printprofile.print.layerheight.currentvalue * 1000f));
        self.AntiAliasing = PrintProfile.FromSampleCount(printprofile.advanced.antialiaslevel.currentvalue);
        // Both XY compensations are set only when enabled; otherwise the profile keeps the values
        // it already had.
        if (printprofile.advanced.bbottominnerouttercircleoffsetenable.currentvalue == true)
        {
            self.XYCompensationBottom = ((float)printprofile.advanced.bottomouttercircleoffset.currentvalue);
            self.XYCompensation = ((float)printprofile.advanced.outtercircleoffset.currentvalue);
        }
        if (printprofile.advanced.enable_scale_compensation.currentvalue == true)
        {
            self.ShrinkageScaleCorrection = true;
            // Percent values become factors, so 100.5 gives 1.005.
            self.ShrinkageScaleX = ((float)printprofile.advanced.compensation_x.currentvalue) / 100f;
            self.ShrinkageScaleY = ((float)printprofile.advanced.compensation_y.currentvalue) / 100f;
            self.ShrinkageScaleZ = ((float)printprofile.advanced.compensation_z.currentvalue) / 100f;
        }
        // Wait mode 1 uses light-off times between layers and zeros all four rest times. Any other
        // mode takes the times from the rest-after-retract, after-lift and before-lift fields.
        // Each time is seconds times 1000, truncated to int, so 1.25 becomes 1250.
        if (printprofile.print.printwaitmode.currentvalue == 1)
        {
            self.ExposureOffTimeBetweenLayersBottom = (int)((printprofile.print.bottomlightofftime.currentvalue) * 1000);
            self.ExposureOffTimeBetweenLayers = (int)((printprofile.print.lightofftime.currentvalue) * 1000);
            self.RestTimeAfterLift = 0;
            self.RestTimeAfterLiftBottom = 0;
            self.RestTimeBeforeLift = 0;
            self.RestTimeBeforeLiftBottom = 0;
        }
        else
        {
            self.ExposureOffTimeBetweenLayersBottom = (int)((printprofile.print.bottomresttimeafterretract.currentvalue) * 1000);
            self.ExposureOffTimeBetweenLayers = (int)((printprofile.print.normalresttimeafterretract.currentvalue) * 1000);
            self.RestTimeAfterLift = (int)((printprofile.print.normalresttimeafterlift.currentvalue) * 1000);
            self.RestTimeAfterLiftBottom = (int)((printprofile.print.bottomresttimeafterlift.currentvalue) * 1000);
            self.RestTimeBeforeLift = (int)((printprofile.print.normalresttimebeforelift.currentvalue) * 1000);
            self.RestTimeBeforeLiftBottom = (int)((printprofile.print.bottomresttimebeforelift.currentvalue) * 1000);
        }

        //下拉速度1
        self.ZLiftSpeedBottom = (float)printprofile.print.bottomlayerliftspeed.currentvalue;
        //下抬速度2
        self.ZLiftSpeedFastBottom = (float)printprofile.print.bottomlayerliftspeed2.currentvalue;
        // 上抬速度2 
        self.ZLiftSpeedRetractBottom = (float)printprofile.print.bottomlayerdropspeed2.currentvalue;
        // 上抬速度      ---  dlp的上抬分两段，实际上就是已下抬的方向   dlp 的 上抬速度1 /速度 
        self.ZLiftSpeedRetractFastBottom = (float)printprofile.print.bottomlayerdropspeed.currentvalue;

        // 下拉高度
        self.ZLiftDistanceBottom = (float)printprofile.print.bottomlayerliftheight.currentvalue;
        //下拉高度2
        self.ZLiftDistanceFastBottom = (float)printprofile.print.bottomlayerliftheight2.currentvalue;

        // 为0 unitr默认一级上抬
        self.TwoStageLifting = self.ZLiftDistanceFastBottom  > 0 ? true : false;

        //上抬下降高度      dlp的上抬分两段，实际上就是已下抬的方向  -- dlp 的 上抬高度2
        self.ZLiftDistanceRetractSlowBottom =  (float)printprofile.print.bottomlayerdropheight2.currentvalue;
        // 上抬高度      ---  dlp的上抬分两段，实际上就是已下抬的方向   dlp 的 上抬第一段高度
        self.ZLiftDistanceRetractFastBottom = 0;

        //普通层
        // 下抬减速
        self.ZLiftSpeed = (float)printprofile.print.normallayerliftspeed.currentvalue;
        //下抬速度
        self.ZLiftSpeedFast = (float)printprofile.print.normallayerliftspeed2.currentvalue;
        // 上抬速度2
        self.ZLiftSpeedRetract = (float)printprofile.print.normallayerdropspeed2.currentvalue;
        // 上抬速度      ---  dlp的上抬分两段，实际上就是已下抬的方向   dlp 的 上抬速度1 /速度
        self.ZLiftSpeedRetractFast = (float)printprofile.print.normallayerdropspeed.currentvalue;

        // 下拉高度
        self.ZLiftDistance = (float)printprofile.print.normallayerliftheight.currentvalue;

        // 下抬高度2
        self.ZLiftDistanceFast = (float)printprofile.print.normallayerliftheight2.currentvalue;

        // 为0 unitr默认一级上抬
        self.TwoStageLifting = self.ZLiftDistanceFast > 0 ? true : false;

        // 上抬下降高度2      dlp的上抬分两段，实际上就是已下抬的方向  -- dlp 的 上抬高度2
        self.ZLiftDistanceRetractSlow = (float)printprofile.print.normallayerdropheight2.currentvalue;
        // 上抬高度      ---  dlp的上抬分两段，实际上就是已下抬的方向   dlp 的 上抬第一段高度
        self.ZLiftDistanceRetractFast = 0;

        // Bottom layer count and transition count are copied as given. Exposure times use the same
        // seconds-to-milliseconds truncation.
        self.ExposureNrOfBottomLayers = (printprofile.print.bottomlayercount.currentvalue);
        self.ExposureTimeBottom = (int)((printprofile.print.bottomlayerexposuretime.currentvalue) * 1000);
        self.ExposureTime = (int)((printprofile.print.normalexposuretime.currentvalue) * 1000);
        self.TransitionLayers = (printprofile.print.transitionlayercount.currentvalue);

        self.Density = (float)printprofile.resin.resindensity.currentvalue;
        self.Cost = (float)printprofile.resin.resincost.currentvalue;
        // The currency symbol is fixed, whatever the input file says.
        self.CostCurrency = "￥";
        // The first retract stage covers whatever part of the total lift the second stage does
        // not. For example, lift 5 plus fast 3 minus slow 2 gives 6, and a slow stage larger than
        // the total clamps to 0. This replaces the zero assigned earlier.
        self.ZLiftDistanceRetractFastBottom = Math.Max(0f,
            self.ZLiftDistanceBottom + self.ZLiftDistanceFastBottom -
            self.ZLiftDistanceRetractSlowBottom);

        self.ZLiftDistanceRetractFast = Math.Max(0f, self.ZLiftDistance +
            self.ZLiftDistanceFast - self.ZLiftDistanceRetractSlow);

        // When the second-stage retract speed is 0 but the first is set, the first speed moves
        // into ZLiftSpeedRetract and ZLiftSpeedRetractFast is cleared. A single configured retract
        // speed therefore ends up in ZLiftSpeedRetract.
        if (self.ZLiftSpeedRetract == 0f && self.ZLiftSpeedRetractFast > 0f)
        {
            self.ZLiftSpeedRetract = self.ZLiftSpeedRetractFast;
            self.ZLiftSpeedRetractFast = 0f;
        }

        // The bottom-layer retract speeds get the same move.
        if (self.ZLiftSpeedRetractBottom == 0f && self.ZLiftSpeedRetractFastBottom > 0f)
        {
            self.ZLiftSpeedRetractBottom = self.ZLiftSpeedRetractFastBottom;
            self.ZLiftSpeedRetractFastBottom = 0f;
        }

    }

    /// <summary>
    /// Strips the literal base64 marker text but decodes nothing. '~@#n' becomes a platform
    /// newline, and each $(NAME) placeholder becomes its angle-bracket tag, such as $(ZPOS) to
    /// &lt;ZPos&gt;. It also sets GCodeExportForDlp on the Machine passed in.
    /// </summary>
    static string fdecodegc(Machine m, string gc)
    {
        m.GCodeExportForDlp = true;
        gc = gc.Replace("encoding:utf-8;base64", string.Empty).Replace("~@#n", Environment.NewLine);
        gc = gc.Replace("$(LIFTSPEED)", "<LiftSpeed>");
        gc = gc.Replace("$(EXPOSURETIME)", "<ExpTime>");
        gc = gc.Replace("$(ZPOS)", "<ZPos>");
        gc = gc.Replace("$(ZSLOWUPDIST)", "<ZAfterLift>");
        gc = gc.Replace("$(LIFTHEIGHT)", "<LiftHeight>");
        gc = gc.Replace("$(WAXPOS)", "<WaxPos>");
        gc = gc.Replace("$(UVOFF)", "<UVOff>");
        gc = gc.Replace("$(UVON)", "<UVOn>");
        gc = gc.Replace("$(TRANSITION_LAYER_COUNT)", "<TransLayerCount>");
        return gc;
    }
}
