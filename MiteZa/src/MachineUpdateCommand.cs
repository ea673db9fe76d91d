/*
 * Holds several headless commands and UI pieces. MachineUpdateCommand replaces a stored machine
 * with a freshly downloaded definition of the same type, keeping its name and default flag and
 * merging its old print and support profiles as requested. Execute validates the arguments, and
 * UpdateMachine then blocks until the download callback has run. TransparentViewCommand switches
 * rendering to the transparent mesh pass, and two glyph renderers draw small icons.
 * MultipartFileUploader checks a zip file with PrepareUpload, then posts it as multipart form data
 * and reports the outcome through its callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
internal sealed class MachineUpdateCommand : DocumentBase {
	public MachineUpdateCommand() : base(StringPool.GetString(313600471)) {
		this.SetTag(StringPool.GetString(313600471));
		this.SetDescription(StringPool.GetString(313600471));
		this.SetExpanded(false);
		this.SetVisible(true);
		this.SetPriority(3);
	}
	public override string GetToolName() {
		return StringPool.GetString(313600471);
	}
	public override string GetToolDescription() {
		return StringPool.GetString(313600471);
	}
	protected override void OnChanged(EventArgs e) {
		base.OnChanged(e);
	}
	/// <summary>
	/// Finds the machine by MachineId, starts the download for its type, and waits on the calling
	/// thread until the completion callback has run. It returns Error when the id is unknown or no
	/// updated machine was produced, and Success otherwise.
	/// </summary>
	public CommandResult UpdateMachine(MachineUpdateSettings opts) {
		Func<MiteZa.fsettings.Machine, bool> find = (MiteZa.fsettings.Machine m) => m.Id.Equals(opts.MachineId);
		MiteZa.fsettings.Machine machine = PrintSession.GetAppSettings().Machines2.FirstOrDefault(find);
		if (machine == null) {
			AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651007));
			return CommandResult.Error;
		}
		// The callbacks below capture updatedMachine and wait. updatedMachine stays null on the
		// failure path, and that null is what makes the method return Error.
		SettingsManager userService = new SettingsManager();
		MiteZa.fsettings.Machine updatedMachine = null;
		bool wait = true;
		// The merge choices are copied into locals so the completion callback reads them without
		// going back to opts.
		MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions mergeSettingsOption = opts.MergePrintProfiles;
		MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions mergeSupportOption = opts.MergeSupportProfiles;
		// The progress callback only echoes its message. The completion callback receives a
		// failure flag, the downloaded object and an error text.
		userService.DownloadMachine(1, machine.TypeId, true, (string message, int current, int total, string info) => AppBootstrap.WriteHeadlessLine(message), (bool failed, object o, string err) => {
			// All settings changes run inside InvokeOnMain, so the machine list is edited on the
			// main thread rather than in the download callback's context.
			SelectionHelper.InvokeOnMain(() => {
				if (failed) {
					// A failure with an empty error text prints nothing; in either case
					// updatedMachine is left null.
					if (!string.IsNullOrEmpty(err)) {
						AppBootstrap.WriteHeadlessLine(err);
						return;
					}
				} else {
					string machineName = machine.Name;
					// The old name is read before the machine is removed, so the replacement keeps
					// the user's name instead of the downloaded one.
					PrintSession.GetAppSettings().Machines2.Remove(machine);
					MiteZa.fsettings.Machine m2 = (MiteZa.fsettings.Machine)o;
					updatedMachine = MachineHelpers.CloneMachine(m2);
					updatedMachine.Name = machineName;
					// The default flag carries over by toggling it on the new machine.
					if (machine.Default) {
						MachineHelpers.ToggleDefaultMachine(updatedMachine);
					}
					PrintSession.GetAppSettings().Machines2.Add(updatedMachine);
					// Merge rules, with downloaded profiles {A,B} and old profiles {B,C}: TakeNew
					// keeps A,B. TakeOld clears the downloaded list and ends with copies of B,C.
					// Merge keeps A,B and adds C, skipping the old B because that name already
					// exists.
					if (mergeSettingsOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew)
					{
						if (mergeSettingsOption == MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeOld)
						{
							updatedMachine.printprofiles.Clear();
						}
						foreach (MiteZa.fsettings.PrintProfile current in machine.printprofiles)
						{
							// A per-iteration local, so the Any lambda compares against this
							// iteration's profile.
							MiteZa.fsettings.PrintProfile cp = current;
							if (mergeSettingsOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.Merge||!updatedMachine.printprofiles.Any((MiteZa.fsettings.PrintProfile a) => a.PName.Equals(cp.PName)))
							{
								// Old profiles are cloned onto the new machine rather than moved,
								// so the copies belong to updatedMachine.
								updatedMachine.printprofiles.Add(cp.CloneForMachine(machine, updatedMachine, false, string.Empty));
							}
						}
					}
					if (mergeSupportOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeNew)
					{
						if (mergeSupportOption == MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.TakeOld)
						{
							updatedMachine.supportprofiles.Clear();
						}
						foreach (MiteZa.fsettings.SupportProfile current2 in machine.supportprofiles)
						{
							MiteZa.fsettings.SupportProfile sp = current2;
							// Support profiles follow the same rule as print profiles, matched by
							// SName.
							if (mergeSupportOption != MiteZa.fui.Configuration.Dialogs.MachineUpdateOptions.MergeOptions.Merge||!updatedMachine.supportprofiles.Any((MiteZa.fsettings.SupportProfile a) => a.SName.Equals(sp.SName)))
							{
								updatedMachine.supportprofiles.Add(sp.CloneProfile(updatedMachine.Id, false, string.Empty));
							}
						}
					}
					// If the replaced machine was the selected one, its replacement is selected
					// and the current machine, print profile and support profile ids and names are
					// printed.
					if (PrintSession.GetCurrentMachine().Id == machine.Id)
					{
						PrintSession.SelectMachine(updatedMachine.Id);
						AppBootstrap.WriteHeadlessLine(StringPool.GetString(313650832) + PrintSession.GetCurrentMachine().Id.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentMachine().Name + StringPool.GetString(313757252));
						AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651067) + PrintSession.GetCurrentPrintProfile().PId.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentPrintProfile().PName + StringPool.GetString(313757252));
						AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651036) + PrintSession.GetCurrentSupportProfile().SId.ToString() + StringPool.GetString(313760837) + PrintSession.GetCurrentSupportProfile().SName + StringPool.GetString(313757252));
					}
				}
			});
			// Cleared after the InvokeOnMain call on both the success and failure paths, which
			// releases the polling loop below.
			wait = false;
		});
		// Polls every 100 ms, blocking the caller until the completion callback has cleared wait.
		while (wait)
		{
			Thread.Sleep(100);
		}
		if (updatedMachine == null)
		{
			return CommandResult.Error;
		}
		AppBootstrap.WriteHeadlessLine(updatedMachine.Id.ToString() + StringPool.GetString(313760837) + updatedMachine.Name + StringPool.GetString(313600436));
		return CommandResult.Success;
	}
	/// <summary>
	/// Parses the arguments into MachineUpdateSettings and returns InvalidArguments if validation
	/// fails. It also checks that the machine id exists before any download starts.
	/// </summary>
	public override CommandResult Execute(params string[] a) {
		MachineUpdateSettings opts = new MachineUpdateSettings();
		if (!opts.ValidateFilters(a))
		{
			return CommandResult.InvalidArguments;
		}
		if (PrintSession.GetAppSettings().Machines2.Count((MiteZa.fsettings.Machine m) => m.Id.Equals(opts.MachineId)) == 0)
		{
			AppBootstrap.WriteHeadlessLine(StringPool.GetString(313651007));
			return CommandResult.Error;
		}
		return this.UpdateMachine(opts);
	}
	/// <summary>
	/// Prints the command title, with one substring removed, followed by the property description
	/// of a default MachineUpdateSettings.
	/// </summary>
	public override void Persist() {
		MachineUpdateSettings d = new MachineUpdateSettings();
		AppBootstrap.WriteHeadlessLine(this.Title().Replace(StringPool.GetString(313782613), string.Empty) + StringPool.GetString(313760837) + d.DescribeProperties());
	}
}
/// <summary>
/// Command bound to F8 that switches the view to the transparent mesh rendering pass.
/// </summary>
[MenuItem(CommandCategory.View, "draws the mesh transparent. In this mode you can only select supports/infills/holes etc. but not the mesh it self. This helps you to select difficult to select parts. After several commands (hollowing/infill) the program switches to transparent view mode in order to show you the generated features", 0)]
internal sealed class TransparentViewCommand : SettingsPageBase {
	public TransparentViewCommand() : base(StringPool.GetString(313774595)) {
		this.SetTag(StringPool.GetString(313732493));
		this.SetDescription(StringPool.GetString(313732493));
		this.SetItemType(typeof(SupportSketch));
		this.SetKey(MiteZa.fservices.KeyService.FKey.F8);
		this.SetFrozen(true);
	}
	public override string GetToolName() {
		return ResourceStrings.GetString078();
	}
	public override string GetToolDescription() {
		return ResourceStrings.GetString078();
	}
	/// <summary>
	/// On change, clears the feature flags, sets SliceMode to TransparentMesh, marks itself active,
	/// and publishes a ToggleOptions message for listeners.
	/// </summary>
	protected override void OnChanged(EventArgs e) {
		base.OnChanged(e);
		this.ResetFeatureFlags();
		PrintSession.SliceMode = RenderPass.TransparentMesh;
		this.SetActive(true);
		MessageBus.GetInstance().Publish<ToggleOptions>(new ToggleOptions(true, false, false, false, false, true));
	}
}
/// <summary>
/// Draws an icon in unit-square coordinates: a shadow rectangle, an arc stroke, a shadow triangle
/// whose top point sits above the square at y = -0.1, and a text label.
/// </summary>
internal sealed class TriangleMarkerRenderer : GlyphRenderer {
	protected override void Initialize() {
		this.DrawRectangle(0.5f, 0.5f, 0.5f, 0.5f, UiTheme.GetShadowColor(), false, 1f);
		this.DrawArcStroke(this.ForegroundColor(), 0.1f, 0.15f, 0.8f, 0.8f, 200f, 90f, 2f);
		this.DrawPolygon(new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0.4f, -0.1f),
			new SkiaSharp.SKPoint(0.7f, 0.2f),
			new SkiaSharp.SKPoint(0.4f, 0.4f)
		}, UiTheme.GetShadowColor(), false, StringPool.GetString(313769862), 1f);
		this.DrawTextAt(this.ForegroundColor(), StringPool.GetString(313722397), 0f, 0.5f, 1f, false);
	}
}
/// <summary>
/// Posts a local zip file to an HTTP endpoint as multipart form data and reports the result through
/// the Style callback.
/// </summary>
internal sealed class MultipartFileUploader : StyledControl, IReportSession, IDisposable, IRequestHandler {
	private string url;
	private string filePath;
	private string fileNameOverride;
	private string fileFieldName;
	private string fileNameFieldName;
	private HttpClient httpClient;
	/// <summary>
	/// fileFieldname names the form field that carries the file. fileNameFieldname, when given,
	/// names an extra text field that carries the remote file name.
	/// </summary>
	public MultipartFileUploader(CompletionCallback successCallback, ProgressCallback progressCallback, string fileFieldname, string fileNameFieldname = null) : base(successCallback, progressCallback) {
		this.fileFieldName = fileFieldname;
		this.fileNameFieldName = fileNameFieldname;
	}
	public string GetUrl() {
		return this.url;
	}
	public void SetUrl(string value) {
		this.url = value;
	}
	public string GetFilePath() {
		return this.filePath;
	}
	public void SetFilePath(string value) {
		this.filePath = value;
	}
	public string GetFileNameOverride() {
		return this.fileNameOverride;
	}
	public void SetFileNameOverride(string value) {
		this.fileNameOverride = value;
	}
	/// <summary>
	/// Stores the URL, path and remote name first, then checks in order: the file exists, is a
	/// file, and is a valid zip; the URL and file field are set; and a remote name is given only
	/// when a name field exists. Returns the first error message, or an empty string when every
	/// check passes.
	/// </summary>
	public string PrepareUpload(string apiUrl, string filename, string remoteFilename = null) {
		this.SetFilePath(filename);
		this.SetUrl(apiUrl);
		this.SetFileNameOverride(remoteFilename);
		if (!File.Exists(filename))
		{
			return string.Format(ResourceStrings.ResourceString323(), filename);
		}
		if (!FileSystemUtils.IsFile(filename))
		{
			return string.Format(ResourceStrings.GetString021(), filename);
		}
		if (!FileSystemUtils.IsValidZipArchive(filename))
		{
			return string.Format(ResourceStrings.GetString022(), filename);
		}
		if (string.IsNullOrEmpty(apiUrl))
		{
			return ResourceStrings.LocalizedString141() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313701900();
		}
		if (string.IsNullOrEmpty(this.fileFieldName))
		{
			return ResourceStrings.LocalizedString139() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313701900();
		}
		if (!string.IsNullOrEmpty(remoteFilename) && string.IsNullOrEmpty(this.fileNameFieldName))
		{
			return ResourceStrings.LocalizedString142() + StringPool.GetString(313760837) + ResourceStrings.ResourceString313701900();
		}
		// With a name field but no remote name, the local file name is sent instead; a path ending
		// in part.zip sends part.zip.
		if (!string.IsNullOrEmpty(this.fileNameFieldName) && string.IsNullOrEmpty(remoteFilename))
		{
			this.SetFileNameOverride(Path.GetFileName(filename));
		}
		return string.Empty;
	}
	protected override void ExecuteCore() {
		this.UploadAsync();
	}
	/// <summary>
	/// Builds the form with a boundary made from a prefix and the current tick count, attaches the
	/// file and the optional name field, posts it, and invokes Style once with the outcome.
	/// </summary>
	public async Task UploadAsync() {
		Uri requestUri = new Uri(this.GetUrl());
		// Reset so IsStopped, which the progress content polls, does not carry a stop over from an
		// earlier run.
		this.stopped = false;
		try
		{
			using (FileStream stream = new FileStream(this.GetFilePath(), FileMode.Open, FileAccess.Read))
			using (HttpClient client = this.httpClient = new HttpClient())
			using (MultipartFormDataContent form = new MultipartFormDataContent(StringPool.GetString(313731822) + DateTime.Now.Ticks.ToString()))
			{
				ProgressStreamContent content = new ProgressStreamContent(stream, this.GetWriter(), new Func<bool>(this.IsStopped));
				form.Add(content, this.fileFieldName, Path.GetFileName(this.GetFilePath()));
				if (!string.IsNullOrEmpty(this.fileNameFieldName))
				{
					StringContent content2 = new StringContent(this.GetFileNameOverride());
					form.Add(content2, this.fileNameFieldName);
				}
				HttpResponseMessage result = await this.httpClient.PostAsync(requestUri, form);
				// Cleared once the response arrives, so IsOpen turns false.
				this.httpClient = null;
				// On a success status, Style receives false and the reason phrase. On an error
				// status, it receives false and a text built from the status code and reason
				// phrase.
				if (result.IsSuccessStatusCode)
				{
					this.Style?.Invoke(false, CoreExtensions.ToStringOrEmpty(result.ReasonPhrase), null);
				}
				else
				{
					this.Style?.Invoke(false, null, result.StatusCode.ToString() + StringPool.GetString(313760777) + CoreExtensions.ToStringOrEmpty(result.ReasonPhrase));
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception, such as a cancelled request, reports true with a message that ends in
			// the exception text.
			this.httpClient = null;
			this.Style?.Invoke(true, null, ResourceStrings.ResourceString227() + StringPool.GetString(313761014) + Environment.NewLine + ex.Message);
		}
	}
	/// <summary>
	/// After the base handling, cancels the in-flight request if an upload is running.
	/// </summary>
	public override void Open2() {
		base.Open2();
		if (this.httpClient != null)
		{
			DebugDraw.LogDebugOutput(StringPool.GetString(313731793));
			this.httpClient.CancelPendingRequests();
		}
	}
	public override bool IsOpen() {
		return this.httpClient != null;
	}
	public bool HasFileNameField() {
		return !string.IsNullOrEmpty(this.fileNameFieldName);
	}
	private bool IsStopped() {
		return this.stopped;
	}
}
/// <summary>
/// Draws a light gray oval outline with a foreground-colored triangle reaching below it.
/// </summary>
internal sealed class GuideLineRenderer : GlyphRenderer {
	protected override void Initialize() {
		SkiaSharp.SKColor cd = this.ForegroundColor();
		this.DrawOvalOutline(SkiaSharp.SKColors.LightGray, 0.1f, 0.3f, 0.8f, 0.4f, 2f);
		this.DrawPolygon(new SkiaSharp.SKPoint[]
		{
			new SkiaSharp.SKPoint(0.4f, 0.45f),
			new SkiaSharp.SKPoint(0.4f, 0.85f),
			new SkiaSharp.SKPoint(0.7f, 0.65f)
		}, cd, false, StringPool.GetString(313769862), 1f);
	}
}
