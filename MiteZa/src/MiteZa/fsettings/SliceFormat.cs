/*
 * Enumerates 56 slice output formats, with values 0 to 55 in declaration order. Each member has
 * three attributes: a Category of Pixel or Vector (only five are Vector), a display label, and a
 * UiOptionAttribute. The Description of that attribute is a short lowercase tag, and its IsHidden
 * flag is true for 39 members and false for 17. Tags are not unique, so mapping a tag back to a
 * format must allow several matches. Because values are implicit, inserting a member anywhere but
 * the end renumbers all the members that follow.
 */
using System;
using System.ComponentModel;

namespace MiteZa.fsettings
{
    [Serializable]
    public enum SliceFormat
    {
		/// <summary>
		/// Png8, Png24 and Png32 differ in bit depth per their labels. They share the tag png with
		/// CWS and Png24_MonoScreenXDir, so that tag alone cannot pick one member.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("PNG8bit", null, null)]
		[UiOptionAttribute(Description = "png", IsHidden = false)]
		Png8,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("PNG24bit", null, null)]
		[UiOptionAttribute(Description = "png", IsHidden = false)]
		Png24,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("PNG32bit", null, null)]
		[UiOptionAttribute(Description = "png", IsHidden = false)]
		Png32,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("CWSPackaging", null, null)]
		[UiOptionAttribute(Description = "png", IsHidden = false)]
		CWS,
		/// <summary>
		/// The three members starting here are hidden; the first two share one tag and the third
		/// has its own.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".Photon", null, null)]
		[UiOptionAttribute(Description = "photon", IsHidden = true)]
		Photon,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".Photon V2", null, null)]
		[UiOptionAttribute(Description = "photon", IsHidden = true)]
		Photon_V2,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PhotonS", null, null)]
		[UiOptionAttribute(Description = "photons", IsHidden = true)]
		PhotonS,
		/// <summary>
		/// Cbddlp and Cbddlp_V2 share the tag cbddlp and are both hidden.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".Cbddlp", null, null)]
		[UiOptionAttribute(Description = "cbddlp", IsHidden = true)]
		Cbddlp,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".Cbddlp V2", null, null)]
		[UiOptionAttribute(Description = "cbddlp", IsHidden = true)]
		Cbddlp_V2,
		/// <summary>
		/// Svg is the first Vector member; the Vector category holds only Svg, Slc, GCode_SLA, CHF
		/// and CLI, and all five are visible.
		/// </summary>
		[Category("Vector")]
		[LocalizedDescriptionAttribute(".SVG", null, null)]
		[UiOptionAttribute(Description = "svg", IsHidden = false)]
		Svg,
		[Category("Vector")]
		[LocalizedDescriptionAttribute(".SLC", null, null)]
		[UiOptionAttribute(Description = "slc", IsHidden = false)]
		Slc,
		[Category("Vector")]
		[LocalizedDescriptionAttribute("GCodeForSLAPrinters", null, null)]
		[UiOptionAttribute(Description = "gcode", IsHidden = false)]
		GCode_SLA,
		/// <summary>
		/// PWS shares the tag pws with a later hidden member whose name also begins with PWS.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PWS", null, null)]
		[UiOptionAttribute(Description = "pws", IsHidden = true)]
		PWS,
		/// <summary>
		/// CTB and CTBSdk both use the tag ctb.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".CTB", null, null)]
		[UiOptionAttribute(Description = "ctb", IsHidden = true)]
		CTB,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PHZ_SonicMini", null, null)]
		[UiOptionAttribute(Description = "phz", IsHidden = true)]
		PHZ_SonicMini,
		/// <summary>
		/// Bmp1 and Bmp1_Reversed share the tag bmp, and Tiff1 and Tiff1_Reversed share tiff; each
		/// pair differs only by the Reversed variant in name and label.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Bmp1bit", null, null)]
		[UiOptionAttribute(Description = "bmp", IsHidden = false)]
		Bmp1,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Bmp1bit_Reversed", null, null)]
		[UiOptionAttribute(Description = "bmp", IsHidden = false)]
		Bmp1_Reversed,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Tiff1bit", null, null)]
		[UiOptionAttribute(Description = "tiff", IsHidden = false)]
		Tiff1,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Tiff1bit_Reversed", null, null)]
		[UiOptionAttribute(Description = "tiff", IsHidden = false)]
		Tiff1_Reversed,
        /// <summary>
        /// PW0 shares the tag pw0 with a later hidden member whose name also begins with PW0.
        /// </summary>
        [Category("Pixel")]
        [LocalizedDescriptionAttribute(".PW0", null, null)]
		[UiOptionAttribute(Description = "pw0", IsHidden = true)]
		PW0,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PWMO", null, null)]
		[UiOptionAttribute(Description = "pwmo", IsHidden = true)]
		PWMO,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PWMS", null, null)]
		[UiOptionAttribute(Description = "pwms", IsHidden = true)]
		PWMS,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PWMX", null, null)]
		[UiOptionAttribute(Description = "pwmx", IsHidden = true)]
		PWMX,
		/// <summary>
		/// The member is spelled ThreeWn because a C# identifier cannot begin with a digit; its
		/// label and tag keep the leading 3.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".3wn", null, null)]
		[UiOptionAttribute(Description = "3wn", IsHidden = true)]
		ThreeWn,
		/// <summary>
		/// This is the fifth member that uses the tag png.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("PNG24bitForMonoScreenXDir", null, null)]
		[UiOptionAttribute(Description = "png", IsHidden = false)]
		Png24_MonoScreenXDir,
		[Category("Vector")]
		[LocalizedDescriptionAttribute("CircularHatchFile", null, null)]
		[UiOptionAttribute(Description = "chf", IsHidden = false)]
		CHF,
		/// <summary>
		/// CTBSdk's label mentions V4 and SDK, yet it uses the same tag, ctb, as CTB.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".CTB V4 (SDK)", null, null)]
		[UiOptionAttribute(Description = "ctb", IsHidden = true)]
		CTBSdk,
        [Category("Pixel")]
        [LocalizedDescriptionAttribute(".PWMA", null, null)]
        [UiOptionAttribute(Description = "pwma", IsHidden = true)]
        PWMA,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PMSQ", null, null)]
		[UiOptionAttribute(Description = "pmsq", IsHidden = true)]
		PMSQ,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PWMB", null, null)]
		[UiOptionAttribute(Description = "pwmb", IsHidden = true)]
		PWMB,
		/// <summary>
		/// CXDLP and CXDLP_V3 share cxdlp, but CXDLP_V4 uses cxdlpv4, so the three versions do not
		/// map to one tag.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".CXDLP", null, null)]
		[UiOptionAttribute(Description = "cxdlp", IsHidden = true)]
		CXDLP,
		/// <summary>
		/// PWU's member name differs from both its label and its tag, dlp.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".DLP (Photon Ultra)", null, null)]
		[UiOptionAttribute(Description = "dlp", IsHidden = true)]
		PWU,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PM3", null, null)]
		[UiOptionAttribute(Description = "pm3", IsHidden = true)]
		PM3,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PM3M", null, null)]
		[UiOptionAttribute(Description = "pm3m", IsHidden = true)]
		PM3M,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".OSF", null, null)]
		[UiOptionAttribute(Description = "osf", IsHidden = true)]
		OSF,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".DL2P (Photon D2)", null, null)]
		[UiOptionAttribute(Description = "dl2p", IsHidden = true)]
		DL2P,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PMX2", null, null)]
		[UiOptionAttribute(Description = "pmx2", IsHidden = true)]
		PMX2,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PM3R", null, null)]
		[UiOptionAttribute(Description = "pm3r", IsHidden = true)]
		PM3R,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".CXDLP_V3", null, null)]
		[UiOptionAttribute(Description = "cxdlp", IsHidden = true)]
		CXDLP_V3,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PM5", null, null)]
		[UiOptionAttribute(Description = "pm5", IsHidden = true)]
		PM5,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PM5S", null, null)]
		[UiOptionAttribute(Description = "pm5s", IsHidden = true)]
		PM5S,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PM3N", null, null)]
		[UiOptionAttribute(Description = "pm3n", IsHidden = true)]
		PM3N,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PX6S", null, null)]
		[UiOptionAttribute(Description = "px6s", IsHidden = true)]
		PX6S,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".GOO", null, null)]
		[UiOptionAttribute(Description = "goo", IsHidden = true)]
		GOO,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".PRZ", null, null)]
		[UiOptionAttribute(Description = "prz", IsHidden = true)]
		PRZ,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".CXDLPV4", null, null)]
		[UiOptionAttribute(Description = "cxdlpv4", IsHidden = true)]
		CXDLP_V4,
		/// <summary>
		/// CLI is the last Vector member; every member after it is Pixel.
		/// </summary>
		[Category("Vector")]
		[LocalizedDescriptionAttribute(".CLI", null, null)]
		[UiOptionAttribute(Description = "cli", IsHidden = false)]
		CLI,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute(".M5SP", null, null)]
		[UiOptionAttribute(Description = "m5sp", IsHidden = true)]
		M5SP,
		/// <summary>
		/// Tiff8 and Tiff8_Reversed use the tag tif, not the tiff of the 1-bit pair, so the two
		/// TIFF families have different tags.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Tiff8bit", null, null)]
		[UiOptionAttribute(Description = "tif", IsHidden = false)]
		Tiff8,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Tiff8bitReversed", null, null)]
		[UiOptionAttribute(Description = "tif", IsHidden = false)]
		Tiff8_Reversed,
		/// <summary>
		/// PWSZ and PWSZ_Vector share the tag pwsz and are both hidden.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Anycubic Zipfile (layers as pixels in pw0IMG", null, null)]
		[UiOptionAttribute(Description = "pwsz", IsHidden = true)]
		PWSZ,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Anycubic Zipfile (layers as vectors in pwszIMG)", null, null)]
		[UiOptionAttribute(Description = "pwsz", IsHidden = true)]
		PWSZ_Vector,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Anycubic pw0 file", null, null)]
		[UiOptionAttribute(Description = "pw0", IsHidden = true)]
		PW0_Anycubic,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Anycubic pws file", null, null)]
		[UiOptionAttribute(Description = "pws", IsHidden = true)]
		PWS_Anycubic,
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Welbetia .3mf file", null, null)]
		[UiOptionAttribute(Description = "3mf", IsHidden = true)]
		Welbetia_3MF,
		/// <summary>
		/// The last member, value 55, is visible, and no other member uses its tag, rav.
		/// </summary>
		[Category("Pixel")]
		[LocalizedDescriptionAttribute("Pulse slicer zip file", null, null)]
		[UiOptionAttribute(Description = "rav", IsHidden = false)]
		PulseSlicer_RAV,
	}
}
