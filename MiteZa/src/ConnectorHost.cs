/// <summary>
/// Holds twenty-seven separate on/off switches, each a private bool that starts false until its
/// setter runs. Each switch is written only through its SetFlagN method. It is read through
/// GetFlagN or through the named query methods mapped to that same field, so one setter call
/// changes every name for that field at once. No method reads or writes more than one flag, and
/// nothing checks one flag against another. For example, SetFlag8(true) makes GetFlag8,
/// SupportsPrinting and CanPrint all return true, while CanStop still reads flag9.
/// </summary>
internal sealed class ConnectorHost
{
    /// <summary>
    /// Every flag field takes the bool default of false, so a new instance answers false to every
    /// getter and named query until a setter is called.
    /// </summary>
    private bool flag1;
    private bool flag2;
    private bool flag3;
    private bool flag4;
    private bool flag5;
    private bool flag6;
    private bool flag7;
    private bool flag8;
    private bool flag9;
    private bool flag10;
    private bool flag11;
    private bool flag12;
    private bool flag13;
    private bool flag14;
    private bool flag15;
    private bool flag16;
    private bool flag17;
    private bool flag18;
    private bool flag19;
    private bool flag20;
    private bool flag21;
    private bool flag22;
    private bool flag23;
    private bool flag24;
    private bool flag25;
    private bool flag26;
    private bool flag27;

    /// <summary>
    /// GetFlag1 returns the same field as SupportsDeviceSearch and CanDiscoverDevices, so the three
    /// cannot disagree.
    /// </summary>
    public bool GetFlag1()
    {
        return this.flag1;
    }

    /// <summary>
    /// The setters store the value as given, with no check and no effect on any other flag, and a
    /// later call simply overwrites it.
    /// </summary>
    public void SetFlag1(bool value)
    {
        this.flag1 = value;
    }

    public bool GetFlag2()
    {
        return this.flag2;
    }

    public void SetFlag2(bool value)
    {
        this.flag2 = value;
    }

    public bool GetFlag3()
    {
        return this.flag3;
    }

    public void SetFlag3(bool value)
    {
        this.flag3 = value;
    }

    public bool GetFlag4()
    {
        return this.flag4;
    }

    public void SetFlag4(bool value)
    {
        this.flag4 = value;
    }

    public bool GetFlag5()
    {
        return this.flag5;
    }

    public void SetFlag5(bool value)
    {
        this.flag5 = value;
    }

    public bool GetFlag6()
    {
        return this.flag6;
    }

    public void SetFlag6(bool value)
    {
        this.flag6 = value;
    }

    public bool GetFlag7()
    {
        return this.flag7;
    }

    public void SetFlag7(bool value)
    {
        this.flag7 = value;
    }

    public bool GetFlag8()
    {
        return this.flag8;
    }

    public void SetFlag8(bool value)
    {
        this.flag8 = value;
    }

    public bool GetFlag9()
    {
        return this.flag9;
    }

    public void SetFlag9(bool value)
    {
        this.flag9 = value;
    }

    /// <summary>
    /// From here the getter and setter pairs follow the same pattern up to flag27, with pair N
    /// touching only flagN.
    /// </summary>
    public bool GetFlag10()
    {
        return this.flag10;
    }

    public void SetFlag10(bool value)
    {
        this.flag10 = value;
    }

    public bool GetFlag11()
    {
        return this.flag11;
    }

    public void SetFlag11(bool value)
    {
        this.flag11 = value;
    }

    public bool GetFlag12()
    {
        return this.flag12;
    }

    public void SetFlag12(bool value)
    {
        this.flag12 = value;
    }

    public bool GetFlag13()
    {
        return this.flag13;
    }

    public void SetFlag13(bool value)
    {
        this.flag13 = value;
    }

    public bool GetFlag14()
    {
        return this.flag14;
    }

    public void SetFlag14(bool value)
    {
        this.flag14 = value;
    }

    public bool GetFlag15()
    {
        return this.flag15;
    }

    public void SetFlag15(bool value)
    {
        this.flag15 = value;
    }

    public bool GetFlag16()
    {
        return this.flag16;
    }

    public void SetFlag16(bool value)
    {
        this.flag16 = value;
    }

    public bool GetFlag17()
    {
        return this.flag17;
    }

    public void SetFlag17(bool value)
    {
        this.flag17 = value;
    }

    public bool GetFlag18()
    {
        return this.flag18;
    }

    public void SetFlag18(bool value)
    {
        this.flag18 = value;
    }

    public bool GetFlag19()
    {
        return this.flag19;
    }

    public void SetFlag19(bool value)
    {
        this.flag19 = value;
    }

    public bool GetFlag20()
    {
        return this.flag20;
    }

    public void SetFlag20(bool value)
    {
        this.flag20 = value;
    }

    public bool GetFlag21()
    {
        return this.flag21;
    }

    public void SetFlag21(bool value)
    {
        this.flag21 = value;
    }

    public bool GetFlag22()
    {
        return this.flag22;
    }

    public void SetFlag22(bool value)
    {
        this.flag22 = value;
    }

    public bool GetFlag23()
    {
        return this.flag23;
    }

    public void SetFlag23(bool value)
    {
        this.flag23 = value;
    }

    public bool GetFlag24()
    {
        return this.flag24;
    }

    public void SetFlag24(bool value)
    {
        this.flag24 = value;
    }

    public bool GetFlag25()
    {
        return this.flag25;
    }

    public void SetFlag25(bool value)
    {
        this.flag25 = value;
    }

    public bool GetFlag26()
    {
        return this.flag26;
    }

    public void SetFlag26(bool value)
    {
        this.flag26 = value;
    }

    public bool GetFlag27()
    {
        return this.flag27;
    }

    public void SetFlag27(bool value)
    {
        this.flag27 = value;
    }

    /// <summary>
    /// The capability each flag stands for, under the names the machine pages ask for it.
    /// </summary>
    public bool SupportsDeviceSearch() => this.flag1;
    /// <summary>
    /// CanDiscoverDevices and SupportsDeviceSearch are two names for flag1; SetFlag1 is the only
    /// method here that changes their answer.
    /// </summary>
    public bool CanDiscoverDevices() => this.flag1;
    public bool SupportsConnect() => this.flag2;
    public bool CanConnect() => this.flag2;
    public bool SupportsProfiles() => this.flag3;
    public bool CanListProfiles() => this.flag3;
    public bool SupportsUpload() => this.flag4;
    public bool CanUpload() => this.flag4;
    /// <summary>
    /// CanBrowseFiles is the only named query on flag5, so it has no second name like its
    /// neighbours.
    /// </summary>
    public bool CanBrowseFiles() => this.flag5;
    public bool SupportsRemoteFileName() => this.flag6;
    public bool CanSetRemoteFileName() => this.flag6;
    public bool SupportsPrintControl() => this.flag7;
    public bool CanControl() => this.flag7;
    public bool SupportsPrinting() => this.flag8;
    public bool CanPrint() => this.flag8;
    public bool SupportsStop() => this.flag9;
    public bool CanStop() => this.flag9;
    /// <summary>
    /// Flags 10 to 13 each back exactly one query, so exposure, expose on, expose off and expose
    /// test are set independently; SupportsExposure being true says nothing about the other three.
    /// </summary>
    public bool SupportsExposure() => this.flag10;
    public bool SupportsExposeOn() => this.flag11;
    public bool SupportsExposeOff() => this.flag12;
    public bool SupportsExposeTest() => this.flag13;
    /// <summary>
    /// flag14 and flag15 are separate fields, so CanListFiles and CanShowFileList can return
    /// different values.
    /// </summary>
    public bool SupportsFileManagement() => this.flag14;
    public bool CanListFiles() => this.flag14;
    public bool SupportsFileList() => this.flag15;
    public bool CanShowFileList() => this.flag15;
    public bool SupportsFirmwareUpdate() => this.flag16;
    public bool CanUpdateFirmware() => this.flag16;
    public bool SupportsReadFile() => this.flag17;
    public bool CanReadFiles() => this.flag17;
    public bool SupportsDeleteFile() => this.flag18;
    public bool CanDeleteFiles() => this.flag18;
    public bool SupportsPowerOff() => this.flag19;
    public bool CanPowerOff() => this.flag19;
    /// <summary>
    /// SupportsMaintenance reads flag20 and SupportsRestart reads flag21, so each is set on its
    /// own.
    /// </summary>
    public bool SupportsMaintenance() => this.flag20;
    public bool SupportsRestart() => this.flag21;
    /// <summary>
    /// CanMove is the only query on flag22.
    /// </summary>
    public bool CanMove() => this.flag22;
    /// <summary>
    /// AllowsUploadWhilePrinting and UploadWhilePrinting both return flag23 and always agree.
    /// </summary>
    public bool AllowsUploadWhilePrinting() => this.flag23;
    public bool UploadWhilePrinting() => this.flag23;
    /// <summary>
    /// AutoConnectOnStart (flag24) and AutoSearchOnStart (flag25) are independent; one can be true
    /// while the other is false.
    /// </summary>
    public bool AutoConnectOnStart() => this.flag24;
    public bool AutoSearchOnStart() => this.flag25;
    public bool SupportsPrintFromFile() => this.flag26;
    /// <summary>
    /// RequiresFileSelection shares flag26 with SupportsPrintFromFile, so setting flag26 to true
    /// makes both answers true together.
    /// </summary>
    public bool RequiresFileSelection() => this.flag26;
    public bool SupportsProfileSelection() => this.flag27;
    /// <summary>
    /// UsesPrintProfile shares flag27 with SupportsProfileSelection; SetFlag27 changes both.
    /// </summary>
    public bool UsesPrintProfile() => this.flag27;
}
