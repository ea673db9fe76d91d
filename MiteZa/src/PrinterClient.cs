/*
 * Drives a networked printing device over HTTP. A connect call fixes the base URL that every later
 * request is built on. Each command is a POST through one helper, which afterwards re-reads the
 * device status. The status read parses JSON into a PrinterStatus, updates the cached state, the
 * processing flag and the firmware tier, and can raise the inherited ready and busy flags.
 * Print-control methods check those flags, send a command, then poll the status every four seconds
 * for up to 180 seconds. HTTP failures are caught and returned as a ValueHolder carrying the
 * message.
 */
using MiteZa.fprinterconnect;
using MiteZa.fprinterconnect.miicraft;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Adapts the base connector's async operations to the device's HTTP endpoints. Callers treat a
/// holder whose GetValue() is false as failure and pass that same holder upward, so the first
/// failing step's message reaches the caller.
/// </summary>
internal sealed class PrinterClient : DeviceConnectorBase
{
	/// <summary>
	/// One client is shared by every request for the lifetime of the instance.
	/// </summary>
	private HttpClient httpClient = new HttpClient();

	/// <summary>
	/// Set only by SendCommandAsync and always ends with the same suffix, so paths are appended
	/// directly. Every other method depends on it being set first.
	/// </summary>
	private string baseUrl;

	/// <summary>
	/// Cached device state, overwritten on each RefreshStatusAsync. The polling loops below read it
	/// after each refresh.
	/// </summary>
	private FMiiCraftState printerState;

	/// <summary>
	/// True while the last status reported is_processing_state as 1. ResetAsync and StopPrintAsync
	/// poll until it clears.
	/// </summary>
	private bool isProcessing;

	/// <summary>
	/// Chooses which listing URL UpdateFirmwareAsync uses. Only ParseFirmwareVersion assigns it.
	/// </summary>
	private FMiiCraftFwVersion firmwareVersion;

	public override Task<ValueHolder<bool>> InitializeAsync() => RefreshStatusAsync();
	/// <summary>
	/// Reads and applies the device status. PostCommandAsync calls it after every successful
	/// command, and the polling loops call it once per pass. It sets ready for any active state and
	/// busy on Pause, but never clears either flag. Only StartPrintAsync and StopPrintAsync clear
	/// them.
	/// </summary>
	private async Task<ValueHolder<bool>> RefreshStatusAsync()
	{
		string url = baseUrl + StringPool.GetString(313630478);
		string text = string.Empty;
		try
		{
			HttpRequestMessage request = new HttpRequestMessage();
			request.Method = HttpMethod.Get;
			request.RequestUri = new Uri(url);
			base.MessageCallback?.Invoke(url);
			HttpResponseMessage response = await httpClient.SendAsync(request);
			// The status code is captured before EnsureSuccessStatusCode, so the success log can
			// include both its name and its number.
			text = text + response.StatusCode.ToString() + StringPool.GetString(313760837) + ((int)response.StatusCode).ToString();
			response.EnsureSuccessStatusCode();
			base.MessageCallback?.Invoke(url + StringPool.GetString(313760837) + text);
			FMiiCraftStatus miiCraftStatus = await response.Content.ReadFromJsonAsync<FMiiCraftStatus>();
			// A JSON body of literal null deserializes to null and is reported as a failure
			// instead of dereferencing it.
			if (miiCraftStatus == null)
			{
				return new ValueHolder<bool>(StringPool.GetString(313625060));
			}
			PrinterStatus status = new PrinterStatus();
			// The initial curing time is stored through SetRetryCount. LoadSettingsAsync later
			// requires it to be non-zero and sends it back to the device.
			status.SetRetryCount(miiCraftStatus.print.initial_curing_time);
			status.SetStatusText(CoreExtensions.ToStringOrEmpty(miiCraftStatus.print.zipfile_name));
			status.SetMiiCraftState((FMiiCraftState)miiCraftStatus.print.state);
			status.FirmWareVersion = miiCraftStatus.print.device_param.FW_version + StringPool.GetString(313760837) + miiCraftStatus.print.device_param.FW_revision;
			status.SerialNumber = miiCraftStatus.print.device_param.serial_number;
			status.PrinterType = miiCraftStatus.print.model_name + StringPool.GetString(313760844) + miiCraftStatus.print.device_param.name + StringPool.GetString(313757229);
			printerState = status.GetMiiCraftState();
			isProcessing = miiCraftStatus.print.is_processing_state == 1;
			SetStatus(status);
			ParseFirmwareVersion(miiCraftStatus.print.device_param);
			if (status.GetMiiCraftState() == FMiiCraftState.Preparing || status.GetMiiCraftState() == FMiiCraftState.Printing || status.GetMiiCraftState() == FMiiCraftState.Pause || status.GetMiiCraftState() == FMiiCraftState.Inspection || status.GetMiiCraftState() == FMiiCraftState.Continue)
			{
				ready = true;
			}
			if (status.GetMiiCraftState() == FMiiCraftState.Pause)
			{
				busy = true;
			}
			// Raised on every successful refresh, including each pass of the polling loops, not
			// only when a print actually starts.
			GetPrintStartedHandler()?.Invoke(this, EventArgs.Empty);
			return new ValueHolder<bool>(true);
		}
		catch (Exception ex)
		{
			base.MessageCallback?.Invoke(url + StringPool.GetString(313624590) + ex.Message);
			return new ValueHolder<bool>(ex.Message);
		}
	}

	private void ParseFirmwareVersion(FMiiCraftDeviceParam deviceParam)
	{
		string version = deviceParam.FW_version;
		string[] parts = version.Split('.');
		if (parts.Length != 4)
		{
			return;
		}
		// One substring is stripped from the fourth part before parsing, so a suffix on the build
		// segment does not make TryParse fail.
		if (!int.TryParse(parts[0], out var major) || !int.TryParse(parts[1], out var minor) || !int.TryParse(parts[2], out var patch) || !int.TryParse(parts[3].Replace(StringPool.GetString(313628781), string.Empty), out var build))
		{
			return;
		}
		int versionNumber = major * 1000 + minor * 100 + patch * 10 + build;
		// Only the lower-or-equal case is assigned. A higher version leaves the field as it was.
		if (versionNumber <= 5602)
		{
			firmwareVersion = FMiiCraftFwVersion.fw560_t2_OrLower;
		}
	}

	/// <summary>
	/// Acts as the connect step. It takes a full URL or a bare host and builds baseUrl, validates
	/// it, posts an initial command, then loads the file list. connected is set only if all three
	/// succeed.
	/// </summary>
	public override async Task<ValueHolder<bool>> SendCommandAsync(string input)
	{
		if (input.Contains(StringPool.GetString(313629736)))
		{
			baseUrl = input;
			if (!baseUrl.EndsWith(StringPool.GetString(313761022)))
			{
				baseUrl += StringPool.GetString(313761022);
			}
		}
		else
		{
			// Input without the marker is passed to NormalizeFileName with port 8080 to form the
			// base URL.
			baseUrl = NormalizeFileName(input, 8080);
			if (!baseUrl.EndsWith(StringPool.GetString(313761022)))
			{
				baseUrl += StringPool.GetString(313761022);
			}
		}
		// A non-empty string from BuildLogEntry is treated as a validation error and returned as
		// the failure message.
		string text = BuildLogEntry(baseUrl);
		if (!string.IsNullOrEmpty(text))
		{
			return new ValueHolder<bool>(text);
		}
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313629718), null);
		if (!result.GetValue())
		{
			return result;
		}
		result = await UpdateFirmwareAsync();
		if (!result.GetValue())
		{
			return result;
		}
		connected = true;
		return new ValueHolder<bool>(true);
	}

	public override async Task<ValueHolder<bool>> DisconnectAsync()
	{
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313629859), null);
		if (!result.GetValue())
		{
			return result;
		}
		connected = false;
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Validates the path and extension, streams the file as multipart form data, posts a follow-up
	/// command naming the uploaded file without its extension, then refreshes the file list.
	/// Cancellation is checked after the upload and again after the follow-up command.
	/// </summary>
	public override async Task<ValueHolder<bool>> UploadFileAsync(ProgressCallback progress, string filePath, string speedLevel = null, string grayScale = null)
	{
		bool isUploading = false;
		FileStream fileStream = null;
		if (string.IsNullOrEmpty(filePath))
		{
			return new ValueHolder<bool>(StringPool.GetString(313630719));
		}
		if (!File.Exists(filePath))
		{
			return new ValueHolder<bool>(StringPool.GetString(313630719));
		}
		if (!filePath.EndsWith(StringPool.GetString(313629928)))
		{
			return new ValueHolder<bool>(StringPool.GetString(313630693));
		}
		string url = baseUrl + StringPool.GetString(313630658);
		string fileName = Path.GetFileName(filePath);
		string value = BuildLogEntry(url);
		if (!string.IsNullOrEmpty(value))
		{
			return new ValueHolder<bool>(value);
		}
		// A fresh token source is made for each upload, so a cancel from an earlier upload does
		// not carry over.
		cancellationSource = new CancellationTokenSource();
		cancellationToken = cancellationSource.Token;
		isUploading = true;
		string responseText = string.Empty;
		try
		{
			fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			try
			{
				// The boundary includes the current tick count, so each upload uses a different
				// boundary string.
				using (MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent(StringPool.GetString(313731822) + DateTime.Now.Ticks))
				{
					multipartFormDataContent.Add(new StreamContent(fileStream), StringPool.GetString(313630647), fileName);
					base.MessageCallback?.Invoke(url);
					// The flag is captured and passed by reference, so the assignments to false
					// after the post or in the catch are visible to the monitor task.
					new Task(() => MonitorUploadProgress(fileStream, progress, ref isUploading)).Start();
					HttpResponseMessage response = await httpClient.PostAsync(url, multipartFormDataContent, cancellationToken);
					string statusText = responseText + response.StatusCode.ToString() + StringPool.GetString(313760837) + ((int)response.StatusCode).ToString();
					// The body is read before EnsureSuccessStatusCode so that an error response's
					// text is kept in responseText for the failure log.
					string body = await response.Content.ReadAsStringAsync();
					responseText = statusText + StringPool.GetString(313760777) + body;
					response.EnsureSuccessStatusCode();
					base.MessageCallback?.Invoke(url + StringPool.GetString(313760837) + responseText);
				}
				isUploading = false;
			}
			finally
			{
				// The stream is disposed here whether the post succeeded or threw.
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
		}
		catch (Exception ex)
		{
			isUploading = false;
			// A cancelled upload surfaces as an exception from PostAsync. It is reported with the
			// resource text rather than the exception message.
			if (cancellationToken.IsCancellationRequested)
			{
				return new ValueHolder<bool>(ResourceStrings.GetText235());
			}
			base.MessageCallback?.Invoke(StringPool.GetString(313624961) + ex.Message + Environment.NewLine + responseText);
			return new ValueHolder<bool>(ex.Message);
		}
		if (cancellationToken.IsCancellationRequested)
		{
			return new ValueHolder<bool>(ResourceStrings.GetText235());
		}
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313629886), StringPool.GetString(313630629) + fileName.Replace(StringPool.GetString(313629928), string.Empty) + StringPool.GetString(313629919));
		if (!result.GetValue())
		{
			return result;
		}
		if (cancellationToken.IsCancellationRequested)
		{
			return new ValueHolder<bool>(ResourceStrings.GetText235());
		}
		// The listing result is ignored, so a failed refresh after a successful upload still
		// returns true.
		await UpdateFirmwareAsync();
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Uses the same command path as the post-upload step, with a different body prefix and the
	/// file name stripped of its extension. The file list is refreshed afterwards, with its result
	/// ignored.
	/// </summary>
	public override async Task<ValueHolder<bool>> DeleteFileAsync(string fileName)
	{
		string body = StringPool.GetString(313629705) + fileName.Replace(StringPool.GetString(313629928), string.Empty) + StringPool.GetString(313629919);
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313629886), body);
		if (!result.GetValue())
		{
			return result;
		}
		await UpdateFirmwareAsync();
		return new ValueHolder<bool>(true);
	}

	public override async Task<ValueHolder<bool>> ReadFileAsync(string fileName)
	{
		// The extension is appended when missing, so callers may pass either form of the name.
		if (!fileName.EndsWith(StringPool.GetString(313629928)))
		{
			fileName += StringPool.GetString(313629928);
		}
		string body = StringPool.GetString(313630093) + fileName + StringPool.GetString(313630329);
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313630289), body);
		if (!result.GetValue())
		{
			return result;
		}
		await UpdateFirmwareAsync();
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Despite its name, this fetches a listing page and rebuilds the base class message list from
	/// the file names found in it. The URL depends on the firmware tier.
	/// </summary>
	public override async Task<ValueHolder<bool>> UpdateFirmwareAsync()
	{
		string url = baseUrl + StringPool.GetString(313629840);
		if (firmwareVersion == FMiiCraftFwVersion.fw560_t8_OrHigher)
		{
			url = baseUrl + StringPool.GetString(313630071);
		}
		string text = string.Empty;
		try
		{
			HttpRequestMessage request = new HttpRequestMessage();
			request.Method = HttpMethod.Get;
			request.RequestUri = new Uri(url);
			base.MessageCallback?.Invoke(url);
			HttpResponseMessage response = await httpClient.SendAsync(request);
			response.EnsureSuccessStatusCode();
			string content = await response.Content.ReadAsStringAsync();
			if (content == null)
			{
				return new ValueHolder<bool>(StringPool.GetString(313625060));
			}
			// The list is replaced before matching, so names from an earlier listing never remain.
			SetMessages(new List<string>());
			MatchCollection matchCollection = new Regex(StringPool.GetString(313630038)).Matches(content);
			foreach (Match item in matchCollection)
			{
				string value = item.Groups[StringPool.GetString(313629978)].Value;
				// Only names ending in the expected extension and not starting with the excluded
				// prefix are kept. They are URL-decoded before being stored.
				if (!value.StartsWith(StringPool.GetString(313761328)) && value.EndsWith(StringPool.GetString(313629928)))
				{
					string decodedName = HttpUtility.UrlDecode(value);
					GetMessages().Add(decodedName);
				}
			}
			text = text + response.StatusCode.ToString() + StringPool.GetString(313760837) + ((int)response.StatusCode).ToString();
			base.MessageCallback?.Invoke(url + StringPool.GetString(313760837) + text);
			GetPrintFinishedHandler()?.Invoke(this, EventArgs.Empty);
			return new ValueHolder<bool>(true);
		}
		catch (Exception ex)
		{
			base.MessageCallback?.Invoke(url + StringPool.GetString(313629969) + ex.Message);
			return new ValueHolder<bool>(ex.Message);
		}
	}

	/// <summary>
	/// Loads the file and curing value taken from the last status read, then waits for the device
	/// to reach Printing. It is refused when ready is already set, or when the status has no file
	/// name or a zero value.
	/// </summary>
	public override async Task<ValueHolder<bool>> LoadSettingsAsync(string name = null)
	{
		if (ready)
		{
			return new ValueHolder<bool>(StringPool.GetString(313624539));
		}
		PrinterStatus status = (PrinterStatus)GetStatus();
		if (string.IsNullOrEmpty(status.GetStatusText()))
		{
			return new ValueHolder<bool>(StringPool.GetString(313630248));
		}
		if (status.GetRetryCount() == 0)
		{
			return new ValueHolder<bool>(StringPool.GetString(313630447) + status.GetStatusText() + StringPool.GetString(313630394));
		}
		ValueHolder<bool> result = await ReadFileAsync(status.GetStatusText());
		if (!result.GetValue())
		{
			return result;
		}
		result = await PostCommandAsync(StringPool.GetString(313630367), StringPool.GetString(313630351) + status.GetRetryCount() + StringPool.GetString(313630574));
		if (!result.GetValue())
		{
			return result;
		}
		// Up to 180 / 4 = 45 polls, four seconds apart. elapsed counts only the delays, not
		// request time, so the real wait can be longer.
		int elapsed = 0;
		int interval = 4;
		int timeout = 180;
		while (elapsed < timeout && printerState != FMiiCraftState.Printing)
		{
			base.MessageCallback?.Invoke(StringPool.GetString(313624514) + printerState + StringPool.GetString(313757252) + elapsed + StringPool.GetString(313761022) + timeout);
			result = await RefreshStatusAsync();
			if (!result.GetValue())
			{
				return result;
			}
			// Standby during this wait ends the call with an error message instead of waiting out
			// the timeout.
			if (printerState == FMiiCraftState.Standby)
			{
				return new ValueHolder<bool>(StringPool.GetString(313630566));
			}
			elapsed += interval;
			await Task.Delay(interval * 1000);
		}
		// ready is set even when the loop ends by timeout without reaching Printing.
		ready = true;
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Requires ready. It sends the start command and polls until the state is Standby or 180
	/// nominal seconds pass, then clears ready either way.
	/// </summary>
	public override async Task<ValueHolder<bool>> StartPrintAsync()
	{
		if (!ready)
		{
			return new ValueHolder<bool>(StringPool.GetString(313624479));
		}
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313630529), null);
		if (!result.GetValue())
		{
			return result;
		}
		int elapsed = 0;
		int interval = 4;
		int timeout = 180;
		while (elapsed < timeout && printerState != FMiiCraftState.Standby)
		{
			base.MessageCallback?.Invoke(StringPool.GetString(313624458) + printerState + StringPool.GetString(313757252) + elapsed + StringPool.GetString(313761022) + timeout);
			result = await RefreshStatusAsync();
			if (!result.GetValue())
			{
				return result;
			}
			elapsed += interval;
			await Task.Delay(interval * 1000);
		}
		ready = false;
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Refused while busy. It polls until isProcessing clears or the timeout passes, then sets busy
	/// whether or not processing finished.
	/// </summary>
	public override async Task<ValueHolder<bool>> ResetAsync()
	{
		if (busy)
		{
			return new ValueHolder<bool>(StringPool.GetString(313624261));
		}
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313630161), null);
		if (!result.GetValue())
		{
			return result;
		}
		int elapsed = 0;
		int interval = 4;
		int timeout = 180;
		while (elapsed < timeout && isProcessing)
		{
			base.MessageCallback?.Invoke(StringPool.GetString(313624238) + printerState + StringPool.GetString(313757252) + elapsed + StringPool.GetString(313761022) + timeout);
			result = await RefreshStatusAsync();
			if (!result.GetValue())
			{
				return result;
			}
			elapsed += interval;
			await Task.Delay(interval * 1000);
		}
		busy = true;
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// The counterpart of ResetAsync: it requires busy, polls the same way and clears busy at the
	/// end.
	/// </summary>
	public override async Task<ValueHolder<bool>> StopPrintAsync()
	{
		if (!busy)
		{
			return new ValueHolder<bool>(StringPool.GetString(313624204));
		}
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313630145), null);
		if (!result.GetValue())
		{
			return result;
		}
		int elapsed = 0;
		int interval = 4;
		int timeout = 180;
		while (elapsed < timeout && isProcessing)
		{
			base.MessageCallback?.Invoke(StringPool.GetString(313630126) + printerState + StringPool.GetString(313757252) + elapsed + StringPool.GetString(313761022) + timeout);
			result = await RefreshStatusAsync();
			if (!result.GetValue())
			{
				return result;
			}
			elapsed += interval;
			await Task.Delay(interval * 1000);
		}
		busy = false;
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Sends a preparatory command, then the start or the end command depending on isStart,
	/// stopping at the first failure.
	/// </summary>
	public override async Task<ValueHolder<bool>> ExposeLayerAsync(CommandKind printSetting, bool isStart = true, float prePadBedTemperature = 0f)
	{
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313629952), null);
		if (!result.GetValue())
		{
			return result;
		}
		string command = StringPool.GetString(313630193);
		if (!isStart)
		{
			command = StringPool.GetString(313630177);
		}
		result = await PostCommandAsync(command, null);
		if (!result.GetValue())
		{
			return result;
		}
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// Two commands are sent in a fixed order. The second is not sent if the first fails.
	/// </summary>
	public override async Task<ValueHolder<bool>> CancelAsync()
	{
		ValueHolder<bool> result = await PostCommandAsync(StringPool.GetString(313630512), null);
		if (!result.GetValue())
		{
			return result;
		}
		result = await PostCommandAsync(StringPool.GetString(313630496), null);
		if (!result.GetValue())
		{
			return result;
		}
		return new ValueHolder<bool>(true);
	}

	/// <summary>
	/// The single POST path for commands. The body is sent as plain string content only when
	/// non-empty. After a success the status is re-read, so ready, busy, printerState and
	/// isProcessing can change as a side effect of any command.
	/// </summary>
	private async Task<ValueHolder<bool>> PostCommandAsync(string path, string body)
	{
		string url = baseUrl + path;
		string responseText = string.Empty;
		try
		{
			HttpRequestMessage request = new HttpRequestMessage();
			request.Method = HttpMethod.Post;
			request.RequestUri = new Uri(url);
			base.MessageCallback?.Invoke(url);
			if (!string.IsNullOrEmpty(body))
			{
				request.Content = new StringContent(body);
				base.MessageCallback?.Invoke(body);
			}
			HttpResponseMessage response = await httpClient.SendAsync(request);
			string statusText = responseText + response.StatusCode.ToString() + StringPool.GetString(313760837) + ((int)response.StatusCode).ToString();
			string content = await response.Content.ReadAsStringAsync();
			responseText = statusText + StringPool.GetString(313760777) + content;
			response.EnsureSuccessStatusCode();
			base.MessageCallback?.Invoke(url + StringPool.GetString(313760837) + responseText);
			// A command that succeeded still reports failure if the following status read fails.
			ValueHolder<bool> result = await RefreshStatusAsync();
			if (!result.GetValue())
			{
				return result;
			}
			return new ValueHolder<bool>(true);
		}
		catch (Exception ex)
		{
			base.MessageCallback?.Invoke(url + StringPool.GetString(313629969) + ex.Message + Environment.NewLine + responseText);
			return new ValueHolder<bool>(ex.Message);
		}
	}

	/// <summary>
	/// Always returns a new empty list.
	/// </summary>
	public override List<string> GetValidationErrors()
	{
		return new List<string>();
	}

	/// <summary>
	/// Returns a new one-entry list on every call.
	/// </summary>
	public override List<TypeKey> GetAvailableItems()
	{
		return new List<TypeKey>
		{
			new TypeKey(StringPool.GetString(313628773), StringPool.GetString(313628763))
		};
	}
}
