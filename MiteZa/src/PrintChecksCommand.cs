/*
 * A Slice menu command. When changed, it checks the current machine's connector type. An
 * unsupported connector gets an error message. A supported one opens the document under the
 * command's tag key and attaches a MachinePageViewModel built with ActiveProfile, but only when
 * IsActiveToolType<MachinePageViewModel>() returns true.
 */
using System.Collections.Generic;
using MiteZa.fsettings;

[MenuItem(CommandCategory.Slice, "\r\n        The print checks command allows you to run a number of print checks. You can use this if you don't want these checks, like cups\r\nisland or intersections to be calculated live while you edit. This can save calculation time when working with large files. \r\n\r\n",
    0)]
internal sealed class PrintChecksCommand : DocumentBase
{
    /// <summary>
    /// Static, so one profile value is shared by every instance of this command and read each time
    /// a dialog is built.
    /// </summary>
    private static string activeProfile;

    public PrintChecksCommand() : base(StringPool.GetString(313595570))
    {
        SetTag(StringPool.GetString(313695613));
        SetDescription(StringPool.GetString(313695593));
        DefaultHeight = 1000;

        SetCategory(ResourceStrings.LocalizedString1252());
        SetItemType(typeof(SupportIcon));
    }

    public static string ActiveProfile
    {
        get
        {
            return activeProfile;
        }
        set
        {
            activeProfile = value;
        }
    }

    public override string GetToolName()
    {
        return ResourceStrings.ResourceText067();
    }

    public override string GetToolDescription()
    {
        return ResourceStrings.ResourceText068();
    }

    protected override void OnChanged(System.EventArgs a)
    {
        base.OnChanged(a);
        // Only these four connector types go on to open the dialog; any other type gets the error
        // message and no document is opened.
        if (!new List<FDeviceConnectorType>
            {
                FDeviceConnectorType.YoungOptics_Miicraft,
                FDeviceConnectorType.EvreVia,
                FDeviceConnectorType.DentaMileDeskMC5_Connector,
                FDeviceConnectorType.Chitubox_SDCP
            }.Contains(PrintSession.GetCurrentMachine().DeviceConnectorType))
        {
            AppBootstrap.GetLogger().ShowError(StringPool.GetString(313595545));
        }
        else
        {
            if (AppBootstrap.GetMainForm().IsActiveToolType<MachinePageViewModel>())
            {
                // The same pool key is used for SetTag in the constructor and for the file opened
                // here.
                Document document = AppBootstrap.ResourceProvider.OpenFile(StringPool.GetString(313695613), false);
                MachinePageViewModel dialog = new MachinePageViewModel(document, AppBootstrap.ResourceProvider.GetPathProvider(), ActiveProfile);
                Attach(dialog, document);
            }
        }
    }
}
