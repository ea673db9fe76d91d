/*
 * Runs a batch test: it imports models, optionally prepares them, renders top-view images, slices
 * them and writes everything under an output folder. In the default mode every top-level file in
 * the source folder is processed once. With the all-machines option it first downloads the machine
 * list for each WhiteLabel value, then downloads each machine in turn and processes one test file
 * for every print profile of that machine. StartRun hands the work to a Task worker thread, and UI
 * changes go through SelectionHelper.InvokeOnMain. The worker waits on flags (waitingForList, the
 * local waiting) that are cleared inside main-thread callbacks, and shares machinesByBrand,
 * totalMachines, processedMachines and cancelRequested with those callbacks.
 */
using MiteZa;
using MiteZa.fsettings;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed partial class BatchTestPanel : ControlPanelBase
{
	private readonly ConfirmDialog confirmDialog;

	/// <summary>
	/// Machine lists keyed by the brand that was applied when each list arrived.
	/// OnMachineListLoaded fills it and the second pass of RunBatch reads it.
	/// </summary>
	private Dictionary<WhiteLabel, List<FMachineListDto>> machinesByBrand = new Dictionary<WhiteLabel, List<FMachineListDto>>();

	/// <summary>
	/// Set by RequestCancel. RunBatch checks it between machines and between files, so a machine or
	/// file already in progress runs to its end.
	/// </summary>
	private bool cancelRequested;

	private bool isProcessing;

	private string resultDirectory;

	/// <summary>
	/// Handshake between RunBatch on the worker thread and OnMachineListLoaded on the main thread;
	/// RunBatch sets it and sleeps until the callback clears it.
	/// </summary>
	private bool waitingForList;

	/// <summary>
	/// Sum of all brand list sizes for an all-machines run, added up in OnMachineListLoaded.
	/// ProcessFile compares processedMachines against it to decide when to clear the loaded models.
	/// </summary>
	private int totalMachines;

	private int processedMachines;

	private Label2 titleLabel = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313727444(), null);

	private GridLayout headerGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private TextBox2 sourceFolderBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313569955), string.Empty);

	private TextBox2 outputFolderBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313569937), string.Empty);

	private IFileEntry sourceFolderPicker = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313708086(), null, null);

	private IFileEntry outputFolderPicker = AppBootstrap.ViewRegistry.CreateFileEntry(null, ResourceStrings.ResourceString313708086(), null, null);

	private GridLayout optionsGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private GridLayout logGrid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

	private IPreviewItem allMachinesCheckBox = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313616671), StringPool.GetString(313570172), false, string.Empty);

	private TextBox2 fileSummaryBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313570145), string.Empty);

	private TextBox2 machineListBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313570126), string.Empty);

	private TextBox2 logBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313570106), string.Empty);

	private IFileEntry loadMachinesEntry = AppBootstrap.ViewRegistry.CreateFileEntry(null, StringPool.GetString(313570094), null, null);

	private ProgressBar progressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();

	private ProgressBar overallProgressBar = AppBootstrap.ViewRegistry.CreateSeparatorItem();

	private IPreviewItem prepareCheckBox = AppBootstrap.ViewRegistry.CreatePreviewItem(StringPool.GetString(313709173), StringPool.GetString(313570070), false, string.Empty);

	public BatchTestPanel(ConfirmDialog dialog, IPanelView view)
		: base(view, StringPool.GetString(313600304), true, true, false)
	{
		InitializeLayout();
		// Both default folders sit on the desktop. The user can later change the source or output
		// folder through the pickers.
		sourceFolderBox.SetText(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313570284));
		outputFolderBox.SetText(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313570275));
		outputFolderPicker.AddNameChanged(OnOutputFolderClick);
		sourceFolderPicker.AddNameChanged(OnSourceFolderClick);
		loadMachinesEntry.AddNameChanged(delegate
		{
			LoadMachineList();
		});
		confirmDialog = dialog;
		captionLabel.SetText(string.Empty);
		// StartRun is registered as the execute handler and RequestCancel as the validator on the
		// panel's view.
		view.SetCanExecute(StartRun);
		view.SetValidator(RequestCancel);
	}

	private void OnSourceFolderClick(object sender, EventArgs e)
	{
		using ConfirmDialog picker = AppBootstrap.ResourceProvider.GetStorage();
		if (picker.ShowPicker())
		{
			sourceFolderBox.SetText(picker.GetPath());
			SummarizeSourceFiles();
		}
	}

	private void OnOutputFolderClick(object sender, EventArgs e)
	{
		using ConfirmDialog picker = AppBootstrap.ResourceProvider.GetStorage();
		if (picker.ShowPicker())
		{
			outputFolderBox.SetText(picker.GetPath());
		}
	}

	/// <summary>
	/// Rebuilds the extension summary from scratch. Directory.GetFiles without a search option
	/// lists only the top folder, matching what RunBatch processes.
	/// </summary>
	private void SummarizeSourceFiles()
	{
		Dictionary<string, int> dictionary;
		if (!Directory.Exists(sourceFolderBox.GetText()))
		{
			AppBootstrap.GetLogger().ShowMessage(StringPool.GetString(313576561));
			return;
		}
		string[] files = Directory.GetFiles(sourceFolderBox.GetText());
		dictionary = new Dictionary<string, int>();
		string[] array = files;
		foreach (string path in array)
		{
			// Files whose normalized extensions are equal share one counter, so two such files
			// give a count of 2 under one key.
			string key = FileSystemUtils.GetNormalizedExtension(path);
			if (dictionary.ContainsKey(key))
			{
				dictionary[key]++;
			}
			else
			{
				dictionary.Add(key, 1);
			}
		}
		fileSummaryBox.SetText(string.Empty);
		using Dictionary<string, int>.Enumerator enumerator2 = dictionary.GetEnumerator();
		while (enumerator2.MoveNext())
		{
			KeyValuePair<string, int> current = enumerator2.Current;
			TextBox2 obj = fileSummaryBox;
			obj.SetText(obj.GetText() + StringPool.GetString(313757245) + current.Key + StringPool.GetString(313576528) + current.Value + Environment.NewLine);
		}
	}

	private void LoadMachineList()
	{
		new SettingsManager().DownloadMachineList(9999, delegate(string text, int current, int total, string status)
		{
			OnMachineListProgress(text, current, total, status);
		}, delegate(bool failed, object result, string message)
		{
			OnMachineListLoaded(failed, result, message);
		}, true);
	}

	private void OnMachineListLoaded(bool failed, object result, string message)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			captionLabel.SetText(string.Empty);
			progressBar.SetValue(0);
			if (failed)
			{
				if (!string.IsNullOrEmpty(message))
				{
					AppBootstrap.GetLogger().ShowMessage(ResourceStrings.ResourceString002() + Environment.NewLine + Environment.NewLine + Environment.NewLine + message.Replace(StringPool.GetString(313761006), string.Empty));
				}
			}
			else
			{
				List<FMachineListDto> source = (List<FMachineListDto>)result;
				// Sorts by name so the text box and the later processing order follow machine
				// names in ascending order.
				source = source.OrderBy((FMachineListDto entry) => entry.Name).ToList();
				// Adds rather than assigns, because RunBatch loads one list per brand and needs
				// the sum. RunBatch resets it to zero before the first brand.
				totalMachines += source.Count;
				machineListBox.SetText(string.Empty);
				foreach (FMachineListDto item in source)
				{
					TextBox2 obj = machineListBox;
					obj.SetText(obj.GetText() + item.Name + Environment.NewLine);
				}
				// The list is stored under the brand that is applied at this moment, so
				// BrandSetup.ApplyBrand has to run before LoadMachineList. A second load for the
				// same brand replaces the stored list.
				machinesByBrand[UiTheme.GetWhiteLabel()] = source;
			}
			// Cleared on success and on failure alike, so a worker waiting in RunBatch never stays
			// stuck on a failed download.
			waitingForList = false;
		});
	}

	private void OnMachineListProgress(string text, int current, int total, string status)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			captionLabel.SetText(status);
			progressBar.SetValue(MathUtil.Percent(current, total));
		});
	}

	private void ResetProgress()
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			progressBar.SetValue(0);
			captionLabel.SetText(string.Empty);
		});
	}

	private void OnStepFinished(bool failed, string message)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			ResetProgress();
		});
	}

	private void OnSliceFinished(bool failed, object result, string message)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			ResetProgress();
		});
	}

	private void OnStepProgress(string text, int current, int total, string status)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			progressBar.SetValue(MathUtil.Percent(current, total));
			// The caption shows the step text followed by current and total, joined by pooled
			// separator strings.
			captionLabel.SetText(text + StringPool.GetString(313757237) + current + StringPool.GetString(313761022) + total + StringPool.GetString(313757229));
		});
	}

	private void SetOverallProgress(int current, int total)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			// The maximum is set before the value, so the value is never checked against an
			// outdated maximum.
			overallProgressBar.SetMaximum(total);
			overallProgressBar.SetValue(current);
			captionLabel.SetText(string.Format(StringPool.GetString(313570046), current, total));
		});
	}

	private void AppendLog(string line)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			logBox.SetText(logBox.GetText() + line + Environment.NewLine);
		});
	}

	private void ReplaceLastLog(string line)
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			// Finds the start of the last line by dropping the trailing newline and searching
			// backwards. With "\n" as NewLine and text "a\nb\n", the trimmed text is "a\nb", the
			// index is 1, Remove(1) leaves "a", and appending "\nc\n" gives "a\nc\n".
			int num = logBox.GetText().Substring(0, logBox.GetText().Length - Environment.NewLine.Length).LastIndexOf(Environment.NewLine);
			logBox.SetText(logBox.GetText().Remove(num));
			TextBox2 obj = logBox;
			obj.SetText(obj.GetText() + Environment.NewLine + line + Environment.NewLine);
		});
	}

	private void ClearLog()
	{
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			logBox.SetText(string.Empty);
		});
	}

	/// <summary>
	/// Always returns true. The imported model is not returned: callers take it from
	/// PrintSession.Models.Last().
	/// </summary>
	private bool ImportModel(string filePath)
	{
		FileImportExport.ImportFile(filePath, false, true, false, false, null);
		SelectionHelper.InvokeOnMain((Action)delegate
		{
			AppendLog(StringPool.GetString(313570032) + Path.GetFileName(filePath));
		});
		return true;
	}

	private bool StartRun()
	{
		// Turns on auto-scaling for imports before any file of this run is imported.
		PrintSession.GetAppSettings().AutoScaleOnImport = true;
		if (!Directory.Exists(sourceFolderBox.GetText()))
		{
			AppBootstrap.GetLogger().ShowMessage(StringPool.GetString(313576561));
			return false;
		}
		// The shared result folder is deleted and recreated on every start, so result images from
		// an earlier run are lost.
		resultDirectory = outputFolderBox.GetText() + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313576515);
		if (Directory.Exists(resultDirectory))
		{
			Directory.Delete(resultDirectory, recursive: true);
		}
		Directory.CreateDirectory(resultDirectory);
		// The file list is taken here, before the worker starts, so files added later are not part
		// of this run.
		List<string> files = Directory.GetFiles(sourceFolderBox.GetText()).ToList();
		// Runs on a worker thread because RunBatch and ProcessMachine sleep-poll for flags that
		// main-thread callbacks clear.
		Task.Run(() => RunBatch(files));
		return false;
	}

	/// <summary>
	/// In all-machines mode the files list is ignored and ProcessMachine uses its own test file;
	/// otherwise each listed file goes through ProcessFile with perMachine false.
	/// </summary>
	private void RunBatch(List<string> files)
	{
		if (allMachinesCheckBox.GetIsSelected())
		{
			machinesByBrand.Clear();
			totalMachines = 0;
			// First pass: the lists are loaded one brand at a time. Only one waitingForList flag
			// exists, and each list is stored under whichever brand is applied when it arrives.
			foreach (WhiteLabel whiteLabel in Enum.GetValues(typeof(WhiteLabel)))
			{
				BrandSetup.ApplyBrand(whiteLabel);
				AppendLog(StringPool.GetString(313570012) + whiteLabel);
				waitingForList = true;
				LoadMachineList();
				// Blocks this worker thread until OnMachineListLoaded clears the flag on the main
				// thread. The flag is also cleared on a failed download, which leaves no list
				// stored for that brand.
				while (waitingForList)
				{
					Thread.Sleep(100);
				}
			}
			processedMachines = 0;
			SetOverallProgress(0, totalMachines);
			// Second pass: the brand is applied again before its machines are processed, so
			// per-brand settings and the brand part of ProcessFile's output path match the list.
			foreach (WhiteLabel brand in Enum.GetValues(typeof(WhiteLabel)))
			{
				BrandSetup.ApplyBrand(brand);
				// Brands whose download failed have no entry and are skipped.
				if (!machinesByBrand.TryGetValue(brand, out List<FMachineListDto> brandMachines))
				{
					continue;
				}
				foreach (FMachineListDto item in brandMachines)
				{
					if (cancelRequested)
					{
						break;
					}
					ProcessMachine(item);
					processedMachines++;
					SetOverallProgress(processedMachines, totalMachines);
				}
				// Carries the inner loop's cancel break out to the brand loop.
				if (cancelRequested)
				{
					break;
				}
			}
			return;
		}
		foreach (string file in files)
		{
			if (cancelRequested)
			{
				break;
			}
			ProcessFile(file, false);
		}
	}

	/// <summary>
	/// While isProcessing is set, a call only flags cancellation and returns false; otherwise it
	/// returns true.
	/// </summary>
	private bool RequestCancel()
	{
		if (isProcessing)
		{
			cancelRequested = true;
			return false;
		}
		return true;
	}

	protected override void OnPrimaryChanged(object sender, EventArgs e)
	{
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
	}

	private void ProcessFile(string filePath, bool perMachine)
	{
		for (int i = 0; i < 1; i++)
		{
			DebugDraw.FlushAll();
			// Zero-based position of the current profile, used for the log line and the first-import
			// check. It is -1 if the profile is not in the machine's list.
			int num = PrintSession.GetCurrentMachine().printprofiles.IndexOf(PrintSession.GetCurrentPrintProfile());
			int count = PrintSession.GetCurrentMachine().printprofiles.Count;
			// Default mode writes into a folder named after the source file plus a pooled suffix.
			// Per-machine mode nests the output by brand, sanitized machine name and sanitized
			// profile name.
			string outputDir = outputFolderBox.GetText() + FileSystemUtils.GetDirectorySeparator() + Path.GetFileName(filePath) + StringPool.GetString(313576492);
			if (perMachine)
			{
				outputDir = outputFolderBox.GetText() + FileSystemUtils.GetDirectorySeparator() + UiTheme.GetWhiteLabel() + FileSystemUtils.GetDirectorySeparator() + FileSystemUtils.SanitizeFileName(PrintSession.GetCurrentMachine().Name) + FileSystemUtils.GetDirectorySeparator() + FileSystemUtils.SanitizeFileName(PrintSession.GetCurrentPrintProfile().PName);
			}
			// Any older output for the same file or machine/profile is removed first, so each
			// folder holds only the latest run.
			if (Directory.Exists(outputDir))
			{
				Directory.Delete(outputDir, recursive: true);
			}
			Directory.CreateDirectory(outputDir);
			string sliceDir = outputDir + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313576478);
			Directory.CreateDirectory(sliceDir);
			ClearLog();
			AppendLog(StringPool.GetString(313628709) + PrintSession.GetCurrentMachine().Name);
			AppendLog(StringPool.GetString(313576460) + num + StringPool.GetString(313761022) + count + StringPool.GetString(313760777) + PrintSession.GetCurrentPrintProfile().PName);
			AppendLog(StringPool.GetString(313576697) + Path.GetFileName(filePath));
			// flag means "skip preparation". It is set when the path contains either pooled marker
			// string, and it is always set when the prepare option is off, so orientation,
			// supports and scaling then do not run.
			bool flag = filePath.Contains(StringPool.GetString(313759669)) || filePath.Contains(StringPool.GetString(313576685));
			if (!prepareCheckBox.GetIsSelected())
			{
				flag = true;
			}
			StlModel model = null;
			// Per-machine runs import only for the first machine (processedMachines still 0) and
			// its first profile (index 0, or -1 if not found). Every other call reuses the last
			// loaded model. For example, machine 1 profile 0 imports, while machine 1 profile 1
			// and machine 2 profile 0 both reuse that model.
			if (!perMachine || (perMachine && processedMachines == 0 && num <= 0))
			{
				ImportModel(filePath);
				AppendLog(StringPool.GetString(313576669));
				model = PrintSession.Models.Last();
				Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();
				AppendLog(StringPool.GetString(313576611) + stopwatch.ElapsedMilliseconds);
				// Waits for the import to finish, rewriting the last log line every 500 ms with
				// the elapsed milliseconds.
				while (model.GetIsBusy())
				{
					ReplaceLastLog(StringPool.GetString(313576611) + stopwatch.ElapsedMilliseconds);
					Thread.Sleep(500);
				}
				stopwatch.Stop();
				AppendLog(StringPool.GetString(313576585) + stopwatch.ElapsedMilliseconds + StringPool.GetString(313764723));
			}
			else
			{
				model = PrintSession.Models.Last();
			}
			if (!flag)
			{
				AppendLog(StringPool.GetString(313576778));
				ResetProgress();
				// Orientation uses 8 candidate calculations, a 30 degree critical angle, no lift
				// above the platform, and optimizes for surface.
				OrientOptions orientOptions = new OrientOptions();
				orientOptions.AmountOfCalculations = 8;
				orientOptions.CriticalBuildAngle = 30f;
				orientOptions.MoveToHeightAbovePlatform = 0f;
				orientOptions.OptimizeOrientationFor = AutoOrientateOptimization.Surface;
				orientOptions.selectedObjects.Add(model);
				PrintSession.SetActiveOverlay(new AutoOrientator(delegate(string text, int current, int total, string status)
				{
					OnStepProgress(text, current, total, status);
				}, delegate(bool failed, string message)
				{
					OnStepFinished(failed, message);
				}, PrintSession.GetCurrentMachine(), orientOptions));
				PrintSession.GetActiveOverlay().SetActive(true);
				AppendLog(StringPool.GetString(313576746));
				AppendLog(StringPool.GetString(313576714));
				// The support builder replaces the orientator as the active overlay once the
				// orientator has been activated.
				PrintSession.SetActiveOverlay(new SupportBuilder(delegate(string text, int current, int total, string status)
				{
					OnStepProgress(text, current, total, status);
				}, delegate(bool failed, string message)
				{
					OnStepFinished(failed, message);
				}, new List<StlModel> { model }, PrintSession.GetCurrentSupportProfile()));
				((SupportBuilder)PrintSession.GetActiveOverlay()).StartBuildRefresh(true, true, true);
				AppendLog(StringPool.GetString(313576944));
				AppendLog(StringPool.GetString(313576920));
				model.UpdateBounds();
				BoundingBox3 modelBox = model.GetClipBox();
				BoundingBox3 machineBox = BuildPlatformTools.GetMachineBounds();
				// Scaling happens only if the model's XY clip box sticks out of the machine bounds
				// on some side; Z is not checked.
				if (modelBox.GetMax().VectorX > machineBox.GetMax().VectorX || modelBox.GetMax().VectorY > machineBox.GetMax().VectorY || modelBox.GetMin().VectorX < machineBox.GetMin().VectorX || modelBox.GetMin().VectorY < machineBox.GetMin().VectorY)
				{
					// Each axis takes the smaller of the max-side and min-side ratios, and the
					// smaller axis ratio is applied uniformly. Example: machine X from -100 to 100
					// and model X from -50 to 200 give ratios 2 and 0.5, so X gives 0.5. Model Y
					// from -80 to 80 gives 1.25, so the scale is 0.5. A model edge at exactly 0
					// gives an infinite float ratio, so the other side decides.
					float num2 = Math.Min(Math.Abs(machineBox.GetMax().VectorX / modelBox.GetMax().VectorX), Math.Abs(machineBox.GetMin().VectorX / modelBox.GetMin().VectorX));
					float num3 = Math.Min(Math.Abs(machineBox.GetMax().VectorY / modelBox.GetMax().VectorY), Math.Abs(machineBox.GetMin().VectorY / modelBox.GetMin().VectorY));
					float num4 = Math.Min(num2, num3);
					model.ShowForLayer(0u);
					Vector32 center = model.GetAggregateBounds();
					// Scales around the model's XY center at height 0, so the model stays centered
					// and keeps its base plane.
					model.TransformChildren(num4, num4, num4, new Vector32(center.VectorX, center.VectorY, 0f));
					model.UpdateBounds();
					model.HideForLayer(0u);
				}
			}
			SelectionHelper.InvokeOnMain((Action)delegate
			{
				// All three renders and their saves run on the main thread inside one invoke.
				SKBitmap surfaceImage = ToolbarCommands.TopViewExport.RenderSelection(1024, 768, true, SKColors.Bisque, true, model);
				SKBitmap fullImage = ToolbarCommands.TopViewExport.RenderSelection(1024, 768, false, SKColors.Bisque, true, model);
				SKBitmap viewImage = ToolbarCommands.TopViewExport.RenderFullPage();
				string viewPath = outputDir + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313641496);
				SkiaHelpers.SaveToFile(viewImage, viewPath);
				string fullPath = outputDir + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313730654);
				SkiaHelpers.SaveToFile(fullImage, fullPath);
				string surfacePath = outputDir + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313569985);
				SkiaHelpers.SaveToFile(surfaceImage, surfacePath);
			});
			AppendLog(StringPool.GetString(313576873));
			// The slice job writes into the sliceDir subfolder created above and reports through
			// the shared step progress handlers.
			SliceJob2 sliceJob = new SliceJob2(sliceDir, delegate(string text, int current, int total, string status)
			{
				OnStepProgress(text, current, total, status);
			}, delegate(bool failed, object result, string message)
			{
				OnSliceFinished(failed, result, message);
			}, PrintSession.GetCurrentMachine(), PrintSession.GetCurrentPrintProfile());
			PrintSession.SetActiveOverlay(sliceJob);
			sliceJob.SetActive(true);
			AppendLog(StringPool.GetString(313576848));
			int num5 = 0;
			double num6 = 0.0;
			int num7 = 0;
			double num8 = 0.0;
			SKColor color = SKColors.LightCyan;
			if (num6 > 5.0)
			{
				color = SKColors.Orange;
			}
			if (num8 > 5.0)
			{
				color = SKColors.DarkRed;
			}
			// The result image for every run lands in the shared resultDirectory. Its name joins
			// the source file name, the sanitized machine name and the four counters with pooled
			// separators.
			SkiaHelpers.SaveToFile(ToolbarCommands.TopViewExport.RenderSelection(1024, 768, false, color, true, model), resultDirectory + FileSystemUtils.GetDirectorySeparator() + Path.GetFileName(filePath) + StringPool.GetString(313769127) + FileSystemUtils.SanitizeFileName(PrintSession.GetCurrentMachine().Name) + StringPool.GetString(313769127) + num6.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313577083) + num5 + StringPool.GetString(313769127) + num8.ToString(StringPool.GetString(313765072)) + StringPool.GetString(313577083) + num7 + StringPool.GetString(313759914));
			if (color != SKColors.LightCyan && !perMachine)
			{
				new ProjectFileSaver(null, null, outputDir + FileSystemUtils.GetDirectorySeparator() + StringPool.GetString(313577072), false).SetActive(true);
			}
			// Cleanup runs on the main thread. Per-machine runs keep the model between calls
			// unless processedMachines has reached totalMachines.
			SelectionHelper.InvokeOnMain((Action)delegate
			{
				PrintSession.SetActiveOverlay(null);
				if (!perMachine || (perMachine && processedMachines == totalMachines))
				{
					model.RemoveUnused();
					PrintSession.Models.Clear();
				}
				PrintSession.ActiveDocument.InitializeStacks();
				GC.Collect();
				MessageBus.GetInstance().Publish(new ToggleOptions(true, false, false, true, false, true));
				ResetProgress();
			});
			if (color == SKColors.DarkRed)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Waits for the machine download, then runs ProcessFile once per print profile of the selected
	/// machine, using a fixed pooled test file name.
	/// </summary>
	private void ProcessMachine(FMachineListDto machineEntry)
	{
		// Captured by the completion callback and polled every 50 ms below; it is cleared whether
		// or not the download returned a machine.
		bool waiting = true;
		SettingsManager settingsManager = new SettingsManager();
		settingsManager.DownloadMachine(9999, machineEntry.TypeId, true, delegate(string text, int current, int total, string status)
		{
			SelectionHelper.InvokeOnMain((Action)delegate
			{
				progressBar.SetValue(MathUtil.Percent(current, total));
				captionLabel.SetText(text);
			});
		}, delegate(bool failed, object result, string message)
		{
			SelectionHelper.InvokeOnMain((Action)delegate
			{
				progressBar.SetValue(0);
				captionLabel.SetText(string.Empty);
				if (result != null)
				{
					Machine machine = (Machine)result;
					// The downloaded machine replaces every machine in Machines2 and becomes the
					// selected one. If result is null, the previously selected machine stays
					// current.
					PrintSession.GetAppSettings().Machines2.Clear();
					PrintSession.GetAppSettings().Machines2.Add(machine);
					PrintSession.SelectMachine(machine.Id);
				}
				waiting = false;
			});
		});
		while (waiting)
		{
			Thread.Sleep(50);
		}
		string testFile = StringPool.GetString(313577056);
		List<PrintProfile> printprofiles = PrintSession.GetCurrentMachine().printprofiles;
		foreach (PrintProfile item in printprofiles)
		{
			// The profile is selected on the main thread before ProcessFile reads the current
			// machine and profile for paths and slicing.
			SelectionHelper.InvokeOnMain((Action)delegate
			{
				PrintSession.SelectPrintProfile(item.PId);
			});
			ProcessFile(testFile, true);
		}
	}
}
