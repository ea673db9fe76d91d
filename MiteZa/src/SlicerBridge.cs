/*
 * Wraps the native SuperfineSDK.dll slicing library behind instance methods, most of which pass
 * their arguments unchanged to a private P/Invoke declaration and return its integer status. The
 * banner comments split the imports into groups: slicer setup and layer generation with reading
 * values back from a loaded model file, applying slicing parameters, and writing, reading and
 * checking per-layer profile parameters. Only two pieces of managed state exist. One is the
 * printer model recorded after a successful SelectPrinterType. The other is a static reference to
 * the progress callback handed to GenerateLayers. All other state lives in the loaded library, and
 * this class checks no call order itself.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Holds no native handle of its own; every wrapped function is a static extern, so all instances
/// call into the same loaded library and differ only in _currentModel.
/// </summary>
internal sealed class SlicerBridge
{
    /// <summary>
    /// Last printer model accepted by SetPrinterType with status 0, or set directly through
    /// SetCurrentModel; this class never sends it back to the library.
    /// </summary>
    private PrinterModel _currentModel;

    //********************Load3wnPrameterType（预处理）**************************/

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetPrinterType")]
    private static extern int SetPrinterType(uint printerType);

    /// <summary>
    /// Strings here are marshalled in the system ANSI code page, while the path-taking imports such
    /// as SetTempDirectory and SetFile use Unicode.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "SetResinData", CharSet = CharSet.Ansi)]
    private static extern int SetResinData(string resinNo, int resinType, double resinDensity, int moldReleaseType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "OpenSlicer")]
    private static extern int OpenSlicer(int slicerType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetTempDirectory", CharSet = CharSet.Unicode)]
    private static extern int SetTempDirectory(string dir);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetFile", CharSet = CharSet.Unicode)]
    private static extern int SetFile(string stlpath);

    /// <summary>
    /// Takes an unmanaged pointer and a count, then eight floats in this order: scale, Z
    /// resolution, outline offset, rotation X/Y/Z and offset X/Y; all are passed by value, so
    /// nothing comes back through them.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "SetSTLInfo_And_PrintCompensation")]
    private static extern int SetSTLInfo_And_PrintCompensation(IntPtr file, uint num, float scale, float zResolution, float outLineOffsetValue, float rotateX, float rotateY, float rotateZ, float offestX, float offestY);


    /// <summary>
    /// No CharSet is given, so the string uses the DllImport default, which is ANSI.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "SetResinName")]
    private static extern int SetResinName(string resinName);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetThreadNumber")]
    private static extern int SetThreadNumber(int threads);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetAvailableImageIndex")]
    private static extern int GetAvailableImageIndex(int taskIndex);

    /// <summary>
    /// The delegate is marshalled to a native function pointer that the library can invoke with a
    /// float progress value; see GenerateLayers for how it is kept reachable.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "GenerateLayerData")]
    private static extern int GenerateLayerData(int layerNum, int sliceNum, IntPtr file, int taskNum, ProgressCallback proCallback);

    [DllImport("SuperfineSDK.dll", EntryPoint = "WaitAllFinished")]
    private static extern int WaitAllFinished(int taskNum);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GeneratePrintFile")]
    private static extern int GeneratePrintFile();

    [DllImport("SuperfineSDK.dll", EntryPoint = "CloseSlicer")]
    private static extern void CloseSlicer();

    [DllImport("SuperfineSDK.dll", EntryPoint = "Load3wn", CharSet = CharSet.Unicode)]
    private static extern int Load3wn(string filePath);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SaveTempFile", CharSet = CharSet.Unicode)]
    private static extern int SaveTempFile(string filePath);

    /// <summary>
    /// Declared Cdecl, unlike the entries without an explicit CallingConvention, which use the
    /// platform default. The StringBuilder is marshalled as a buffer sized by its Capacity for the
    /// library to fill, and the density comes back through the out parameter.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "GetResinData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern void GetResinData(IntPtr resinInfo, StringBuilder resinName, out double resinDensity);

    /// <summary>
    /// Returns a pointer to an ANSI string; ReadResinInfo converts it with Marshal.PtrToStringAnsi
    /// and does not free it.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "GetResinMaterial", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr GetResinMaterial();

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetQuality", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr GetQuality();

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetLayerHeight")]
    private static extern double GetLayerHeight();

    /// <summary>
    /// Each ref parameter passes the caller's current value in and lets the library overwrite it;
    /// the widths differ (short, int, float), so callers must use exactly these types.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "GetPrintData")]
    private static extern void GetPrintData(ref short pitchDis, ref int lightStrength, ref float lightTime);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetCompensation")]
    private static extern void GetCompensation(ref float offest, ref float printCompensation);

    [DllImport("SuperfineSDK.dll", EntryPoint = "Close3wn")]
    private static extern void Close3wn();

    //************************UpdateParameter（更新参数）**************************/

    [DllImport("SuperfineSDK.dll", EntryPoint = "UpdateSlicingParameters", CharSet = CharSet.Unicode)]
    private static extern int UpdateSlicingParameters(string profileName);


    //************************SaveProfilePrameterType（保存预处理）**************************/

    [DllImport("SuperfineSDK.dll", EntryPoint = "LoadProfile", CharSet = CharSet.Unicode)]
    private static extern int LoadProfile(string configPath);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SaveProfile", CharSet = CharSet.Unicode)]
    private static extern int SaveProfile(string configPath);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetProfileLayerParameters")]
    private static extern void SetProfileLayerParameters(int range, int layerThicknessType, double layerThickness);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetProfileCompensationParameters")]
    private static extern void SetProfileCompensationParameters(double printOffset, double printCompensation);

    /// <summary>
    /// The bool parameters have no MarshalAs, so each is marshalled as a 4-byte Win32 BOOL; the
    /// same holds for the ref bool outputs of GetProfileCuringParameters.
    /// </summary>
    [DllImport("SuperfineSDK.dll", EntryPoint = "SetProfileCuringParameters")]
    private static extern int SetProfileCuringParameters(uint layerNum, uint lightStrength, uint lightTime, bool isBurnSupport, bool isLowLight, bool isLowLightCondition, uint lightType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetProfilePeelingParameters")]
    private static extern int SetProfilePeelingParameters(uint layerNum, uint motorSpeedType, double resinDelayTime, uint moveSpeedType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetProfilePlatformAscendingParameters")]
    private static extern int SetProfilePlatformAscendingParameters(uint layerNum, uint layerType, double accDisValue, uint accSpeedType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "SetProfilePlatformDescendingParameters")]
    private static extern int SetProfilePlatformDescendingParameters(uint layerNum, uint motorSpeedType, uint resinDelDistance);

    //************************ReadProfilePrameterType（读取预处理）**************************/

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetProfileLayerParameters")]
    private static extern void GetProfileLayerParameters(ref uint range, ref uint layerThicknessType, ref double layerThickness);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetProfileCompensationParameters")]
    private static extern void GetProfileCompensationParameters(ref double printOffset, ref double printCompensation);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetProfileCuringParameters")]
    private static extern int GetProfileCuringParameters(uint layerNum, ref uint lightStrength, ref uint lightTime, ref bool isBurnSupport, ref bool isLowLight, ref bool isLowLightCondition, ref uint lightType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetProfilePeelingParameters")]
    private static extern int GetProfilePeelingParameters(uint layerNum, ref uint motorSpeedType, ref double resinDelayTime, ref uint moveSpeedType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetProfilePlatformAscendingParameters")]
    private static extern int GetProfilePlatformAscendingParameters(uint layerNum, ref uint layerType, ref double accDisValue, ref uint accSpeedType);

    [DllImport("SuperfineSDK.dll", EntryPoint = "GetProfilePlatformDescendingParameters")]
    private static extern int GetProfilePlatformDescendingParameters(uint layerNum, ref uint motorSpeedType, ref uint resinDelDistance);

    //************************CheckProfileType（检查预处理）**************************/

    [DllImport("SuperfineSDK.dll", EntryPoint = "CheckProfileType", CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.I1)]
    private static extern bool CheckProfileType(string profilepath);
    /// <summary>
    /// Returns the model recorded by the last successful SelectPrinterType or SetCurrentModel call,
    /// or the field's default value if neither has run.
    /// </summary>
    public PrinterModel GetCurrentModel()
    {
        var self = this;
        return self._currentModel;
    }

    /// <summary>
    /// Records the model locally without telling the library, so a value set here can differ from
    /// the printer type the library was last given.
    /// </summary>
    public void SetCurrentModel(PrinterModel model)
    {
        _currentModel = model;
    }

    /// <summary>
    /// Sends the model to the library and records it as current only when the returned status is 0.
    /// Any other status is returned unchanged and leaves the previous model in place. For example,
    /// if the current model is A and SetPrinterType returns 1 for B, GetCurrentModel still returns
    /// A.
    /// </summary>
    public int SelectPrinterType(PrinterModel model)
    {
        // The cast converts the model to the unsigned 32-bit integer that the import declares.
        var result = SetPrinterType((uint)model);
        if (result == 0)
        {
            var self = this;
            var selectedModel = model;
            {
                self.SetCurrentModel(selectedModel);
            }
        }

        return result;
    }

    public int ApplyResinData(string resinNo, int resinType, double resinDensity, int moldReleaseType)
        => SetResinData(resinNo, resinType, resinDensity, moldReleaseType);

    public int OpenSlicerSession(int slicerType)
        => OpenSlicer(slicerType);

    public int SetTempDirectoryPath(string dir)
        => SetTempDirectory(dir);

    public int SetInputFile(string stlPath)
        => SetFile(stlPath);

    /// <summary>
    /// Forwards all ten arguments in the same order; offsetX and offsetY map to the native offestX
    /// and offestY parameters.
    /// </summary>
    public int ConfigureStlAndCompensation(IntPtr file, uint num, float scale, float zResolution, float outLineOffsetValue,
        float rotateX, float rotateY, float rotateZ, float offsetX, float offsetY)
        => SetSTLInfo_And_PrintCompensation(file, num, scale, zResolution, outLineOffsetValue, rotateX, rotateY, rotateZ, offsetX, offsetY);

    public int ApplyResinName(string resinName)
        => SetResinName(resinName);

    public int ApplyThreadNumber(int threads)
        => SetThreadNumber(threads);

    /// <summary>
    /// Returns the native result for the task index directly; this class attaches no meaning to it.
    /// </summary>
    public int QueryAvailableImageIndex(int taskIndex)
        => GetAvailableImageIndex(taskIndex);

    /// <summary>
    /// Stores the delegate in the static _doprogress field before passing it on, so a managed
    /// reference remains if native code calls back after GenerateLayerData returns. Without that
    /// reference, the garbage collector could collect the marshalled delegate. Because the field is
    /// static, a later call from any instance replaces the stored callback.
    /// </summary>
    public int GenerateLayers(int layerNum, int sliceNum, IntPtr file, int taskNum, ProgressCallback progressCallback)
    {
        _doprogress = progressCallback;
        return GenerateLayerData(layerNum, sliceNum, file, taskNum, _doprogress);
    }

    public int WaitForSlicing(int taskNum)
        => WaitAllFinished(taskNum);

    public int CreatePrintFile()
        => GeneratePrintFile();

    /// <summary>
    /// A void import, so no status reaches the caller.
    /// </summary>
    public void DisposeSlicer()
        => CloseSlicer();

    public int LoadModelFile(string filePath)
        => Load3wn(filePath);

    public int SaveTempModel(string filePath)
        => SaveTempFile(filePath);

    /// <summary>
    /// Fills its three outputs from three separate native getters. The incoming values of the two
    /// ref strings are ignored and overwritten. Marshal.PtrToStringAnsi copies each string into a
    /// managed one and returns null for IntPtr.Zero, so a zero pointer from the library becomes
    /// null here.
    /// </summary>
    public void ReadResinInfo(ref string resinMaterial, ref string quality, out double layerHeight)
    {
        resinMaterial = Marshal.PtrToStringAnsi(GetResinMaterial());
        quality = Marshal.PtrToStringAnsi(GetQuality());
        layerHeight = GetLayerHeight();
    }

    /// <summary>
    /// Values pass by reference both ways, so the caller's variables end up holding whatever the
    /// library writes.
    /// </summary>
    public void ReadPrintData(ref short pitchDis, ref int lightStrength, ref float lightTime)
        => GetPrintData(ref pitchDis, ref lightStrength, ref lightTime);

    public void ReadCompensation(ref float offset, ref float printCompensation)
        => GetCompensation(ref offset, ref printCompensation);

    public void CloseModelSession()
        => Close3wn();

    public int ApplySlicingParameters(string profileName)
        => UpdateSlicingParameters(profileName);

    public int LoadProfileFile(string configPath)
        => LoadProfile(configPath);

    public int SaveProfileFile(string configPath)
        => SaveProfile(configPath);

    /// <summary>
    /// This and SetProfileCompensation wrap void imports, unlike the other profile setters, so no
    /// status can be reported for them.
    /// </summary>
    public void SetProfileLayer(int range, int layerThicknessType, double layerThickness)
        => SetProfileLayerParameters(range, layerThicknessType, layerThickness);

    public void SetProfileCompensation(double printOffset, double printCompensation)
        => SetProfileCompensationParameters(printOffset, printCompensation);

    /// <summary>
    /// layerNum selects which layer's settings are written; the returned int is the native status,
    /// passed through unchanged.
    /// </summary>
    public int SetProfileCuring(uint layerNum, uint lightStrength, uint lightTime, bool isBurnSupport, bool isLowLight, bool isLowLightCondition, uint lightType)
        => SetProfileCuringParameters(layerNum, lightStrength, lightTime, isBurnSupport, isLowLight, isLowLightCondition, lightType);

    public int SetProfilePeeling(uint layerNum, uint motorSpeedType, double resinDelayTime, uint moveSpeedType)
        => SetProfilePeelingParameters(layerNum, motorSpeedType, resinDelayTime, moveSpeedType);

    public int SetProfilePlatformAscending(uint layerNum, uint layerType, double accDisValue, uint accSpeedType)
        => SetProfilePlatformAscendingParameters(layerNum, layerType, accDisValue, accSpeedType);

    public int SetProfilePlatformDescending(uint layerNum, uint motorSpeedType, uint resinDelDistance)
        => SetProfilePlatformDescendingParameters(layerNum, motorSpeedType, resinDelDistance);

    public void ReadProfileLayer(ref uint range, ref uint layerThicknessType, ref double layerThickness)
        => GetProfileLayerParameters(ref range, ref layerThicknessType, ref layerThickness);

    public void ReadProfileCompensation(ref double printOffset, ref double printCompensation)
        => GetProfileCompensationParameters(ref printOffset, ref printCompensation);

    /// <summary>
    /// Same parameter order as SetProfileCuring, with the outputs returned by ref and the status
    /// returned as the result.
    /// </summary>
    public int ReadProfileCuring(uint layerNum, ref uint lightStrength, ref uint lightTime, ref bool isBurnSupport, ref bool isLowLight, ref bool isLowLightCondition, ref uint lightType)
        => GetProfileCuringParameters(layerNum, ref lightStrength, ref lightTime, ref isBurnSupport, ref isLowLight, ref isLowLightCondition, ref lightType);

    public int ReadProfilePeeling(uint layerNum, ref uint motorSpeedType, ref double resinDelayTime, ref uint moveSpeedType)
        => GetProfilePeelingParameters(layerNum, ref motorSpeedType, ref resinDelayTime, ref moveSpeedType);

    public int ReadProfilePlatformAscending(uint layerNum, ref uint layerType, ref double accDisValue, ref uint accSpeedType)
        => GetProfilePlatformAscendingParameters(layerNum, ref layerType, ref accDisValue, ref accSpeedType);

    public int ReadProfilePlatformDescending(uint layerNum, ref uint motorSpeedType, ref uint resinDelDistance)
        => GetProfilePlatformDescendingParameters(layerNum, ref motorSpeedType, ref resinDelDistance);

    /// <summary>
    /// The import's return is marshalled as a single byte (I1), so any non-zero byte from the
    /// library becomes true.
    /// </summary>
    public bool IsProfileType(string profilePath)
        => CheckProfileType(profilePath);

    // Callback functions
    private static ProgressCallback _doprogress;

    /// <summary>
    /// Has no UnmanagedFunctionPointer attribute, so native code calls it with the platform's
    /// default calling convention, passing one float progress value.
    /// </summary>
    public delegate void ProgressCallback(float progress);
}
