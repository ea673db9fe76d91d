/*
 * Declares two separate groups of types. The first is a set of P/Invoke bindings to Windows CNG
 * key storage (ncrypt.dll), with safe handle classes that free provider and key objects through
 * NCryptFreeObject. ThrowIfError turns native status codes into exceptions. The second is a set of
 * XmlSerializer-mapped classes for the 3MF core namespace, in which Model owns resources and a
 * build, and Mesh holds vertex and triangle lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Every native call here returns a uint status in which zero means success, so callers pass the
/// result to ThrowIfError.
/// </summary>
internal static class NCryptInterop
{
    #region Nested type: CryptoBufferDescriptor
    /// <summary>
    /// Sequential layout keeps the six 4-byte fields in their declared order, giving a 24-byte
    /// block when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CryptoBufferDescriptor
    {
        public uint Version;
        public int Size;
        public int Count;
        public int Flags;
        public int Reserved;
        public int Limit;
    }
    #endregion

    #region Nested type: SafeNCryptProviderHandle
    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true marks the handle as owned, so the runtime calls ReleaseHandle when it is
        /// disposed or finalized.
        /// </summary>
        public SafeNCryptProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 is treated as live and would
        /// be passed to ReleaseHandle.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Reports success to the runtime only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
    #endregion

    #region Nested type: SafeNCryptKeyHandle
    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
    #endregion

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle provider, string providerName, uint flags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// The out key handle is wrapped in SafeNCryptKeyHandle, so the caller owns it and must dispose
    /// it, and disposing frees it through NCryptFreeObject.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeNCryptKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);
    /// <summary>
    /// Status 0 returns silently, and any other status throws with the status written in decimal as
    /// the message.
    /// </summary>
    public static void ThrowIfError(uint status)
    {
        switch (status)
        {
            case 0:
                break;
            default:
                throw new InvalidOperationException(status.ToString());
        }
    }
}


/// <summary>
/// XmlSerializer maps the root "model" element of the 3MF core namespace onto this class, with
/// unit, xml:lang and xmlns attributes, and with loose character content going into Text.
/// </summary>
[XmlRoot(ElementName = "model", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Model
{
    private List<MetadataEntry> metadata;

    private Resources resources;
    private Build build;
    private string unit;
    private string lang;
    private string xmlns;

    private string text;

    [XmlElement(ElementName = "metadata", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public List<MetadataEntry> Metadata
    {
        get { return metadata; }
        set { metadata = value; }
    }

    [XmlElement(ElementName = "resources", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Resources Resources
    {
        get { return resources; }
        set { resources = value; }
    }

    [XmlElement(ElementName = "build", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Build Build
    {
        get { return build; }
        set { build = value; }
    }

    [XmlAttribute(AttributeName = "unit")]
    public string Unit
    {
        get { return unit; }
        set { unit = value; }
    }

    [XmlAttribute(AttributeName = "lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
    public string Lang
    {
        get { return lang; }
        set { lang = value; }
    }

    [XmlAttribute(AttributeName = "xmlns")]
    public string Xmlns
    {
        get { return xmlns; }
        set { xmlns = value; }
    }

    [XmlText]
    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    /// <summary>
    /// Returns 0 when Resources or its object list is null or empty. Otherwise it adds each
    /// object's TotalTriangleCount, so two objects reporting 12 and 8 give 20.
    /// </summary>
    public int SumObjectCounts()
    {
        var a = 0;
        if(Resources == null || Resources.Objects == null) return 0;
        
        if (Resources.Objects.Count > 0)
        {
            foreach (ModelObject2 b in Resources.Objects)
            {
                a += b.TotalTriangleCount();
            }       
        }
        return a;
    }
}

/// <summary>
/// Maps a "mesh" element, and each child property stays null when its element is absent from the
/// XML.
/// </summary>
[XmlRoot(ElementName = "mesh", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
public sealed class Mesh
{
    private Vertices2 vertices;

    private Triangles triangles;

    [XmlElement(ElementName = "vertices", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Vertices2 Vertices
    {
        get { return vertices; }
        set { vertices = value; }
    }
    [XmlElement(ElementName = "triangles", Namespace = "http://schemas.microsoft.com/3dmanufacturing/core/2015/02")]
    public Triangles Triangles
    {
        get { return triangles; }
        set { triangles = value; }
    }
}
