/*
 * Holds three things: XML mappings in the 3MF core namespace for build items, triangle lists and
 * vertex lists; a thin instance wrapper over a native SDK library; and a GDI object counter that
 * works only under a debugger. All int-returning wrappers except QueryImageIndex send the native
 * status through CheckSdkResult or CheckLegacyResult into CheckResult, which returns 0 and throws
 * for any other code. Callbacks handed to native code are kept in static fields (layerCallback,
 * CallbackHolder.Callback), so they stay referenced after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Serializes as a build element whose item children map one-to-one onto Items; XmlSerializer
/// matches these elements only when their namespace also matches.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute(ElementName="build", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Build {
    
    private System.Collections.Generic.List<BuildItem> items;

    [System.Xml.Serialization.XmlElementAttribute(ElementName="item", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<BuildItem> Items {
        get {
            return items;
        }
        set {
            this.items = value;
        }
    }
}

/// <summary>
/// Instance wrapper over the native slicer; every nonzero status from the SDK calls becomes an
/// exception, so callers see only 0 or a throw, except QueryImageIndex, which returns the index.
/// </summary>
internal sealed class ResinSlicerSdk
{
    /// <summary>
    /// Static so the last delegate passed to GenerateLayers stays reachable after the native call
    /// returns; otherwise the garbage collector could collect it while native code still holds its
    /// function pointer. It is shared by all instances, so each GenerateLayers call replaces it.
    /// </summary>
    private static ResinSlicerSdk.LayerCallback layerCallback;

    /// <summary>
    /// Ansi marshals these strings as single-byte char strings, while the Unicode imports below
    /// pass UTF-16 strings; each must match what its native export expects.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SetResinData(string name, int color, double density, int iSoftID);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int Open(int index);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SetTempDirectory(string tempr);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SetFile(string filename);
    /// <summary>
    /// Receives a raw pointer to triangle data plus a face count; the caller owns that memory and
    /// must keep it valid at least for the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SetSTLInfo_And_PrintCompensation(System.IntPtr triangles, uint face_count, float scalefactor, float fOffset_X, float fOffset_Y, float fOffset_Z, float fRotation_0, float fRotation_1, float fRotation_2, float height);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SetResinName(string name);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SetThreadNumber(int number);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int GetAvailableImageIndex(int number);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int GenerateLayerData(int layerIndex, int curIndex, System.IntPtr triangles, int face_count, ResinSlicerSdk.LayerCallback callback);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int WaitAllFinished(int number);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int GeneratePrintFile();
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern void Close();

    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int Load3wn(string wn);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern int SaveTempFile(string path);
    /// <summary>
    /// These three use Cdecl, unlike the Winapi imports around them; a convention that does not
    /// match the native export leaves the stack unbalanced on return.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    static extern void GetResinData(System.IntPtr targetIndex, System.Text.StringBuilder name, out double density);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    static extern System.IntPtr GetResinMaterial();
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    static extern System.IntPtr GetQuality();
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    static extern double GetLayerHeight();
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    private static extern void GetPrintData(ref short pixels, ref int numbers, ref float thickness);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    private static extern void GetCompensation(ref float XComp, ref float YComp);
    [System.Runtime.InteropServices.DllImport("SuperfineSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Winapi)]
    private static extern void Close3wn();

    public delegate void LayerCallback(float progress);

    public int WriteResinData(string name, int color, double density, int iSoftID)
    {
        return CheckSdkResult(SetResinData(name, color, density, iSoftID));
    }
    public int OpenDevice(int index)
    {
        return CheckSdkResult(Open(index));
    }
    public int UseTempDirectory(string tempr)
    {
        return CheckSdkResult(SetTempDirectory(tempr));
    }
    public int SelectFile(string filename)
    {
        return CheckSdkResult(SetFile(filename));
    }
    public int ApplyStlInfo(System.IntPtr triangles, uint face_count, float scalefactor, float fOffset_X, float fOffset_Y, float fOffset_Z, float fRotation_0, float fRotation_1, float fRotation_2, float height)
    {
        return CheckSdkResult(SetSTLInfo_And_PrintCompensation(triangles, face_count, scalefactor, fOffset_X, fOffset_Y, fOffset_Z, fRotation_0, fRotation_1, fRotation_2, height));
    }
    public int ApplyResinName(string name)
    {
        return CheckSdkResult(SetResinName(name));
    }
    public int ApplyThreadCount(int number)
    {
        return CheckSdkResult(SetThreadNumber(number));
    }
    public int QueryImageIndex(int number)
    {
        return GetAvailableImageIndex(number);
    }
    public int WaitForCompletion(int number)
    {
        return CheckSdkResult(WaitAllFinished(number));
    }
    /// <summary>
    /// The callback is stored in the static field before the native call, so the delegate native
    /// code receives is the one kept alive; progress arrives through it as a float.
    /// </summary>
    public int GenerateLayers(int layerIndex, int curIndex, IntPtr triangles, int face_count, ResinSlicerSdk.LayerCallback callback)
    {
        layerCallback = callback;
        return CheckSdkResult(GenerateLayerData(layerIndex, curIndex, triangles, face_count, layerCallback));
    }

    public int BuildPrintFile()
    {
        return CheckSdkResult(GeneratePrintFile());
    }
    public void CloseSession()
    {
        Close();
    }

    public int LoadModel(string wn)
    {
        return CheckLegacyResult(Load3wn(wn));
    }
    public int SaveTempCopy(string path)
    {
        return CheckLegacyResult(SaveTempFile(path));
    }
    /// <summary>
    /// Copies the native ANSI strings from GetResinMaterial into name and from GetQuality into
    /// barcode, and sets density from GetLayerHeight; a null pointer gives a null string.
    /// </summary>
    public void ReadResinInfo(ref string name, ref string barcode, out double density)
    {
        name = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(GetResinMaterial());
        barcode = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(GetQuality());
        density = GetLayerHeight();
    }
    /// <summary>
    /// The caller's variables are passed by reference, so the native call writes its results
    /// straight into them; no status is returned or checked.
    /// </summary>
    public void ReadPrintData(ref short pixels, ref int numbers, ref float thickness)
    {
        GetPrintData(ref pixels, ref numbers, ref thickness);
    }
    public void ReadCompensation(ref float XComp, ref float YComp)
    {
        GetCompensation(ref XComp, ref YComp);
    }
    public void CloseLegacySession()
    {
        Close3wn();
    }

    /// <summary>
    /// Used for the general SDK calls; LoadModel and SaveTempCopy go through CheckLegacyResult
    /// instead, which differs only in the resource string passed along.
    /// </summary>
    private int CheckSdkResult(int errorCode)
    {
        return CheckResult(errorCode, ResourceStrings.ResourceString228());
    }
    private int CheckLegacyResult(int errorCode)
    {
        return CheckResult(errorCode, ResourceStrings.ResourceString225());
    }
    /// <summary>
    /// Returns 0 unchanged. Any other code becomes its SdkErrorCode name if the enum defines that
    /// value, or UnknownError if not, and is thrown as System.Exception with that name as the
    /// message; for example, an undefined code throws with message UnknownError.
    /// </summary>
    private int CheckResult(int errorCode, string path)
    {
        if (errorCode == 0)
        {
            return errorCode;
        }
        SdkErrorCode errMap = SdkErrorCode.UnknownError;
        if(System.Enum.IsDefined(typeof(SdkErrorCode), errorCode))
        {
            errMap = (SdkErrorCode)errorCode;
        }
        throw new System.Exception(errMap.ToString());
    }
}

/// <summary>
/// Serializes as an item element: objectid is parsed as an int and transform stays the raw
/// attribute string, so a non-integer objectid makes deserialization fail.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute(ElementName="item", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class BuildItem {
    
    private int objectId;
    
    private string transform;

    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="objectid")]
    public int Objectid {
        get {
            return this.objectId;
        }
        set {
            this.objectId = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="transform")]
    public string Transform {
        get {
            return this.transform;
        }
        set {
            this.transform = value;
        }
    }
}

[System.Xml.Serialization.XmlRootAttribute(ElementName="triangles", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Triangles {
    
    private System.Collections.Generic.List<MeshTriangle> triangleList;

    /// <summary>
    /// Items and TriangleList read and write the same field, so both always see the same list;
    /// XmlIgnore keeps Items out of the XML, so the triangles are written once, as triangle
    /// elements.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Collections.Generic.List<MeshTriangle> Items { get { return this.triangleList; } set { this.triangleList = value; } }

    [System.Xml.Serialization.XmlElementAttribute(ElementName="triangle", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<MeshTriangle> TriangleList {
        get {
            return this.triangleList;
        }
        set {
            this.triangleList = value;
        }
    }
}

[System.Xml.Serialization.XmlRootAttribute(ElementName="vertices", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Vertices {
    
    private System.Collections.Generic.List<Vertex> vertexList;

    /// <summary>
    /// Same aliasing as in Triangles: Items is an unserialized second name for the list that
    /// VertexList writes as vertex elements.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public System.Collections.Generic.List<Vertex> Items { get { return this.vertexList; } set { this.vertexList = value; } }

    [System.Xml.Serialization.XmlElementAttribute(ElementName="vertex", Namespace="http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public System.Collections.Generic.List<Vertex> VertexList {
        get {
            return this.vertexList;
        }
        set {
            this.vertexList = value;
        }
    }
}

/// <summary>
/// Counts GDI objects per object type on a device context, doing work only while a debugger is
/// attached; the result lands in the static ObjectCount.
/// </summary>
public static class GdiHandlePrinter
{
    [System.Runtime.InteropServices.DllImport("User32")]
    public static extern int GetGuiResources(System.IntPtr Process, int Flags);

    [System.Runtime.InteropServices.DllImport("gdi32.dll")]
    private static extern int EnumObjects(System.IntPtr hdc, int nObjectType, EnumObjectsCallback lpObjectFunc, System.IntPtr lParam);
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr GetDC(IntPtr hWnd);

    private delegate int EnumObjectsCallback(System.IntPtr hObject, System.IntPtr lParam);
    /// <summary>
    /// Keeps the EnumObjects delegate in a static field, so it is created once on the first trace
    /// and stays referenced while native code calls it.
    /// </summary>
    static class CallbackHolder
    {
        public static EnumObjectsCallback Callback;
    }
    public static GdiObjectType CurrentObjectType = GdiObjectType.Pen;
    public static int ObjectCount = 0;

    public static void TraceGdiObjects(IntPtr hdc)
    {
        // 0 and 1 select the GDI-object and USER-object counts for GetGuiResources.
        const int flgGDIHandle = 0;
        const int flgUserHandle = 1;
        if (!System.Diagnostics.Debugger.IsAttached)
        {
            return;
        }
        GetGuiResources(System.Diagnostics.Process.GetCurrentProcess().Handle, flgGDIHandle);
        GetGuiResources(System.Diagnostics.Process.GetCurrentProcess().Handle, flgUserHandle);
        var CurrentDisplayDC = GetDC(hdc);
        var func = CallbackHolder.Callback ?? (CallbackHolder.Callback = CountObject);
        // ObjectCount is reset before each type, so after the loop it holds the count for the last
        // type enumerated.
        foreach (GdiObjectType type in System.Enum.GetValues(typeof(GdiObjectType)))
        {
            ObjectCount = 0;
            EnumObjects(CurrentDisplayDC, (int)type, func, IntPtr.Zero);
        }
    }

    /// <summary>
    /// EnumObjects calls this once per object; returning nonzero tells it to keep enumerating, so
    /// every object of the type is counted.
    /// </summary>
    public static int CountObject(IntPtr hObject, IntPtr lParam)
    {
        ObjectCount++;
        return 1;
    }
}
