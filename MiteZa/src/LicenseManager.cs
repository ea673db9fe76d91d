/*
 * Holds license and branding fields behind plain getters and setters, and sends nearly every other
 * operation to the object from EmbeddedResources.Instance(), together with
 * EmbeddedResources.GetResourceStream() and a string identifier. Results come back as object and
 * are cast to each method's return type. Each of these calls gets this instance as its first
 * argument, followed by the method's own parameters. Construction runs in a fixed order:
 * LoadStoredValues fills the key, the name and the flag, and only then does Initialize run with
 * the caller's flag and white label. The LicenseBase members near the end are one-line forwards to
 * these methods.
 */
using System;
using System.IO;
using LogicNP.CryptoLicensing;
using SkiaSharp;

internal sealed class LicenseManager : LicenseBase
{
    private CryptoLicense license;
    private string licenseKey;
    private string customerName;
    private bool identityFlag;
    private string contactEmail;
    private string company;
    private string activationCode;
    private int maxActivations;
    private int usedActivations;
    private string notes;
    private SKColor brandColor;
    private bool showBranding;

    /// <summary>
    /// licenseKey, customerName and identityFlag already hold the loaded values when Initialize
    /// runs, because LoadStoredValues runs first.
    /// </summary>
    public LicenseManager(MiteZa.WhiteLabel whiteLabel, bool flag)
    {
        LoadStoredValues(ref licenseKey, ref customerName, ref identityFlag);
        Initialize(flag, whiteLabel);
    }

    public string GetLicenseKey()
    {
        return licenseKey;
    }

    public void SetLicenseKey(string value)
    {
        licenseKey = value;
    }

    public string GetCustomerName()
    {
        return customerName;
    }

    public void SetCustomerName(string value)
    {
        customerName = value;
    }

    /// <summary>
    /// The result is unboxed to bool, so a null return throws NullReferenceException and a non-bool
    /// return throws InvalidCastException; the other bool-returning forwards behave the same way.
    /// </summary>
    public bool HasFeature(FeatureKind feature)
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), ">k[j_oCDF;", new object[] { this, feature });
    }

    public string GetHardwareId()
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "&,,\\goCDFM", new object[] { this });
    }

    public string GetProductTitle(bool flag)
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "WqQ,XoCDF<", new object[] { this, flag });
    }

    public string GetLicenseText(bool flag)
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "Dt`kroCDF>", new object[] { this, flag });
    }

    /// <summary>
    /// A null result passes through the reference cast unchanged, so callers must handle a null
    /// CryptoLicense; a result of another type throws InvalidCastException.
    /// </summary>
    public CryptoLicense LoadLicense(bool flag)
    {
        return (CryptoLicense)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "3VN.<oCDF?", new object[] { this, flag });
    }

    private bool ValidateLicense(CryptoLicense value)
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), ")YWjroCDGD", new object[] { this, value });
    }

    public bool IsActivated()
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "cM$r'oCDG3", new object[] { this });
    }

    public ContextWrapper FindProduct(string name)
    {
        return (ContextWrapper)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "5kamCoCDG?", new object[] { this, name });
    }

    public string GetContactEmail()
    {
        return contactEmail;
    }

    public void SetContactEmail(string value)
    {
        contactEmail = value;
    }

    public string GetCompany()
    {
        return company;
    }

    public void SetCompany(string value)
    {
        company = value;
    }

    public string GetActivationCode()
    {
        return activationCode;
    }

    public void SetActivationCode(string value)
    {
        activationCode = value;
    }

    public int GetMaxActivations()
    {
        return maxActivations;
    }

    public void SetMaxActivations(int value)
    {
        maxActivations = value;
    }

    public int GetUsedActivations()
    {
        return usedActivations;
    }

    public void SetUsedActivations(int value)
    {
        usedActivations = value;
    }

    public string GetNotes()
    {
        return notes;
    }

    public void SetNotes(string value)
    {
        notes = value;
    }

    public SKColor GetBrandColor()
    {
        return brandColor;
    }

    public void SetBrandColor(SKColor value)
    {
        brandColor = value;
    }

    public bool GetShowBranding()
    {
        return showBranding;
    }

    public void SetShowBranding(bool value)
    {
        showBranding = value;
    }

    /// <summary>
    /// Execute is used wherever no result is read back, whereas Invoke is used by the methods that
    /// return a value.
    /// </summary>
    private void ApplyLicense(CryptoLicense value)
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "(\\[OooCDG)", new object[] { this, value });
    }

    public void PersistState()
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "*VT0uoCDFp", new object[] { this });
    }

    public CryptoLicense CreateLicense()
    {
        return (CryptoLicense)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "]CtpioCDFX", new object[] { this });
    }

    public string GetProductName()
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "4SJI?oCDFN", new object[] { this });
    }

    public bool RequiresActivation()
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "55+[AoCDG6", new object[] { this });
    }

    public bool CanUseLicense(CryptoLicense value)
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "W:ooVoCDGE", new object[] { this, value });
    }

    public bool IsLicenseExpired(CryptoLicense value)
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "K(em0oCDGG", new object[] { this, value });
    }

    private bool CheckLicenseData(CryptoLicense value)
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "aS,<!oCDGH", new object[] { this, value });
    }

    public bool IsLicenseValidOffline(CryptoLicense value)
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "K_G*2oCDGM", new object[] { this, value });
    }

    private void StoreLicense(CryptoLicense value)
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "A+oTfoCDFo", new object[] { this, value });
    }

    private byte[] GetKeyData()
    {
        return (byte[])EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "62(!DoCDF^", new object[] { this });
    }

    private string TransformText(string text)
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "g%P+2oCDF`", new object[] { this, text });
    }

    public string GetProductVersion()
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "Eq]1uoCDFO", new object[] { this });
    }

    public string GetEditionName()
    {
        return (string)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "anGE\"oCDF5", new object[] { this });
    }

    public Tuple<string, string> GetBrandingStrings(MiteZa.WhiteLabel whiteLabel)
    {
        return (Tuple<string, string>)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "OS8A>oCDFa", new object[] { this, whiteLabel });
    }

    private void ApplyBranding(MiteZa.WhiteLabel whiteLabel)
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), ":A4AQoCDE`", new object[] { this, whiteLabel });
    }

    // LicenseBase members, each answered by the runtime call named on its right.
    public bool IsAuthorized() => IsActivated();
    /// <summary>
    /// Revoke and DeactivateLicense both reach the same ClearLicense call.
    /// </summary>
    public void Revoke() => ClearLicense();
    public bool IsTrial() => RequiresActivation();
    public string GetStatus() => GetEditionName();
    /// <summary>
    /// The bool returned by CheckState is discarded here, so callers of Refresh cannot see it.
    /// </summary>
    public void Refresh() => CheckState();
    /// <summary>
    /// This passes false for the flag; GetLicenseText(true) is only reachable by calling it
    /// directly.
    /// </summary>
    public string GetConsoleText() => GetLicenseText(false);
    /// <summary>
    /// The empty string is returned whatever ClearLicense did; if ClearLicense throws, the
    /// exception propagates and nothing is returned.
    /// </summary>
    public string DeactivateLicense()
    {
        ClearLicense();
        return string.Empty;
    }

    public void ClearLicense()
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "g\\1=4oCDFs", new object[] { this });
    }

    public void ResetState()
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "XS2>ZoCDFV", new object[] { this });
    }

    public bool CheckState()
    {
        return (bool)EmbeddedResources.Instance().Invoke(EmbeddedResources.GetResourceStream(), "de<A+oCDG7", new object[] { this });
    }

    /// <summary>
    /// This is static and works only through its ref parameters, so it can run in the constructor
    /// before Initialize.
    /// </summary>
    private static void LoadStoredValues(ref string key, ref string name, ref bool flag)
    {
        // Ref parameters cannot travel through an object[], so the values are boxed into this
        // array. The call can replace its slots, and those replacements are copied back afterward.
        // For example, a null key enters as args[0] == null and stays null unless the call writes
        // a string there.
        object[] args = new object[] { key, name, flag };
        CoreProxy proxy = EmbeddedResources.Instance();
        Stream stream = EmbeddedResources.GetResourceStream();
        try
        {
            proxy.Execute(stream, "g\\1=4oCDFM", args);
        }
        finally
        {
            // The copy-back sits in finally, so whatever the call stored before failing still
            // reaches the caller's fields. If args[2] holds null or a non-bool, the unboxing cast
            // throws here and that exception replaces any exception from the call.
            key = (string)args[0];
            name = (string)args[1];
            flag = (bool)args[2];
        }
    }

    /// <summary>
    /// The three values are boxed in this order (this, flag, whiteLabel); the called code receives
    /// them in that order.
    /// </summary>
    private void Initialize(bool flag, MiteZa.WhiteLabel whiteLabel)
    {
        EmbeddedResources.Instance().Execute(EmbeddedResources.GetResourceStream(), "?2!s`oCDFM", new object[] { this, flag, whiteLabel });
    }
}
