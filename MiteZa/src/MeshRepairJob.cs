/*
 * Repairs the first child mesh of each model, either through a remote service or through a local
 * executable, and reports the outcome through the completion callback. ExecuteCore drives
 * everything. In server mode it first rejects the batch if any mesh is too large. Then, for each
 * model, it sends the mesh, polls the job status and, on success, fetches the result and applies
 * it to Report. The job id, the status response, the current model, the temp paths and the four
 * upload/download flags are shared between these steps. Each waiting loop checks the inherited
 * stopped flag so the job can be cancelled. Every failure sets stopped and passes errorMessage or
 * a fixed text to the callback.
 */
using MiteZa.falgoritms.meshrepair;
using MiteZa.objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;

internal sealed class MeshRepairJob : StyledControl, IReportSession, IDisposable
{
	/// <summary>
	/// Processed in list order. Only the first child mesh of each model is repaired, and models
	/// with no child are skipped.
	/// </summary>
	private List<StlModel> models;

	/// <summary>
	/// Collects the model/mesh bindings and summary lines built by ApplyRepairedMesh, and is handed
	/// to every completion callback.
	/// </summary>
	public ServiceState Report;

	private string serviceUrl;

	private string errorMessage;

	/// <summary>
	/// Regenerated for every model and embedded in the upload, status and download URLs, so each
	/// server request refers to the current model only.
	/// </summary>
	private Guid jobId;

	/// <summary>
	/// Latest job status, either deserialized from the server or built from the local tool's status
	/// files. ExecuteCore reads it after polling to choose success or failure.
	/// </summary>
	private CheckResponse checkResponse;

	private StlModel currentModel;

	/// <summary>
	/// The four flags are reset at the start of each model and set by the async callbacks or the
	/// local path, ending the busy-wait loops.
	/// </summary>
	private bool uploadCompleted;

	private bool uploadFailed;

	private bool downloadCompleted;

	private bool downloadFailed;

	private bool useLocalTool;

	public static string ToolFileName = StringPool.GetString(313765688);

	private string toolPath;

	private string inputFilePath;

	private string outputFolderPath;

	/// <summary>
	/// Encrypts the file written for the local tool and decrypts the file it produces; only the
	/// local path uses it.
	/// </summary>
	private byte[] encryptionKey;

	private Process toolProcess;

	public MeshRepairJob(ProgressCallback progress, CompletionCallback completion, List<StlModel> models, bool useServer)
		: base(completion, progress)
	{
		this.models = models;
		Report = new ServiceState();
		serviceUrl = StringPool.GetString(313765505);
		useLocalTool = !useServer;
		encryptionKey = System.Text.Encoding.ASCII.GetBytes(StringPool.GetString(313765729));
		// The tool executable is expected in the application's entry directory.
		toolPath = AppBootstrap.GetEntryDirectory() + FileSystemUtils.GetDirectorySeparator() + ToolFileName;
	}

	protected override void ExecuteCore()
	{
		FoldableMesh mesh = null;
		foreach (StlModel item in models)
		{
			StlModel model = item;
			FoldableMesh firstMesh = model.GetChildren().FirstOrDefault();
			if (firstMesh == null)
			{
				continue;
			}
			mesh = firstMesh;
			// The size limit applies only in server mode and is checked before any model is
			// processed, so one mesh above 1,000,000 triangles (for example 1,200,000) cancels the
			// whole batch with its name and count in the message.
			if (!useLocalTool && mesh.CountTriangles() > 1000000)
			{
				int num = mesh.CountTriangles();
				errorMessage = StringPool.GetString(313765656) + model.Name + StringPool.GetString(313765644) + num.ToString() + StringPool.GetString(313765632);
				stopped = true;
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, errorMessage);
				}
				return;
			}
		}
		// stopped is rechecked at the start and after each stage, so a cancel from elsewhere
		// breaks out to the final callback rather than starting the next stage.
		foreach (StlModel nextModel in models)
		{
			if (stopped)
			{
				break;
			}
			currentModel = nextModel;
			downloadCompleted = false;
			uploadCompleted = false;
			uploadFailed = false;
			downloadFailed = false;
			jobId = Guid.NewGuid();
			FoldableMesh repairMesh = nextModel.GetChildren().FirstOrDefault();
			if (repairMesh == null)
			{
				continue;
			}
			// Local mode writes an encrypted file and starts the tool; server mode uploads the
			// archive. Either failure ends the whole job.
			if (useLocalTool)
			{
				if (!StartLocalRepair(repairMesh))
				{
					stopped = true;
					CompletionCallback callback = Style;
					if (callback != null)
					{
						callback.Invoke(stopped, Report, errorMessage);
					}
					return;
				}
			}
			else if (!UploadMesh(repairMesh))
			{
				stopped = true;
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, errorMessage);
				}
				return;
			}
			if (stopped)
			{
				break;
			}
			if (useLocalTool)
			{
				// Only the local path is timed here; the elapsed milliseconds go into TimeFix,
				// which ApplyRepairedMesh prints in the report.
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				if (!PollLocalStatus())
				{
					stopped = true;
					StopLocalTool();
					Style?.Invoke(stopped, Report, errorMessage);
					stopwatch.Stop();
					return;
				}
				stopwatch.Stop();
				if (checkResponse != null)
				{
					checkResponse.TimeFix = (int)stopwatch.ElapsedMilliseconds;
				}
			}
			else if (!PollServerStatus())
			{
				stopped = true;
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, errorMessage);
				}
				return;
			}
			if (stopped)
			{
				break;
			}
			// Guards against polling having ended without any status being recorded.
			if (checkResponse == null)
			{
				stopped = true;
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, StringPool.GetString(313765780));
				}
				return;
			}
			if (stopped)
			{
				break;
			}
			// Error reports the server's error text, and Repair_Failed a fixed message.
			// Repair_Success fetches the result. Any other final status ends the job with the
			// status name appended.
			if (checkResponse.JobStatus == RepairStatus.Error)
			{
				stopped = true;
				StopLocalTool();
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, checkResponse.Error);
				}
				return;
			}
			else if (checkResponse.JobStatus == RepairStatus.Repair_Failed)
			{
				stopped = true;
				StopLocalTool();
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, StringPool.GetString(313763960));
				}
				return;
			}
			else if (checkResponse.JobStatus == RepairStatus.Repair_Success)
			{
				// On success, local mode decrypts the tool's output file while server mode
				// downloads the result; both then apply it through ApplyRepairedMesh.
				if (useLocalTool && !ReadLocalResult())
				{
					stopped = true;
					StopLocalTool();
					CompletionCallback callback = Style;
					if (callback != null)
					{
						callback.Invoke(stopped, Report, errorMessage);
					}
					return;
				}
				else if (!useLocalTool && !DownloadResult())
				{
					stopped = true;
					CompletionCallback callback = Style;
					if (callback != null)
					{
						callback.Invoke(stopped, Report, errorMessage);
					}
					return;
				}
			}
			else
			{
				stopped = true;
				CompletionCallback callback = Style;
				if (callback != null)
				{
					callback.Invoke(stopped, Report, StringPool.GetString(313763912) + checkResponse.JobStatus);
				}
				return;
			}
		}
		// Reached after every model is handled or after a break on stopped; the callback then gets
		// a null message.
		running = false;
		CompletionCallback finishedCallback = Style;
		if (finishedCallback != null)
		{
			finishedCallback.Invoke(stopped, Report, null);
		}
	}

	private bool UploadMesh(FoldableMesh mesh)
	{
		try
		{
			// Serializes the mesh into an in-memory archive that is sent as the request body.
			StlcExporter exporter = new StlcExporter(null, null, mesh, StringPool.GetString(313763881), true);
			using (MemoryStream mStrm = exporter.BuildArchiveStream())
			{
				using (WebClient client = new WebClient())
				{
					MiteZa.WhiteLabel whiteLabel = UiTheme.GetWhiteLabel();
					string address = serviceUrl + StringPool.GetString(313763865) + jobId.ToString() + StringPool.GetString(313764082) + whiteLabel.ToString();
					client.UploadProgressChanged += OnUploadProgressChanged;
					client.UploadDataCompleted += OnUploadDataCompleted;
					// Returns immediately. OnUploadDataCompleted sets uploadCompleted, which the
					// loop below waits on, and OnUploadProgressChanged reports progress meanwhile.
					client.UploadDataAsync(new Uri(address), StringPool.GetString(313764069), mStrm.ToArray());
				}
			}
			// Busy-waits in 20 ms steps. A stop returns false without setting errorMessage, so the
			// callback carries whatever message was already there.
			while (!uploadCompleted)
			{
				Thread.Sleep(20);
				if (stopped)
				{
					return false;
				}
			}
			if (uploadFailed)
			{
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			// Export or request exceptions become the error text shown by ExecuteCore.
			errorMessage = StringPool.GetString(313764056) + ex.Message;
			return false;
		}
	}

	private bool StartLocalRepair(FoldableMesh mesh)
	{
		try
		{
			// Shows the preparing status with zero progress before the export, which can take a
			// while.
			GetWriter().Invoke(StringPool.GetString(313764032), 0, 100, string.Empty);
			StlcExporter exporter = new StlcExporter(null, null, mesh, StringPool.GetString(313763881), true);
			using (MemoryStream memoryStream = exporter.BuildArchiveStream())
			{
				Guid guid = Guid.NewGuid();
				// Input file and output folder share one new Guid, so the tool's results can be
				// located from inputFilePath. The folder path ends with a separator.
				inputFilePath = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313764009) + guid.ToString() + StringPool.GetString(313763995);
				outputFolderPath = AppBootstrap.GetAppDataFolder() + StringPool.GetString(313764009) + guid.ToString() + FileSystemUtils.GetDirectorySeparator();
				byte[] bytes = CryptoHelper.AesEncrypt(memoryStream.ToArray(), encryptionKey);
				File.WriteAllBytes(inputFilePath, bytes);
				// Marked as uploaded once the encrypted file is on disk, mirroring the server
				// flow.
				uploadCompleted = true;
			}
			ProcessStartInfo startInfo = new ProcessStartInfo();
			// The input path is wrapped on both sides by the same pooled string before being
			// passed as the tool's argument.
			startInfo.Arguments = StringPool.GetString(313763983) + inputFilePath + StringPool.GetString(313763983);
			startInfo.FileName = toolPath;
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.CreateNoWindow = true;
			startInfo.UseShellExecute = true;
			// The process handle is kept so StopLocalTool can kill it on error. This method does
			// not wait for the tool; PollLocalStatus tracks it.
			toolProcess = Process.Start(startInfo);
			return true;
		}
		catch (Exception ex)
		{
			errorMessage = StringPool.GetString(313763975) + ex.Message;
			return false;
		}
	}

	/// <summary>
	/// Polls once per second until the status reaches Repair_Success or beyond, which relies on the enum
	/// order of RepairStatus.
	/// </summary>
	private bool PollServerStatus()
	{
		try
		{
			// The initial value only serves to enter the loop; the first response overwrites it.
			RepairStatus repairStatus = RepairStatus.Inserted;
			Uri requestUri = new Uri(serviceUrl + StringPool.GetString(313764207) + jobId.ToString());
			using WebClient webClient = new WebClient();
			while (repairStatus < RepairStatus.Repair_Success)
			{
				if (stopped)
				{
					return false;
				}
				// Waits one second before every request, including the first.
				Thread.Sleep(1000);
				// Blocks on the task; network errors surface as an AggregateException and are
				// caught below.
				string result = webClient.DownloadStringTaskAsync(requestUri).Result;
				// Each response replaces checkResponse, so after the loop it holds the final
				// status that ExecuteCore inspects.
				checkResponse = JsonSerializer.Deserialize<CheckResponse>(result);
				repairStatus = checkResponse.JobStatus;
				switch (checkResponse.JobStatus)
				{
				case RepairStatus.In_Queue:
				case RepairStatus.Inserted:
				{
					string str2 = StringPool.GetString(313764180) + checkResponse.queueCount.ToString() + StringPool.GetString(313764153);
					GetWriter().Invoke(str2, 0, 100, string.Empty);
					break;
				}
				case RepairStatus.Reading_File:
				{
					string str3 = StringPool.GetString(313764124);
					GetWriter().Invoke(str3, 0, 100, string.Empty);
					break;
				}
				case RepairStatus.Repairing:
				{
					string str = StringPool.GetString(313764099) + checkResponse.Process.ToString(StringPool.GetString(313764334));
					// The server's Process is a fraction: 0.42 gives 42, clamped into 0..100.
					GetWriter().Invoke(str, MathUtil.Clamp((int)(checkResponse.Process * 100.0), 0, 100), 100, string.Empty);
					break;
				}
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			errorMessage = StringPool.GetString(313764327) + ex.Message;
			return false;
		}
	}

	/// <summary>
	/// Follows the local tool by reading the status files it writes into outputFolderPath once per
	/// second, until the status reaches Repair_Success or beyond, or the job is stopped.
	/// </summary>
	private bool PollLocalStatus()
	{
		List<string> procs = new List<string>();
		RepairStatus repairStatus = RepairStatus.Inserted;
		try
		{
			while (repairStatus < RepairStatus.Repair_Success)
			{
				if (stopped)
				{
					return false;
				}
				string displayStatus = string.Empty;
				Thread.Sleep(1000);
				// A missing output folder gets one extra 3-second grace period. If it still does
				// not exist, polling fails with the folder path in the message.
				if (!Directory.Exists(outputFolderPath))
				{
					displayStatus = displayStatus + StringPool.GetString(313764295);
					GetWriter().Invoke(displayStatus, 0, 100, string.Empty);
					Thread.Sleep(3000);
					if (Directory.Exists(outputFolderPath))
					{
						continue;
					}
					errorMessage = StringPool.GetString(313764256) + Environment.NewLine + outputFolderPath;
					return false;
				}
				// The files are sorted with NaturalStringComparer, and the last entry is taken as
				// the newest status.
				List<string> list = Directory.GetFiles(outputFolderPath).OrderBy(a => a, new NaturalStringComparer<string>(true)).ToList();
				// No status file yet: loop again after the next one-second sleep.
				if (list.Count == 0)
				{
					continue;
				}
				string fileName = Path.GetFileName(list.Last());
				if (!procs.Contains(fileName))
				{
					if (checkResponse == null)
					{
						checkResponse = new CheckResponse();
					}
					try
					{
						// The file text is split on '-' into a status number and a progress value.
						// For example, "3-45.5" gives status value 3 and Process 45.5.
						string[] array = File.ReadAllText(list.Last()).Split('-');
						repairStatus = (RepairStatus)int.Parse(array[0]);
						checkResponse.JobStatus = repairStatus;
						checkResponse.Process = double.Parse(array[1]);
						if (repairStatus == RepairStatus.Error)
						{
							errorMessage = StringPool.GetString(313764475);
						}
					}
					catch (Exception)
					{
						checkResponse.Error = StringPool.GetString(313764444);
						errorMessage = StringPool.GetString(313764444);
						return false;
					}
				}
				switch (checkResponse.JobStatus)
				{
				case RepairStatus.In_Queue:
				case RepairStatus.Inserted:
				{
					string str2 = displayStatus + StringPool.GetString(313764180) + checkResponse.queueCount.ToString() + StringPool.GetString(313764153);
					GetWriter().Invoke(str2, 0, 100, string.Empty);
					break;
				}
				case RepairStatus.Reading_File:
				{
					string str3 = displayStatus + StringPool.GetString(313764124);
					GetWriter().Invoke(str3, 0, 100, string.Empty);
					break;
				}
				case RepairStatus.Repairing:
				{
					string str = displayStatus + StringPool.GetString(313764099) + checkResponse.Process.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313764406);
					// Unlike the server, the local Process is already a percentage: 45.5 gives 45,
					// clamped into 0..100.
					GetWriter().Invoke(str, MathUtil.Clamp((int)checkResponse.Process, 0, 100), 100, string.Empty);
					break;
				}
				}
			}
			// Returns false when the last parsed status is Error, so ExecuteCore uses the message
			// set above.
			return repairStatus != RepairStatus.Error;
		}
		catch (Exception ex)
		{
			errorMessage = StringPool.GetString(313764327) + ex.Message;
			return false;
		}
	}

	private bool DownloadResult()
	{
		try
		{
			byte[] resultData = null;
			Uri requestUri = new Uri(serviceUrl + StringPool.GetString(313764398) + jobId.ToString());
			using (WebClient wc = new WebClient())
			{
				wc.DownloadProgressChanged += OnDownloadProgressChanged;
				// Records either the failure or the bytes, then always sets downloadCompleted so
				// the wait below ends in both cases.
				wc.DownloadDataCompleted += delegate(object sender, DownloadDataCompletedEventArgs e)
				{
					if (e.Error != null)
					{
						downloadFailed = true;
						errorMessage = StringPool.GetString(313765531) + e.Error.Message;
					}
					else
					{
						resultData = e.Result;
					}
					downloadCompleted = true;
				};
				wc.DownloadDataAsync(requestUri);
			}
			// Polls in 20 ms steps; a stop returns false before any result is applied.
			while (!downloadCompleted)
			{
				if (stopped)
				{
					return false;
				}
				Thread.Sleep(20);
			}
			if (downloadFailed)
			{
				return false;
			}
			// resultData was assigned by the handler before downloadCompleted became true.
			ApplyRepairedMesh(resultData);
			return true;
		}
		catch (Exception ex)
		{
			errorMessage = StringPool.GetString(313765531) + ex.Message;
			return false;
		}
	}

	/// <summary>
	/// Turns the repaired archive bytes into a mesh, binds it to currentModel in Report, and
	/// appends report lines with the before, after and difference counts of triangles and vertices,
	/// plus the fix time. For example, 1000 triangles repaired to 980 shows a difference of -20.
	/// Null data or a model without a child mesh throws, and the callers catch it.
	/// </summary>
	private void ApplyRepairedMesh(byte[] data)
	{
		using MemoryStream strm = new MemoryStream(data);
		FoldableMesh repairedMesh = new StlcImporter(null, null).ReadStlcStream(strm);
		FoldableMesh originalMesh = currentModel.GetChildren().FirstOrDefault();
		// Copies the original mesh's displayed transform so the repaired mesh keeps the same
		// placement.
		repairedMesh.ApplyTransformState(originalMesh.GetDisplayedTransform(false));
		ItemBinding2 binding = new ItemBinding2(currentModel, new List<FoldableMesh> { repairedMesh });
		Report.GetConfig().Add(binding);
		Report.GetErrors().Add(StringPool.GetString(313764361) + currentModel.Name);
		Report.GetErrors().Add(string.Format(StringPool.GetString(313764598), originalMesh.CountTriangles(), repairedMesh.CountTriangles(), (repairedMesh.CountTriangles() - originalMesh.CountTriangles()).ToString(StringPool.GetString(313764553))));
		Report.GetErrors().Add(string.Format(StringPool.GetString(313764539), originalMesh.GetVertexCount(), repairedMesh.GetVertexCount(), (repairedMesh.GetVertexCount() - originalMesh.GetVertexCount()).ToString(StringPool.GetString(313764553))));
		Report.GetErrors().Add(StringPool.GetString(313764488) + checkResponse.TimeFix.ToString() + StringPool.GetString(313764723));
		Report.GetErrors().Add(StringPool.GetString(313760837));
	}

	private bool ReadLocalResult()
	{
		try
		{
			// The output file path comes from inputFilePath by replacing the input suffix string
			// with the output one.
			string path = inputFilePath.Replace(StringPool.GetString(313763995), StringPool.GetString(313764712));
			byte[] data = CryptoHelper.AesDecrypt(File.ReadAllBytes(path), encryptionKey);
			downloadCompleted = true;
			ApplyRepairedMesh(data);
			// Temp files are removed only after the mesh has been applied, so a failed import
			// leaves them in place.
			DeleteTempFiles();
			return true;
		}
		catch (Exception ex)
		{
			errorMessage = StringPool.GetString(313764697) + ex.Message;
			return false;
		}
	}

	/// <summary>
	/// Does nothing in server mode. Otherwise it removes the output file, the input file and the
	/// output folder; any error is swallowed, so cleanup never changes the job's result.
	/// </summary>
	private void DeleteTempFiles()
	{
		if (!useLocalTool)
		{
			return;
		}
		try
		{
			string path = inputFilePath.Replace(StringPool.GetString(313763995), StringPool.GetString(313764712));
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			if (File.Exists(inputFilePath))
			{
				File.Delete(inputFilePath);
			}
			if (Directory.Exists(outputFolderPath))
			{
				Directory.Delete(outputFolderPath, recursive: true);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Kills the tool if it is still running, then cleans up temp files. Exceptions are written to
	/// the console and rethrown to ExecuteCore.
	/// </summary>
	private void StopLocalTool()
	{
		if (!useLocalTool)
		{
			return;
		}
		try
		{
			if (!toolProcess.HasExited)
			{
				toolProcess?.Kill();
			}
			DeleteTempFiles();
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			throw;
		}
	}

	private void OnUploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
	{
		// Fills the pooled format string with the user state, bytes sent and total bytes, and
		// forwards the client's own percentage.
		string text = string.Format(StringPool.GetString(313764665), (string)e.UserState, e.BytesSent, e.TotalBytesToSend);
		GetWriter().Invoke(text, e.ProgressPercentage, 100, string.Empty);
	}

	private void OnUploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
	{
		// uploadFailed is set before uploadCompleted, so UploadMesh sees the failure when its wait
		// ends.
		if (e.Error != null)
		{
			uploadFailed = true;
			errorMessage = StringPool.GetString(313764630) + e.Error.Message;
		}
		uploadCompleted = true;
	}

	private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
	{
		string text = string.Format(StringPool.GetString(313764862), (string)e.UserState, e.BytesReceived, e.TotalBytesToReceive);
		GetWriter().Invoke(text, e.ProgressPercentage, 100, string.Empty);
	}
}
