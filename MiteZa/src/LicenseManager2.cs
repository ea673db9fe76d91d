/*
 * Manages this product's license on the local machine by reading, validating, activating and
 * deactivating it. Activation and deactivation go through SendRequest, which serializes machine
 * and product details, encrypts them, posts them to serverUrl and decrypts the reply into a
 * TileRecord. Validated licenses are saved to licenseFolder + licenseFileName, kept in the license
 * field, and re-checked by a five-minute timer. That timer starts only after a successful
 * non-trial load or activation, and it stops on renewal failure, deactivation or Revoke. The
 * status field holds the latest outcome and is what GetStatus reports.
 */
using MiteZa;
using System;
using System.IO;
using System.Windows.Forms;

internal sealed class LicenseManager2 : LicenseBase
{
    private string serverUrl;
    private string whiteLabelName;
    private string licenseFolder;
    /// <summary>
    /// Name of the license file inside licenseFolder; it is combined with licenseFolder for every
    /// load, save and delete.
    /// </summary>
    private string licenseFileName = StringPool.GetString(313574756);
    /// <summary>
    /// Computed once in the constructor and passed to every Validate call. SendRequest reads the
    /// fingerprint again for each request.
    /// </summary>
    private string machineFingerprint = string.Empty;
    private int whiteLabelId;
    private int productId;
    private System.Timers.Timer renewTimer;
    /// <summary>
    /// Timestamp from the latest server reply that SendRequest deserialized; it stays null until
    /// one succeeds, and OnRenewTimerElapsed uses it to re-validate trials.
    /// </summary>
    private DateTime? serverTime;
    public LicenseData license;
    /// <summary>
    /// Latest validation or renewal outcome; Refresh checks it and GetStatus returns its enum name.
    /// </summary>
    private LicenseStatus status;

    public LicenseManager2(int whiteLabel, int product)
    {
        productId = product;
        whiteLabelId = whiteLabel;
        machineFingerprint = HardwareFingerprint.GetMachineFingerprint();

        // The endpoint carries the product and white-label ids in the query, so each instance
        // talks only about one product and white-label pair.
        serverUrl = StringPool.GetString(313574738) + product.ToString() + StringPool.GetString(313574695) + whiteLabel.ToString();
        whiteLabelName = GetWhiteLabelName((WhiteLabel)whiteLabel);

        // The license lives in a machine-wide folder under common application data, and the folder
        // is created up front so later saves don't fail for a missing directory.
        licenseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + FileSystemUtils.GetDirectorySeparator() +
              UiTheme.GetPreviewText() + FileSystemUtils.GetDirectorySeparator();
        FileSystemUtils.EnsureDirectoryExists(licenseFolder);

        // 5 * 60 * 1000 = 300000 ms, so the lease or trial is checked every five minutes once the
        // timer is started.
        renewTimer = new System.Timers.Timer(5 * 60 * 1000);
        renewTimer.Elapsed += OnRenewTimerElapsed;
    }

    /// <summary>
    /// Runs on a thread-pool thread, because the System.Timers.Timer has no synchronizing object.
    /// With no license it marks the status Unknown and stops. Floating licenses get their lease
    /// renewed, trials are re-validated against the last server time, and other modes do nothing.
    /// </summary>
    private void OnRenewTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        DebugDraw.LogDebugOutput(StringPool.GetString(313574685) + DateTime.UtcNow.ToLongTimeString());

        if (license == null)
        {
            status = LicenseStatus.Unknown;
            renewTimer.Stop();
            return;
        }

        if (license.LicenseType == LicenseMode.Floating)
        {
            // The renew request sends the current license string so the server can find the lease
            // being extended.
            TileRecord answer = SendRequest(RequestKind.RenewFloatingLease, license.ToLicenseString(), LicenseType.Unknown);
            if (answer.GetSource() != LicenseStatus.Success)
            {
                status = LicenseStatus.CouldNotRenewLease;
                DateTime now = DateTime.Now;
                // After a failed renewal the print session gets an expiry 10 to 15 seconds from
                // now, and the timer stops, so the renewal isn't retried.
                PrintSession.SetLicenseExpiry(new DateTime?(now.AddMilliseconds((double)RandomUtil.RandomBetween(10000, 15000))));
                renewTimer.Stop();
            }
        }
        else
        {
            if (license.LicenseType == LicenseMode.Trial)
            {
                // Uses the last server timestamp rather than the local clock; the result is only
                // logged and never stored in status.
                LicenseStatus result = license.Validate(whiteLabelName, serverTime, true, productId, whiteLabelId, machineFingerprint);
                DebugDraw.LogDebugOutput(StringPool.GetString(313574907) + result.ToString());
                return;
            }
        }
    }

    /// <summary>
    /// Returns true only for a loaded, valid, non-trial license. A valid trial is still kept in
    /// license, so IsTrial and IsAuthorized see it, but it returns false and the renew timer is not
    /// started.
    /// </summary>
    public bool IsActivated()
    {
        LicenseData loaded = ReadLicenseFile();
        // ReadLicenseFile yields null only when loading throws.
        if (loaded == null)
        {
            status = LicenseStatus.LicenseCouldNotLoadLicFile;
            return false;
        }
        // Validated against the local UTC clock, because no server reply exists yet at this point.
        status = loaded.Validate(whiteLabelName, DateTime.UtcNow, true, productId, whiteLabelId, machineFingerprint);
        if (status != LicenseStatus.Success)
        {
            return false;
        }
        license = loaded;
        if (license.LicenseType == LicenseMode.Trial)
        {
            return false;
        }
        renewTimer.Start();
        return true;
    }

    public TileRecord ActivateIndustrial()
    {
        // Industrial checkout sends no license string; the requested edition alone tells the
        // server what to issue.
        TileRecord response = this.SendRequest(RequestKind.CheckoutIndustrial, null, LicenseType.Industrial);
        if (response.GetSource() == LicenseStatus.Success)
        {
            LicenseData data = new LicenseData();
            data.TryParseLicense(response.GetLabel());
            // Validated against the server's timestamp before anything is saved, so a rejected
            // license never reaches disk. Code 9090 marks a rejection at this step.
            LicenseStatus result = data.Validate(this.whiteLabelName, new DateTime?(response.GetTimestamp()), true, this.productId, this.whiteLabelId, this.machineFingerprint);
            if (result != LicenseStatus.Success)
            {
                response.SetSource(result);
                response.SetVersion(9090);
                return response;
            }
            data.SaveToFile(this.licenseFolder + this.licenseFileName);
            this.license = data;
            this.status = result;
            this.renewTimer.Start();
        }
        return response;
    }

    public TileRecord ActivateWithKey(string key)
    {
        // The user's key travels as the license string of a floating-server checkout.
        TileRecord response = this.SendRequest(RequestKind.CheckoutFloatingServer, key, LicenseType.Unknown);
        if (response.GetSource() == LicenseStatus.Success)
        {
            LicenseData data = new LicenseData();
            data.TryParseLicense(response.GetLabel());
            data.SaveToFile(this.licenseFolder + this.licenseFileName);
            LicenseStatus result = data.Validate(this.whiteLabelName, new DateTime?(response.GetTimestamp()), true, this.productId, this.whiteLabelId, this.machineFingerprint);
            if (result != LicenseStatus.Success)
            {
                response.SetSource(result);
                // Code 9191 marks a license that the server issued but that failed local
                // validation.
                response.SetVersion(9191);
                return response;
            }
            this.license = data;
            this.renewTimer.Start();
        }
        return response;
    }

    /// <summary>
    /// While the status is anything other than Success, this pushes the print session's expiry to
    /// 10 to 15 seconds from now.
    /// </summary>
    public void Refresh()
    {
        if (status != LicenseStatus.Success)
        {
            PrintSession.SetLicenseExpiry(new DateTime?(DateTime.Now.AddMilliseconds((double)RandomUtil.RandomBetween(10000, 15000))));
        }
    }

    /// <summary>
    /// Returns an empty string on success and an error message otherwise. It ends the floating
    /// lease on the server, removes the local license file and stops renewals.
    /// </summary>
    public string DeactivateLicense()
    {
        if (license == null)
        {
            return StringPool.GetString(313574881);
        }
        string text = this.license.ToLicenseString();
        TileRecord response = SendRequest(RequestKind.FinishFloatingLease, text, LicenseType.Unknown);
        if (response.GetSource() == LicenseStatus.Success)
        {
            LicenseData data = new LicenseData();
            data.TryParseLicense(response.GetLabel());
            data.SaveToFile(this.licenseFolder + this.licenseFileName);
            try
            {
                string value = this.licenseFolder + this.licenseFileName;
                // If the delete throws, the timer keeps running and the message names the file
                // path.
                File.Delete(value);
                this.renewTimer.Stop();
            }
            catch (Exception)
            {
                return StringPool.GetString(313574857) + this.licenseFolder + this.licenseFileName;
            }
            return string.Empty;
        }
        // The message carries the status and version code, for example ConnectionError with 9999
        // when the server couldn't be reached.
        return StringPool.GetString(313574786) + response.GetSource().ToString() + StringPool.GetString(313760837) + response.GetVersion().ToString();
    }

    private LicenseData ReadLicenseFile()
    {
        LicenseData result;
        try
        {
            LicenseData data = new LicenseData();
            // The return value of TryLoadFile is ignored, so only an exception turns the result
            // into null.
            data.TryLoadFile(this.licenseFolder + this.licenseFileName);
            result = data;
        }
        catch (Exception)
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Maps the white label to the name passed to Validate. RenneNex and any unlisted value give an
    /// empty string. TalroZo shares ObleTo's string.
    /// </summary>
    private string GetWhiteLabelName(WhiteLabel label)
    {
        if (label == WhiteLabel.Renvatix3D) return StringPool.GetString(313575004);
        if (label == WhiteLabel.BribeTo) return StringPool.GetString(313575407);
        if (label == WhiteLabel.Bratelor) return StringPool.GetString(313573758);
        if (label == WhiteLabel.G3D) return StringPool.GetString(313573905);
        if (label == WhiteLabel.BrileLor3D) return StringPool.GetString(313574304);
        if (label == WhiteLabel.CyriBex) return StringPool.GetString(313580851);
        if (label == WhiteLabel.Garneria3D) return StringPool.GetString(313581250);
        if (label == WhiteLabel.MiraTix) return StringPool.GetString(313579605);
        if (label == WhiteLabel.MicroForm) return StringPool.GetString(313580004);
        if (label == WhiteLabel.TalnoNex) return StringPool.GetString(313580407);
        if (label == WhiteLabel.Rensalix) return StringPool.GetString(313578502);
        if (label == WhiteLabel.MivimexDental) return StringPool.GetString(313578905);
        if (label == WhiteLabel.FENVATO) return StringPool.GetString(313579304);
        if (label == WhiteLabel.CalveDor) return StringPool.GetString(313577659);
        if (label == WhiteLabel.Telvetix) return StringPool.GetString(313578058);
        if (label == WhiteLabel.Ixvetix) return StringPool.GetString(313578461);
        if (label == WhiteLabel.Brinolia) return StringPool.GetString(313585004);
        if (label == WhiteLabel.Qualavik3D) return StringPool.GetString(313585407);
        if (label == WhiteLabel.DordaNor) return StringPool.GetString(313585550);
        if (label == WhiteLabel.CytaRel) return StringPool.GetString(313583905);
        if (label == WhiteLabel.Intrepid) return StringPool.GetString(313584304);
        if (label == WhiteLabel.Eldera) return StringPool.GetString(313582659);
        if (label == WhiteLabel.Sybelix) return StringPool.GetString(313583058);
        if (label == WhiteLabel.AlbeRio) return StringPool.GetString(313583461);
        if (label == WhiteLabel.CylaTec) return StringPool.GetString(313581812);
        if (label == WhiteLabel.Cyronor3D) return StringPool.GetString(313581959);
        if (label == WhiteLabel.TalroLia) return StringPool.GetString(313582358);
        if (label == WhiteLabel.ElderaLTE) return StringPool.GetString(313588905);
        if (label == WhiteLabel.Demo) return StringPool.GetString(313589304);
        if (label == WhiteLabel.Axtra3d) return StringPool.GetString(313589707);
        if (label == WhiteLabel.Jaltarix) return StringPool.GetString(313588058);
        if (label == WhiteLabel.Lorviro) return StringPool.GetString(313588461);
        if (label == WhiteLabel.PelvaVio) return StringPool.GetString(313586812);
        if (label == WhiteLabel.ValbeNoCamMC) return StringPool.GetString(313586959);
        if (label == WhiteLabel.ObleTo) return StringPool.GetString(313587358);
        if (label == WhiteLabel.Melvivio) return StringPool.GetString(313585713);
        if (label == WhiteLabel.TorreTro) return StringPool.GetString(313586112);
        if (label == WhiteLabel.VelvivikCam) return StringPool.GetString(313586515);
        if (label == WhiteLabel.RenbeVik) return StringPool.GetString(313527522);
        if (label == WhiteLabel.Ralsarex) return StringPool.GetString(313527925);
        if (label == WhiteLabel.RenneNex) return string.Empty;
        if (label == WhiteLabel.TalroZo) return StringPool.GetString(313587358);
        if (label == WhiteLabel.WelmeVio) return StringPool.GetString(313528068);
        return string.Empty;
    }

    /// <summary>
    /// Industrial and ServerLicense are answered from the license's edition and mode, not from its
    /// feature list. Any other feature is found by comparing its integer value with each entry in
    /// the list, and an empty or null list means no features.
    /// </summary>
    public bool HasFeature(FeatureKind feature)
    {
        if (license == null)
        {
            return false;
        }
        if (feature == FeatureKind.Industrial)
        {
            return license.LicenseEdition == LicenseType.Industrial;
        }
        if (feature == FeatureKind.ServerLicense)
        {
            // A server edition counts only when the license is also floating.
            return license.LicenseEdition == LicenseType.Server && license.LicenseType == LicenseMode.Floating;
        }
        if (license.GetFeatures() == null || license.GetFeatures().Count == 0)
        {
            return false;
        }
        foreach (int num in license.GetFeatures())
        {
            if (num == (int)feature)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAuthorized()
    {
        return this.license != null;
    }

    public bool IsTrial()
    {
        return this.license != null && this.license.LicenseType == LicenseMode.Trial;
    }

    public string GetConsoleText()
    {
        if (license == null)
        {
            return StringPool.GetString(313526423);
        }
        string text = this.license.ToString();
        // The file path is appended only when running headless or under a debugger.
        if (AppBootstrap.Headless || System.Diagnostics.Debugger.IsAttached)
        {
            text = text + Environment.NewLine + StringPool.GetString(313526652) + this.licenseFolder + this.licenseFileName + Environment.NewLine;
        }
        return text;
    }

    public string GetLicenseKey()
    {
        if (license == null)
        {
            return StringPool.GetString(313526423);
        }
        return this.license.LicenseId.ToString();
    }

    /// <summary>
    /// Never throws. Any failure in building, sending, decrypting or reading the request leaves a
    /// response with ConnectionError and version 9999. Before the call, the source is Unknown.
    /// </summary>
    private TileRecord SendRequest(RequestKind kind, string licenseString, LicenseType licenseType)
    {
        TileRecord response = new TileRecord();
        response.SetSource(LicenseStatus.Unknown);
        try
        {
            ServerRequest request = new ServerRequest();
            // The fingerprint, machine-name hash and hardware ids are read fresh for each request.
            request.SetMachineFingerprint(HardwareFingerprint.GetMachineFingerprint());
            request.SetMachineNameHash(HardwareFingerprint.ComputeMd5Base64(HardwareFingerprint.GetMachineName()));
            request.SetMachineName(HardwareFingerprint.GetMachineName());
            request.SetSystemSerial(HardwareFingerprint.GetSystemSerial());
            request.SetProcessorId(HardwareFingerprint.GetProcessorId());
            request.SetOsVersion(HardwareFingerprint.GetOsVersion());
            request.SetBaseBoardId(HardwareFingerprint.GetBaseBoardId());
            request.SetProductId(this.productId);
            request.SetWhiteLabelId(this.whiteLabelId);
            request.SetPlatformUuid(HardwareFingerprint.GetPlatformUuid());
            request.SetHeadless(AppBootstrap.Headless);
            request.SetPlatform((int)AppBootstrap.Platform);
            request.SetRequestKind(kind);
            request.SetLicenseString(CoreExtensions.ToStringOrEmpty(licenseString));
            request.SetLicenseType(licenseType);
            byte[] array = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    // The writer is disposed before ToArray so its buffered bytes are flushed.
                    // MemoryStream.ToArray still works after the stream is closed.
                    request.Serialize(binaryWriter);
                }
                array = memoryStream.ToArray();
            }
            // The same white-label value is the key for encrypting the request and decrypting the
            // reply.
            byte[] array2 = CryptoHelper.EncryptBytes(array, UiTheme.GetWhiteLabel());
            using (System.Net.WebClient webClient = new System.Net.WebClient())
            {
                using (MemoryStream memoryStream2 = new MemoryStream(CryptoHelper.DecryptBytes(webClient.UploadData(serverUrl, array2), UiTheme.GetWhiteLabel())))
                {
                    using (BinaryReader binaryReader = new BinaryReader(memoryStream2))
                    {
                        response.Deserialize(binaryReader);
                    }
                }
                // Recorded only after the reply has deserialized without throwing.
                serverTime = new DateTime?(response.GetTimestamp());
            }
        }
        catch (Exception)
        {
            response.SetSource(LicenseStatus.ConnectionError);
            response.SetVersion(9999);
        }
        return response;
    }

    /// <summary>
    /// Drops the in-memory license and stops renewals, but leaves the license file and status
    /// untouched. IsAuthorized returns false afterwards.
    /// </summary>
    public void Revoke()
    {
        renewTimer.Stop();
        license = null;
    }

    public string GetStatus()
    {
        return status.ToString();
    }
}
