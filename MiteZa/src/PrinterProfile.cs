/*
 * Holds one printer profile as public read-write properties. A few plain strings sit alongside
 * typed parameter objects covering machine type and size, resolution, display correction,
 * build-area offsets, print and mirror type, slice format and support options. The class has no
 * logic of its own; other code fills and reads these values.
 */
using System.Windows.Forms;



/// <summary>
/// There is no constructor, so every property stays null until it is assigned.
/// </summary>
sealed class PrinterProfile
{

	public
	string vendor { get; set; }


	public
	string direction_type { get; set; }


	public
	string input_slice_suffixs { get; set; }


	public
	string output_slice_suffixs { get; set; }


	public
	string net_send_slice_suffixs { get; set; }


	public
	ItemOption netsending { get; set; }


	public
	ParameterSetting3 machinetype { get; set; }


	public
	ConfigItem2 machinename { get; set; }


	public
	ProjectType projecttype { get; set; }


	public
	IntValueParameter resolutionx { get; set; }


	public
	IntValueParameter resolutiony { get; set; }


	public
	ParameterDescriptor15 machinewidth { get; set; }


	public
	ParameterDescriptor15 machinedepth { get; set; }


	public
	NumericParameter3 machineheight { get; set; }


	public
	ToggleSetting3 blockxysizeRatio { get; set; }


	public
	ToggleParameter resolutionLock { get; set; }


	public
	ConfigItem3 sizeLock { get; set; }


	/// <summary>
	/// The enable switch comes first, then an x and y for each of the four corners. Each corner's
	/// coordinates use their own parameter types, and same-named axes on different corners do not
	/// always share a type.
	/// </summary>
	public
	SettingDescriptor bdisplaycorrectenable { get; set; }


	public
	DoubleParameter displaycorrectlefttopx { get; set; }


	public
	DisplayCorrectLeftTopY displaycorrectlefttopy { get; set; }


	public
	DisplayCorrectRightTopX displaycorrectrighttopx { get; set; }


	public
	SliderSetting displaycorrectrighttopy { get; set; }


	public
	DoubleParameter displaycorrectleftbottomx { get; set; }


	public
	DisplayCorrectLeftTopY displaycorrectleftbottomy { get; set; }


	public
	DisplayCorrectRightTopX displaycorrectrightbottomx { get; set; }


	public
	SliderSetting displaycorrectrightbottomy { get; set; }


	/// <summary>
	/// The offset enable is followed by left, right, top and bottom offsets, and each of these four
	/// sides has a different parameter type.
	/// </summary>
	public
	OptionItem3 bbuildareaoffsetenable { get; set; }


    public
    ParameterSpec buildareaoffsetleft { get; set; }


	public
	NumericParameter4 buildareaoffsetright { get; set; }


	public
	NumericParameter2 buildareaoffsettop { get; set; }


	public
	DoubleRangeSettings buildareaoffsetbottom { get; set; }


	public
	SettingItem7 printtype { get; set; }


	public
	SettingItem6 mirrortype { get; set; }


	public
	ParameterTemplate sliceformat { get; set; }


    public
    ParameterDescriptor10 zliftheightinsupportmode { get; set; }


	public
	ParameterDescriptor8 raftshape { get; set; }

        
	public 
	ConfigItem autoSupportMode { get; set; }


	public 
	ChoiceParameter autoSupportType { get; set; }


}
