/*
 * Shows a crash report panel and sends the captured exception either to a zip file the user picks
 * or, encrypted, to an upload address. The static handlers store the exception in a shared static
 * field and refresh a panel on the main thread. The Send button saves a file and the Retry button
 * uploads; both read that field, build an Exceptions record with GenerateReport and write it
 * through GenReportZip. CloseReport clears the field, so later saves and uploads produce nothing
 * until a new exception arrives. SetBusy switches between the button state and the upload progress
 * state.
 */
using MiteZa.fui.OtherDialogs.ErrorReport;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Xml.Serialization;

internal sealed partial class CrashReporter : ControlPanelBase
{
	/// <summary>
	/// Shared by the static handlers and the instance methods; null means no report is pending.
	/// </summary>
	private static Exception _CrashException;
	private CultureInfo reportCulture;
	private bool NoShutDownInClose = false;
	public ChartSeries Logger = AppBootstrap.ViewRegistry.CreateLayoutItem();
	public GridLayout ConfirmButton = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
	public StatusLabel TitleLabel = AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760863));
	public StatusLabel MessageLabel = AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760863));
	public StatusLabel StatusLabel = AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760863));
	public Label2 ErrorPanel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313701918(), null);
	public GridLayout CancelButton = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
	public TextBox2 RemarksInput = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313610164), string.Empty);
	public TextBox2 EmailInput = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313610154), string.Empty);
	public GridLayout CloseButton = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
	public ProgressBar ProgressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();
	public StatusLabel ProgressLabel = AppBootstrap.ViewRegistry.CreateFolderItem(StringPool.GetString(313760837));
	public IFileEntry SendButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313701208(), null, null);
	public IFileEntry RetryButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.LocalizedString0162(), null, null);
	public IFileEntry DismissButton = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString154(), null, null);
	/// <summary>
	/// Base upload address; UploadReport appends the report id, the white-label value and the app
	/// version to it.
	/// </summary>
	private string issue_url = StringPool.GetString(313760984);

	/// <summary>
	/// Connects Send to saving a file, Retry to uploading and Dismiss to closing, then starts in
	/// the button state.
	/// </summary>
	public CrashReporter(IPanelView view) : base(view, ResourceStrings.GetText141(), false, false, false)
	{
		InitializeLayout();
		SendButton.AddNameChanged(new EventHandler(GenReportFile));
		DismissButton.AddNameChanged(new EventHandler(OnDismissClick));
		RetryButton.AddNameChanged(new EventHandler(UploadReport));
		SetBusy(true);
	}

	/// <summary>
	/// Stores the exception and passes all UI work to the main thread. In headless mode it only
	/// writes two headless lines and leaves the panel alone; otherwise the message is shown and
	/// Send is locked according to AppBootstrap.IsStarted.
	/// </summary>
	public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		_CrashException = (Exception)e.ExceptionObject;
		SelectionHelper.InvokeOnMain(() =>
		{
			if (AppBootstrap.Headless)
			{
				AppBootstrap.WriteHeadlessLine(StringPool.GetString(313610195));
				AppBootstrap.WriteHeadlessLine(_CrashException.Message);
				return;
			}
			AppBootstrap.GetDataStore().StatusLabel.SetText(_CrashException.Message);
			AppBootstrap.GetDataStore().SendButton.SetIsLocked(AppBootstrap.IsStarted);
			AppBootstrap.GetDataStore().Update();
		});
	}

	/// <summary>
	/// Works like OnUnhandledException, but the exception is stored inside the main-thread callback
	/// and there is no headless branch.
	/// </summary>
	public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
	{
		SelectionHelper.InvokeOnMain(() =>
		{
			_CrashException = e.Exception;
			AppBootstrap.GetDataStore().StatusLabel.SetText(_CrashException.Message);
			AppBootstrap.GetDataStore().SendButton.SetIsLocked(AppBootstrap.IsStarted);
			AppBootstrap.GetDataStore().Update();
		});
	}

	/// <summary>
	/// Only refreshes the panel through Update and leaves the pending exception in place.
	/// </summary>
	public void CloseNow()
	{
		Update();
	}

	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Builds the report, zips it into memory, encrypts the bytes with the white-label value and
	/// starts an asynchronous upload; progress and completion come back through the two Client_
	/// handlers. An error thrown before the upload starts is shown only when a logger exists.
	/// </summary>
	private void UploadReport(object sender, EventArgs e)
	{
		if (_CrashException == null) { return; }
		try
		{
			Exceptions exceptions1 = GenerateReport();
			using MemoryStream memoryStream = new MemoryStream();
			// GenReportZip disposes its archive before it returns, which writes the zip's closing
			// directory. It leaves the memory stream open, so ToArray still sees the complete
			// file.
			GenReportZip(memoryStream, exceptions1);
			memoryStream.Position = 0L;
			byte[] bbaa = CryptoHelper.EncryptBytes(memoryStream.ToArray(), UiTheme.GetWhiteLabel());
			using WebClient source = new WebClient();
			Uri address = new Uri(issue_url + StringPool.GetString(313610142) + exceptions1.UniqueId.ToString() + StringPool.GetString(313761396) + UiTheme.GetWhiteLabel().ToString() + StringPool.GetString(313761379) + PrintSession.AppVersion.ToString());
			source.UploadProgressChanged += Client_UploadProgressChanged;
			source.UploadDataCompleted += Client_UploadDataCompleted;
			// Hides the buttons and unlocks the progress display while the upload runs;
			// UploadCompletedMessage restores them on success.
			SetBusy(false);
			source.UploadDataAsync(address, StringPool.GetString(313764069), bbaa);
		}
		catch (Exception)
		{
			if (AppBootstrap.GetLogger() == null) { return; }
			AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString227());
		}
	}

	/// <summary>
	/// With true, the three buttons are shown and the progress bar and label are locked. With
	/// false, the buttons are hidden and progress is unlocked.
	/// </summary>
	public void SetBusy(bool showButtons)
	{
		DismissButton.SetIsVisible(showButtons);
		SendButton.SetIsVisible(showButtons);
		RetryButton.SetIsVisible(showButtons);
		ProgressBar.SetIsLocked(!showButtons);
		ProgressLabel.SetIsLocked(!showButtons);
	}

	private void OnDismissClick(object sender, EventArgs e)
	{
		CloseReport();
	}

	/// <summary>
	/// Asks for a save path, with a default name built from a prefix, the current UTC timestamp and
	/// the report id. On confirmation it writes the zip there and shows the path. CloseReport runs
	/// in every case, including a cancelled dialog, an error or no pending exception.
	/// </summary>
	private void GenReportFile(object sender, EventArgs e)
	{
		if (_CrashException != null)
		{
			try
			{
				using DialogBase dialog = AppBootstrap.ResourceProvider.GetLogger();
				dialog.SetFilter(AppBootstrap.GetExtraMenuItems(), false);
				Exceptions exceptions1 = GenerateReport();
				dialog.SetDefaultFileName(StringPool.GetString(313608309) + FileSystemUtils.FormatTimestamp(DateTime.UtcNow) + StringPool.GetString(313769127) + exceptions1.UniqueId.ToString() + StringPool.GetString(313608294));
				if (dialog.ShowDialog())
				{
					using (FileStream fs1 = new FileStream(dialog.GetSelectedPath(), FileMode.Create))
					{
						GenReportZip(fs1, exceptions1);
					}
					AppBootstrap.GetLogger().ShowInfo(ResourceStrings.ResourceString313701222() + StringPool.GetString(313760777) + Environment.NewLine + dialog.GetSelectedPath());
				}
			}
			catch (Exception)
			{
				AppBootstrap.GetLogger().ShowError(ResourceStrings.ResourceString228());
			}
		}
		CloseReport();
	}

	private void CloseReport()
	{
		_CrashException = null;
		baseControl.Focus();
	}

	/// <summary>
	/// Writes a single zip entry that holds the report serialized as XML. The archive is opened
	/// with leaveOpen set to true, so the caller still owns the stream and must close it.
	/// </summary>
	private void GenReportZip(Stream a, Exceptions d)
	{
		using ZipArchive zipArchive = new ZipArchive(a, ZipArchiveMode.Create, true);
		using (Stream c1 = zipArchive.CreateEntry(StringPool.GetString(313608285)).Open())
		{
			new XmlSerializer(typeof(Exceptions)).Serialize(c1, d);
		}
	}

	/// <summary>
	/// Walks the exception and its inner exceptions, at most 20 levels, adding type, message and
	/// stack trace to three text fields. From the second level on, each piece gets a separator with
	/// the level index. For an exception with one inner exception, ExceptionType becomes the outer
	/// type name, a newline, the separator with 1, then the inner type name. Stack traces are added
	/// only when present, each after two blank lines and its index.
	/// </summary>
	private Exceptions GenerateReport()
	{
		Exceptions exceptions1 = new Exceptions();
		exceptions1.ExceptionType = string.Empty;
		exceptions1.ExceptionStackTrace = string.Empty;
		exceptions1.ExceptionMessage = string.Empty;
		Exception exception = _CrashException;
		for (int i = 0; exception != null && i < 20; ++i)
		{
			if (i > 0) { exceptions1.ExceptionType = exceptions1.ExceptionType + StringPool.GetString(313608266) + i.ToString() + StringPool.GetString(313600494); }
			exceptions1.ExceptionType = exceptions1.ExceptionType + exception.GetType().Name + Environment.NewLine;
			if (i > 0) { exceptions1.ExceptionMessage = exceptions1.ExceptionMessage + StringPool.GetString(313608266) + i.ToString() + StringPool.GetString(313600494); }
			exceptions1.ExceptionMessage = exceptions1.ExceptionMessage + exception.Message + Environment.NewLine;
			if (exception.StackTrace != null)
			{
				if (i > 0)
				{
					Exceptions exceptions2 = exceptions1;
					exceptions2.ExceptionStackTrace = exceptions2.ExceptionStackTrace + Environment.NewLine + Environment.NewLine + i.ToString() + StringPool.GetString(313608255) + Environment.NewLine + Environment.NewLine;
				}
				exceptions1.ExceptionStackTrace += CoreExtensions.ToStringOrEmpty(exception.StackTrace);
			}
			if (exception.InnerException != null) { exception = exception.InnerException; }
			else { exception = null; }
		}
		// Environment details follow: the white-label value as int, GPU vendor, versions and
		// renderer, the app version and the platform.
		exceptions1.Whitelabel = (int)UiTheme.GetWhiteLabel();
		exceptions1.GpuVendor = TextResources.ValueA;
		exceptions1.GpuOpenGLVersion = TextResources.ValueB;
		exceptions1.GpuShadingVersion = TextResources.ValueD;
		exceptions1.GpuOpenGLRenderder = TextResources.ValueC;
		exceptions1.SoftwareVersion = PrintSession.AppVersion;
		exceptions1.Os = AppBootstrap.Platform.ToString();
		// Email and remarks are copied only when they contain non-whitespace text; otherwise those
		// fields keep their default.
		if (!string.IsNullOrWhiteSpace(EmailInput.GetText())) { exceptions1.UserEmail = EmailInput.GetText(); }
		if (!string.IsNullOrWhiteSpace(RemarksInput.GetText())) { exceptions1.UserRemarks = RemarksInput.GetText(); }
		return exceptions1;
	}

	/// <summary>
	/// Both base hooks do nothing in this panel.
	/// </summary>
	protected override void OnPrimaryChanged(object a, EventArgs d) { }

	protected override void OnSecondaryChanged(object a, EventArgs d) { }

	/// <summary>
	/// Formats the status on the upload's callback thread, then hands the label and bar updates to
	/// the main thread.
	/// </summary>
	private void Client_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
	{
		string status = string.Format(StringPool.GetString(313764665), (string)e.UserState, e.BytesSent, e.TotalBytesToSend);
		SelectionHelper.InvokeOnMain(() =>
		{
			ProgressLabel.SetText(status);
			ProgressBar.SetValue(e.ProgressPercentage);
		});
	}

	/// <summary>
	/// On error, shows an error message and closes the report on the main thread; otherwise
	/// UploadCompletedMessage runs there.
	/// </summary>
	private void Client_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
	{
		if (e.Error != null)
		{
			string errorMessage = ResourceStrings.ResourceString227();
			SelectionHelper.InvokeOnMain(() =>
			{
				AppBootstrap.GetLogger().ShowError(string.Concat(errorMessage, StringPool.GetString(313610177)));
				CloseReport();
			});
			return;
		}
		SelectionHelper.InvokeOnMain(new Action(UploadCompletedMessage));
	}

	/// <summary>
	/// Restores the buttons, reports success and clears the pending exception.
	/// </summary>
	private void UploadCompletedMessage()
	{
		SetBusy(true);
		AppBootstrap.GetLogger().ShowInfo(ResourceStrings.GetString108());
		CloseReport();
	}
}
