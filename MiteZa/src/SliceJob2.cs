/*
 * Runs one slice-and-export job and can write a timing report about it. The constructor keeps a
 * cloned machine, a profile cloned against it, and the preview options. ExecuteCore applies
 * reversible mesh corrections and builds layers, then slices them through a TrackBuilder with
 * support operations. It creates the exporter, stamps exposure data onto layers and slices,
 * renders through pixel filters and writes the output, undoing the mesh corrections in a finally
 * block. Each phase after slicing is guarded by IsBusy(), the same check the builder and exporter
 * receive as their cancellation test. FinishJob writes the optional report from the stopwatches
 * and step lists the run filled in, then clears the builder and signals completion.
 */
using MiteZa;
using MiteZa.fobject;
using MiteZa.fsettings;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal sealed class SliceJob2 : StyledControl, IReportSession, IDisposable {
	private TrackBuilder trackBuilder;

	private PrintJob exporter;

	private float layerThickness;

	private string outputPath;

	private Machine machine;

	private PrintProfile printProfile;

	/// <summary>
	/// These stopwatches time slicing, rendering, writing and the whole run. BuildReport reads them
	/// afterwards, so their values only describe a finished run.
	/// </summary>
	private Stopwatch sliceWatch = new Stopwatch();

	private Stopwatch renderWatch = new Stopwatch();

	private Stopwatch writeWatch = new Stopwatch();

	private Stopwatch totalWatch = new Stopwatch();

	private SKBitmap previewBitmap;

	/// <summary>
	/// These defaults (white background, watermark on) stay unless the machine has a preview PNG
	/// export entry.
	/// </summary>
	private SKColor previewBackground = SKColors.White;

	private bool previewWatermark = true;

	private List<Layer> layers;

	private float exportFactor;

	/// <summary>
	/// Set in ExecuteCore. It decides whether the output folder is prepared, whether output ends
	/// with Finish or Run, and whether BuildReport prints the dispose line.
	/// </summary>
	private bool directWriteToDisk;

	private List<TimedOperation> meshCorrections;

	private List<BaseStep> sliceOperations;

	private List<SliceStepBase> supportSteps;

	private List<TimedTask> pixelFilters;

	private List<ProgressReporterBase> postProcessors;

	/// <summary>
	/// Starts empty rather than null. BuildReport prints the write time and these lines only when
	/// the list is non-null.
	/// </summary>
	private List<string> extraReportLines = new List<string>();

	public SliceJob2(string outputPath, ProgressCallback progress, CompletionCallback completion, Machine sourceMachine, PrintProfile profile)
		: base(completion, progress) {
		this.outputPath = outputPath;
		layerThickness = profile.LayerThickness;
		// The exporter, exposure times and layer filters use this cloned machine and the profile
		// cloned against it. Several steps below still read the session's current machine and
		// profile directly.
		machine = MachineHelpers.CloneMachine(sourceMachine);
		printProfile = profile.CloneForMachine(sourceMachine, machine, false, string.Empty);
		previewBackground = SKColors.White;
		// Only the first preview PNG entry of the source machine is used.
		MachineExportFile machineExportFile = sourceMachine.exportfiles.FirstOrDefault((MachineExportFile file) => file.FTypeId == MachineExportFileType.PreviewPng);
		if (machineExportFile != null) {
			previewWatermark = machineExportFile.FPreviewWatermark;
			previewBackground = SkiaHelpers.ParseColor(machineExportFile.FPreviewBgColor);
		}
		exportFactor = PrintSession.Geometry.Volume;
		GetExceptionMessages().Add(typeof(IOException), ResourceStrings.ResourceString228());
		GetExceptionMessages().Add(typeof(UnauthorizedAccessException), ResourceStrings.ResourceString228());
		GetExceptionMessages().Add(typeof(DirectoryNotFoundException), ResourceStrings.ResourceString228());
	}

	public PrintJob GetExporter() {
		return exporter;
	}

	public void SetExporter(PrintJob job) {
		exporter = job;
	}

	public SKBitmap GetPreviewBitmap() {
		// Rendered once at 1024 by 768 from the top-view export, then reused for every later call.
		if (previewBitmap == null) {
			previewBitmap = ToolbarCommands.TopViewExport.RenderSelection(1024, 768, false, previewBackground, previewWatermark, null);
		}
		return previewBitmap;
	}

	protected override void ExecuteCore() {
		GC.Collect();
		StorageHelper.TryResetDirectory();
		totalWatch.Start();
		// Corrections are applied to every sliceable model before the try block and undone in its
		// finally block.
		meshCorrections = CreateGeometryModifiers();
		foreach (MiteZa.objects.StlModel model in PrintSession.GetSliceableModels(false)) {
			foreach (TimedOperation correction in meshCorrections) {
				correction.ApplyStep(model);
			}
		}
		try {
		Logger.Write(1, 100, ResourceStrings.GetText227());
		PrintSession.GetSlicer().BuildLayers(PrintSession.GetSliceableModels(true), PrintSession.GetCurrentPrintProfile());
		sliceOperations = CreateSupportOperations();
		supportSteps = CreateSupportModifiers();
		foreach (SliceStepBase step in supportSteps) {
			step.PrepareModels(PrintSession.GetSliceableModels(false));
		}
		// The layer thickness is scaled by 0.001, so a thickness of 50 becomes a slice height of
		// 0.05. IsBusy is passed as the builder's cancellation check.
		trackBuilder = CreateSlicer(PrintSession.GetSliceableModels(false), PrintSession.GetSliceableLinkedCopies(), sliceOperations, supportSteps, IsBusy, layerThickness * 0.001f, sliceWatch);
		layers = trackBuilder.Layers;
		// An empty or null layer list sets the base stopped flag and writes a warning. Every later
		// phase is guarded by IsBusy().
		if (trackBuilder.Layers == null || trackBuilder.Layers.Count == 0) {
			stopped = true;
			WriteWarning(StringPool.GetString(313763175));
		}
		if (!IsBusy()) {
			SetExporter(PrintJob.Create(outputPath, machine, printProfile, GetPreviewBitmap(), layers.Count, exportFactor));
			GetExporter().browsableSlices = CreatePixelPostProcessors();
			// Direct writing comes from the app setting but is always turned off for ExportBase
			// exporters.
			directWriteToDisk = PrintSession.GetAppSettings().ForceDirectWriteToDisk;
			if (GetExporter() is ExportBase) {
				directWriteToDisk = false;
			}
			AssignLayerData();
		}
		if (!IsBusy() && directWriteToDisk) {
			GetExporter().PrepareOutputFolder();
		}
		if (!IsBusy()) {
			renderWatch.Start();
			pixelFilters = CreateLayerFilters();
			foreach (TimedTask filter in pixelFilters) {
				filter.PrepareModels(PrintSession.GetSliceableModels(false));
			}
			postProcessors = CreatePostProcessors();
			// The render stopwatch covers creating and preparing the filters as well as this
			// write. IsBusy again serves as the cancellation test.
			GetExporter().WriteOutput(pixelFilters, postProcessors, directWriteToDisk, IsBusy);
			renderWatch.Stop();
			foreach (ProgressReporterBase reporter in postProcessors) {
				reporter.PublishMessages(headerLines);
			}
		}
		if (!IsBusy()) {
			if (directWriteToDisk) {
				writeWatch.Start();
				GetExporter().Finish();
				writeWatch.Stop();
			} else {
				writeWatch.Start();
				GetExporter().Run(IsBusy);
				writeWatch.Stop();
			}
		}
		} finally {
		// List.Reverse works in place, so the last correction applied is undone first: z-bleed
		// correction is undone before the shrinkage scale. The reversal also stays in
		// meshCorrections, so BuildReport lists the corrections in reverse order.
		meshCorrections.Reverse();
		foreach (MiteZa.objects.StlModel model in PrintSession.GetSliceableModels(false)) {
			foreach (TimedOperation correction in meshCorrections) {
				correction.UndoStep(model);
			}
		}
		}
		// Reached only when no exception escapes the try block.
		FinishJob();
	}

	/// <summary>
	/// Adds the given models and, when the list is non-null, the linked copies. It then adds every
	/// visible ObjectListDisplay from the whole session, not only those in models. The curve
	/// reduction epsilon comes from the session's current print profile, not from the job's clone.
	/// </summary>
	public static TrackBuilder CreateSlicer(List<MiteZa.objects.StlModel> models, List<FLinkedCopy> linkedCopies, List<BaseStep> operations, List<SliceStepBase> passes, Func<bool> isCancelled, float sliceHeight, Stopwatch watch) {
		watch.Start();
		TrackBuilder builder = new TrackBuilder(PrintSession.GetSlicer().Items(), PrintSession.GetAppSettings().CPUSlicingMultiThreaded);
		builder.IsCancelled = isCancelled;
		builder.Operations = operations;
		builder.Passes = passes;
		foreach (MiteZa.objects.StlModel model in models) {
			builder.AddItemsFrom(model);
		}
		if (linkedCopies != null) {
			foreach (FLinkedCopy linkedCopy in linkedCopies) {
				builder.AddLinkedCopy(linkedCopy);
			}
		}
		foreach (ObjectListDisplay item in PrintSession.Models.Where((MiteZa.objects.StlModel model) => model.IsVisible && model is ObjectListDisplay)) {
			builder.AddSource(item);
		}
		builder.Build(PrintSession.GetCurrentPrintProfile().CurveReductionEpsilon);
		watch.Stop();
		return builder;
	}

	private void AssignLayerData() {
		// Exposure times are computed per layer index and written both to the layers and, after
		// LoadSlices, to the exporter's slices. The second loop also sets the slicer's labels and
		// values for each index, and it expects Slices to hold at least layers.Count entries.
		for (int i = 0; i < layers.Count; i++) {
			layers[i].ExposureTimeMs = PrintSession.GetSlicer().GetExposureTime(i, printProfile, machine);
		}
		GetExporter().LoadSlices(layers);
		for (int j = 0; j < layers.Count; j++) {
			GetExporter().Slices[j].ExposureTimeMs = PrintSession.GetSlicer().GetExposureTime(j, printProfile, machine);
			GetExporter().Slices[j].SetTags(PrintSession.GetSlicer().GetLabels(j));
			GetExporter().Slices[j].SetLevels(PrintSession.GetSlicer().GetValues(j));
		}
		GetExporter().SliceCount = GetExporter().Slices.Count;
		GetExporter().Parts.AddRange(PrintSession.GetSliceableModels(true));
		GetExporter().LinkedCopies.AddRange(PrintSession.GetSliceableLinkedCopies());
	}

	/// <summary>
	/// Operations are listed in this order: machine flip, compensated offset, support union,
	/// optional clipping, then correction layer.
	/// </summary>
	protected List<BaseStep> CreateSupportOperations() {
		List<BaseStep> list = new List<BaseStep>();
		list.Add(new MachineFlipAdjuster(machine));
		list.Add(new CompensatedOffset(printProfile, machine));
		FUnionSupportCurveOperation supportUnionType = PrintSession.GetAppSettings().SupportUnionType;
		// Separate support files for SLC, and the Welbetia 3MF format, need supports kept apart
		// from the parts; RAV always clips, whatever the app setting.
		if ((machine.SliceFormatId == SliceFormat.Slc && PrintSession.GetAppSettings().ExportSlcSettings.SeperateSupportFiles) || machine.SliceFormatId == SliceFormat.Welbetia_3MF) {
			supportUnionType = FUnionSupportCurveOperation.KeepSeperate;
		}
		if (machine.SliceFormatId == SliceFormat.PulseSlicer_RAV) {
			supportUnionType = FUnionSupportCurveOperation.Clip;
		}
		list.Add(new SupportUnionOperation(supportUnionType));
		if (PrintSession.GetAppSettings().SliceClipping == SliceClippingOption.ClipPartsOnDeadZoneBorder || PrintSession.GetAppSettings().SliceClipping == SliceClippingOption.ClipPartsOnPlatformBorder) {
			list.Add(new SliceClipper());
		}
		list.Add(new CorrectionLayer(machine));
		return list;
	}

	/// <summary>
	/// Geometry-based inkjet supports are added only when the session machine is inkjet, supports
	/// are on and the pixel route is off. CreatePixelPostProcessors needs that flag on, so the two
	/// routes never both add support generation.
	/// </summary>
	public List<SliceStepBase> CreateSupportModifiers() {
		List<SliceStepBase> list = new List<SliceStepBase>();
		if (PrintSession.GetCurrentMachine().Type == MachineType.Inkjet && PrintSession.GetCurrentMachine().InkjetAddSupport && !PrintSession.GetCurrentMachine().InkjetAddSupportInPixelPostProcessor) {
			list.Add(new ContourMerger());
			list.Add(new ShellOffsetStep(PrintSession.GetCurrentMachine().InkjetSupportOffset));
			list.Add(new InkjetSupportBuilder(PrintSession.GetCurrentMachine().InkjetSupportShape, PrintSession.GetCurrentMachine().InkjetSupportHoleSize, PrintSession.GetCurrentMachine().InkjetSupportWallThickness, PrintSession.GetCurrentMachine().InkjetSupportConeLayers));
		}
		return list;
	}

	public List<PrintJobBase> CreatePixelPostProcessors() {
		List<PrintJobBase> list = new List<PrintJobBase>();
		if (PrintSession.GetCurrentMachine().Type == MachineType.Inkjet && PrintSession.GetCurrentMachine().InkjetAddSupportInPixelPostProcessor) {
			if (PrintSession.GetCurrentMachine().InkjetAddSupport) {
				list.Add(new InkjetSupportGenerator(PrintSession.GetCurrentMachine(), outputPath));
			}
			// Bottom support layers are added on the pixel route whenever the count is positive,
			// even if InkjetAddSupport is off.
			if (PrintSession.GetCurrentMachine().InkjetSupportBottomLayers > 0) {
				list.Add(new InkjetSupportLayers(PrintSession.GetCurrentMachine(), outputPath));
			}
		}
		return list;
	}

	/// <summary>
	/// Filters are listed in this order: anti-aliasing, dimming, light mask, colorizer, grayscale
	/// calibration, inkjet byte color.
	/// </summary>
	protected List<TimedTask> CreateLayerFilters() {
		List<TimedTask> list = new List<TimedTask>();
		if (printProfile.AntiAliasing3d) {
			list.Add(new LayerRasterizer(printProfile, machine));
		}
		// Both values must exceed 1E-06, so zero or near-zero values add no dimming mask.
		if (printProfile.PixelDimmingWallThickness > 1E-06f && printProfile.PixelDimmingPct > 1E-06f) {
			list.Add(new DitheredOvalMask(printProfile, machine));
		}
		if (machine.LightMaskActivated) {
			list.Add(new LightMaskFilter(machine));
		}
		// Adding the colorizer clears the session flag, so a later job adds it only if the flag is
		// set again.
		if (PrintSession.GetIsSessionActive()) {
			list.Add(new ThresholdColorizer(PrintSession.DefaultLineWidth, PrintSession.DefaultSliceHeight, printProfile.LayerThickness));
			PrintSession.SetIsSessionActive(false);
		}
		if (printProfile.NonLinearGrayScaleFilterActive) {
			list.Add(new GrayscaleCalibration(printProfile, machine));
		}
		if (machine.Type == MachineType.Inkjet) {
			list.Add(new ByteColorFilter(printProfile, machine));
		}
		return list;
	}

	/// <summary>
	/// Returned in apply order: shrinkage scale first, then z-bleed correction when its amount is
	/// positive.
	/// </summary>
	protected List<TimedOperation> CreateGeometryModifiers() {
		List<TimedOperation> list = new List<TimedOperation>();
		if (printProfile.ShrinkageScaleCorrection) {
			list.Add(new ScaleOperation(printProfile.ShrinkageScaleX, printProfile.ShrinkageScaleY, printProfile.ShrinkageScaleZ, true));
		}
		if (printProfile.ZBleedCorrection > 0f) {
			list.Add(new ItemCache(printProfile.ZBleedCorrection, printProfile.ZBleedIgnoreBottom, printProfile.ZBleedBottomVerticesMargin, printProfile.ZBleedMaxZNormal, printProfile.ZBleedMinSurface));
		}
		return list;
	}

	protected List<ProgressReporterBase> CreatePostProcessors() {
		return new List<ProgressReporterBase> {
			new IssueReport()
		};
	}

	private void FinishJob() {
		Logger.Write(100, 100, ResourceStrings.GetText265());
		MemoryCleaner.CollectGarbage();
		totalWatch.Stop();
		if (PrintSession.GetAppSettings().SliceLog) {
			// The report path keeps all segments but the last and then adds a pooled file name.
			// For segments a, b and job.out, the result is a, separator, b, separator, then the
			// name. Empty segments are dropped by the split.
			string[] pathParts = outputPath.Split(new string[1] {
				FileSystemUtils.GetDirectorySeparator()
			}, StringSplitOptions.RemoveEmptyEntries);
			string path = string.Empty;
			for (int i = 0; i < pathParts.Length - 1; i++) {
				path = path + pathParts[i] + FileSystemUtils.GetDirectorySeparator();
			}
			path += StringPool.GetString(313763133);
			WriteReport(path);
		}
		// Cleared only after WriteReport, because BuildReport reads the builder's stopwatches.
		trackBuilder = null;
		running = false;
		// Style is invoked last, after running is cleared, with the busy state and the exporter.
		Style?.Invoke(IsBusy(), GetExporter(), null);
	}

	public void SetExtraReportLines(List<string> lines) {
		extraReportLines = lines;
	}

	/// <summary>
	/// While busy, returns a single pooled line. Otherwise it reads the state ExecuteCore left
	/// behind.
	/// </summary>
	public List<string> BuildReport() {
		if (IsBusy()) {
			return new List<string> {
				StringPool.GetString(313763113)
			};
		}
		List<string> list = new List<string>();
		list.Add(StringPool.GetString(313763089));
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313763287));
		foreach (TimedOperation correction in meshCorrections) {
			list.Add(StringPool.GetString(313763250) + correction.GetName() + StringPool.GetString(313760777) + correction.TotalElapsedMilliseconds.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313764723));
		}
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313763233) + sliceWatch.ElapsedMilliseconds + StringPool.GetString(313764723));
		list.Add(StringPool.GetString(313763200) + trackBuilder.TotalWatch.ElapsedMilliseconds);
		// Step times are summed, and each step's share is scaled to the operations wall time. With
		// steps of 300 and 100 ms and a wall time of 200 ms, the ratio is 2.0, the shares are 150
		// and 50 ms, and the fractions are 0.75 and 0.25. Float division turns a zero total into
		// NaN or infinity in the text rather than an exception.
		long operationTotal = sliceOperations.Sum((BaseStep operation) => operation.TotalMilliseconds);
		list.Add(StringPool.GetString(313763429) + trackBuilder.OperationsWatch.ElapsedMilliseconds + StringPool.GetString(313763394) + (operationTotal / (float)trackBuilder.OperationsWatch.ElapsedMilliseconds).ToString(StringPool.GetString(313763359)));
		foreach (BaseStep operation in sliceOperations) {
			float operationShare = operation.TotalMilliseconds / (float)operationTotal * trackBuilder.OperationsWatch.ElapsedMilliseconds;
			float operationFraction = operationShare / trackBuilder.OperationsWatch.ElapsedMilliseconds;
			list.Add(StringPool.GetString(313763348) + operation.GetLabel() + StringPool.GetString(313760777) + operationShare.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313763336) + operationFraction.ToString(StringPool.GetString(313763582)));
		}
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313763575));
		foreach (SliceStepBase step in supportSteps) {
			list.Add(StringPool.GetString(313763348) + step.GetLabel() + StringPool.GetString(313760777) + step.TotalMilliseconds.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313764723));
		}
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313763541));
		foreach (PrintJobBase processor in GetExporter().browsableSlices) {
			list.Add(StringPool.GetString(313763348) + processor.GetLabel() + StringPool.GetString(313760777) + processor.TotalMilliseconds.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313764723));
		}
		list.Add(string.Empty);
		// Only SliceRendererBase exporters get a render breakdown; other exporters get only the
		// wall time.
		if (GetExporter() is SliceRendererBase) {
			SliceRendererBase renderer = (SliceRendererBase)GetExporter();
			// The denominator sums filter, encode, render and dispose times. Each share below is
			// divided by it and scaled to the render stopwatch, in the same way as the operations
			// above.
			long renderTotal = pixelFilters.Sum((TimedTask filter) => filter.TotalMilliseconds) + renderer.EncodeMilliseconds + renderer.RenderMilliseconds + renderer.DisposeMilliseconds;
			list.Add(StringPool.GetString(313763503) + renderWatch.ElapsedMilliseconds + StringPool.GetString(313763394) + (renderTotal / (float)renderWatch.ElapsedMilliseconds).ToString(StringPool.GetString(313763359)));
			float renderShare = renderer.RenderMilliseconds / (float)renderTotal * renderWatch.ElapsedMilliseconds;
			float renderFraction = renderShare / renderWatch.ElapsedMilliseconds;
			list.Add(StringPool.GetString(313763465) + renderShare.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313763336) + renderFraction.ToString(StringPool.GetString(313763582)));
			foreach (TimedTask filter in pixelFilters) {
				float filterShare = filter.TotalMilliseconds / (float)renderTotal * renderWatch.ElapsedMilliseconds;
				float filterFraction = filterShare / renderWatch.ElapsedMilliseconds;
				list.Add(StringPool.GetString(313763348) + filter.Describe() + StringPool.GetString(313763644) + filterShare.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313763622) + filterFraction.ToString(StringPool.GetString(313763582)));
			}
			float encodeShare = renderer.EncodeMilliseconds / (float)renderTotal * renderWatch.ElapsedMilliseconds;
			float encodeFraction = encodeShare / renderWatch.ElapsedMilliseconds;
			list.Add(StringPool.GetString(313763608) + encodeShare.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313763336) + encodeFraction.ToString(StringPool.GetString(313763582)));
			float cleanupShare = renderer.CleanupMilliseconds / (float)renderTotal * renderWatch.ElapsedMilliseconds;
			float cleanupFraction = cleanupShare / renderWatch.ElapsedMilliseconds;
			list.Add(StringPool.GetString(313763815) + cleanupShare.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313763336) + cleanupFraction.ToString(StringPool.GetString(313763582)));
			// Without direct writing, a fixed pooled line replaces the dispose share.
			if (directWriteToDisk) {
				float disposeShare = renderer.DisposeMilliseconds / (float)renderTotal * renderWatch.ElapsedMilliseconds;
				float disposeFraction = disposeShare / renderWatch.ElapsedMilliseconds;
				list.Add(StringPool.GetString(313763787) + disposeShare.ToString(StringPool.GetString(313763240)) + StringPool.GetString(313763336) + disposeFraction.ToString(StringPool.GetString(313763582)));
			} else {
				list.Add(StringPool.GetString(313763757));
			}
		} else {
			list.Add(StringPool.GetString(313761899) + renderWatch.ElapsedMilliseconds);
		}
		list.Add(string.Empty);
		// The write time is printed only together with the extra lines, so passing null to
		// SetExtraReportLines drops both.
		if (extraReportLines != null) {
			list.Add(StringPool.GetString(313761867) + writeWatch.ElapsedMilliseconds + StringPool.GetString(313764723));
			foreach (string line in extraReportLines) {
				list.Add(StringPool.GetString(313763250) + line + StringPool.GetString(313764723));
			}
		}
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313761826));
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313762026) + totalWatch.ElapsedMilliseconds + StringPool.GetString(313764723));
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313761977));
		list.Add(string.Empty);
		long totalLength = 0L;
		foreach (MiteZa.objects.StlModel model in PrintSession.GetSliceableModels(true)) {
			list.Add(StringPool.GetString(313763250) + model.Name + StringPool.GetString(313762175) + model.TotalNameLength() + StringPool.GetString(313762152));
			totalLength += model.TotalNameLength();
			foreach (SceneObject child in model.GetChildren2()) {
				list.Add(StringPool.GetString(313763348) + child.Name + StringPool.GetString(313762144) + child.TotalNameLength() + StringPool.GetString(313762152));
				totalLength += child.TotalNameLength();
			}
		}
		list.Add(StringPool.GetString(313762137) + totalLength);
		list.Add(string.Empty);
		list.Add(string.Empty);
		list.Add(StringPool.GetString(313762100));
		return list;
	}

	public void WriteReport(string path) {
		// Any failure while opening or writing the file becomes a warning showing the path and
		// message. Nothing is thrown to the caller.
		List<string> list = BuildReport();
		try {
			using StreamWriter streamWriter = new StreamWriter(path);
			foreach (string line in list) {
				streamWriter.WriteLine(line);
			}
		} catch (Exception ex) {
			WriteWarning(ResourceStrings.ResourceString228() + StringPool.GetString(313760777) + Environment.NewLine + path + Environment.NewLine + ex.Message);
		}
	}
}
