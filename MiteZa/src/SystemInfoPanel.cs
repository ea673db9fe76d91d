/*
 * An information panel that shows version details, OpenGL log lines and per-component debug text
 * in read-only text boxes, with a check box mirroring the LogOpenGLErrors setting. Activate places
 * the controls in a grid. Deactivate fills them and loads the check box from settings, and
 * CanActivate writes the check box back. Each label's name-changed handler passes the string held
 * in its text box, read with GetFileName, to the printer service's DeleteFile.
 */
using MiteZa.code;
using SkiaSharp;
using System;
using System.Reflection;

internal sealed class SystemInfoPanel : TreeItemBase
{
    /// <summary>
    /// Every control is created through the view registry when the panel is constructed, before
    /// Activate places it.
    /// </summary>
    private readonly GridLayout _layout = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
    private readonly IFileEntry _lblVersions = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText323(), null, null);
    private readonly TextBox2 _rtxtVersions = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313604154), string.Empty);
    private readonly IPreviewItem _cbOpenGLErrors = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313604141), ResourceStrings.ResourceText320(), false, string.Empty);
    private readonly IFileEntry _lblOpenGLInformation = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.GetText323(), null, null);
    private readonly TextBox2 _rtxtOpenGLInformation = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313604122), string.Empty);
    private readonly TextBox2 _rtxtLoadedAssemblies = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313604106), string.Empty);
    public SystemInfoPanel() : base("About", ResourceStrings.ResourceText049(), null, null)
    {
    }
    public override void Activate()
    {
        // The grid has two columns sized 70 and 30, and each array below gives the cells of one
        // row in order.
        _layout.AddColumns([70f,30f]);
        _layout.AddRow(new object[]{ResourceStrings.ResourceString110(), _lblVersions});
        _rtxtVersions.SetReadOnly(true);
        _rtxtVersions.SetOrder(150);
        _rtxtVersions.ScrollEnabled = true;
        _layout.AddRow(new object[] {_rtxtVersions});
        _layout.AddRow(new object[] {ResourceStrings.ResourceString111()});
        _layout.AddRow(new object[] {_cbOpenGLErrors, _lblOpenGLInformation});
        _rtxtOpenGLInformation.SetReadOnly(true);
        _rtxtOpenGLInformation.ScrollEnabled = true;
        _rtxtOpenGLInformation.SetOrder(150);
        _layout.AddRow(new object[] {_rtxtOpenGLInformation});
        _rtxtLoadedAssemblies.SetReadOnly(true);
        _rtxtLoadedAssemblies.ScrollEnabled = true;
        _rtxtLoadedAssemblies.SetOrder(150);
        _layout.AddRow(new object[] {ResourceStrings.ResourceText321()});
        _layout.AddRow(new object[] {_rtxtLoadedAssemblies});

        // Only the grid is handed to the panel's handle; the controls reach it as rows of that
        // grid.
        GetHandle().AddItems(new INamedObject[] {_layout});
    }

    private void OpenGLEntry_NameChanged(object sender, EventArgs e)
    {
        AppBootstrap.GetPrinterService().DeleteFile(_rtxtOpenGLInformation.GetFileName());
    }

    private void VersionsEntry_NameChanged(object sender, EventArgs e)
    {
        AppBootstrap.GetPrinterService().DeleteFile(_rtxtVersions.GetFileName());
    }

    /// <summary>
    /// Reads the build time from the informational version.
    /// </summary>
    /// <param name="assembly">The assembly.</param>
    private static DateTime GetLinkerTime(Assembly assembly)
    {
        AssemblyInformationalVersionAttribute? attribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
        if (attribute?.InformationalVersion != null)
        {
            string value = attribute.InformationalVersion;
            // Parsing starts six characters after the start of "; ", which is four characters past
            // the separator. If the separator is at index 5, the text from index 11 to the end
            // must match yyyy-MM-dd_HH-mm exactly. An index of 0 counts as absent, and Substring
            // throws ArgumentOutOfRangeException when fewer characters follow.
            var index = value.IndexOf("; ");
            if (index > 0)
            {
                value = value.Substring(index + 6);
                if (DateTime.TryParseExact(value, "yyyy-MM-dd_HH-mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
                {
                    return result;
                }
            }
        }
        // A missing attribute, a missing separator or an unparsable remainder gives
        // default(DateTime), which is then shown as the compiled time.
        return default;
    }

    public override void Deactivate()
    {
        _cbOpenGLErrors.SetIsSelected(PrintSession.GetAppSettings().LogOpenGLErrors);
        _lblVersions.AddNameChanged(VersionsEntry_NameChanged);
        _lblOpenGLInformation.AddNameChanged(OpenGLEntry_NameChanged);
        // The first SetFileName replaces the versions text with the canvas status text, and the
        // next two read it back and append one line each.
        _rtxtVersions.SetFileName(AppBootstrap.GetMainForm().Canvas.StatusText());
        // This is true only for Win32NT with a major version of 10 or higher.
        _rtxtVersions.SetFileName(_rtxtVersions.GetFileName() + "Is Windows: " + (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT && System.Environment.OSVersion.Version.Major >= 10) + System.Environment.NewLine);
        _rtxtVersions.SetFileName(_rtxtVersions.GetFileName() + "CompiledTime: " + GetLinkerTime(System.Reflection.Assembly.GetExecutingAssembly()) + System.Environment.NewLine);
        string mystr = string.Empty;
        // Each log entry is followed by a newline, so three entries give three lines, each ending
        // in a newline.
        foreach (string s in DebugDraw.LogEntries)
        {
            mystr = mystr + s + System.Environment.NewLine;
        }
        string t = string.Empty;
        // The foreach casts each component to ShaderProgram2, and the debug texts are joined with
        // no separator.
        foreach(ShaderProgram2 shader in ServiceLocator.Components)
        {
            t += shader.BuildDebugText();
        }
        _rtxtLoadedAssemblies.SetFileName(t);
        // The box turns MistyRose when AnyComponentReady reports true and LightGreen otherwise.
        if(ServiceLocator.AnyComponentReady())
        {
            _rtxtLoadedAssemblies.SkBackColor = SKColors.MistyRose;
        }
        else
        {
            _rtxtLoadedAssemblies.SkBackColor = SKColors.LightGreen;
        }
        _rtxtOpenGLInformation.SetFileName(mystr);
    }

    public override bool CanActivate()
    {
        FSettings fs = PrintSession.GetAppSettings();
        // Copies the check box state back into the app settings, and the method always returns
        // false.
        fs.LogOpenGLErrors = _cbOpenGLErrors.GetIsSelected();
        return false;
    }

    public override void Reset()
    {
        GetHandle().Refresh();
    }
}
