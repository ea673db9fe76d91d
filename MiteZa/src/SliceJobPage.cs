using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.objects;

/// <summary>
/// Page that previews and starts a reduction of the triangle or vertex count of the models in view
/// by a percentage.
/// </summary>
internal sealed class SliceJobPage : ProgressDialogBase
{
	private Label2 section;

	private GridLayout grid;

	private StatusLabel infoLabel;

	private ComboControl modeCombo;

	private IValueControl percentageControl;

	private StatusLabel resultLabel;

	public SliceJobPage(Document document)
		: base(document, ResourceStrings.ResourceString313726068(), typeof(CircleGridSample))
	{
		Initialize();
		MessageBus.GetInstance().Subscribe<SelectionChangedMessage>(new Action<SelectionChangedMessage>(OnSelectionChanged), GetInstanceId());
		UpdateSummary();
	}

	protected override void CreateControls()
	{
		InitializeControls(true);
		section = AppBootstrap.ViewRegistry.CreateGroupItem(ResourceStrings.ResourceString313726068(), null);
		grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);
		infoLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString313701581());
		modeCombo = AppBootstrap.ViewRegistry.CreateComboItem(StringPool.GetString(313610869), new List<string>
		{
			ResourceStrings.GetString071(),
			ResourceStrings.GetString072()
		}, null);
		resultLabel = AppBootstrap.ViewRegistry.CreateFolderItem(ResourceStrings.ResourceString313702382());
		// Percentage input starts at 35 and is limited to 0..100 in steps of 1.
		percentageControl = AppBootstrap.ViewRegistry.CreateRangeToggleItem(StringPool.GetString(313610853), 35, 0, 100, 1, StringPool.GetString(313764406), false, string.Empty);
		grid.AddColumns(new float[1] { 100f });
		grid.AddRow(new object[1] { infoLabel });
		grid.AddRow(new object[1] { modeCombo });
		grid.AddRow(new object[1] { percentageControl });
		grid.AddRow(new object[1] { resultLabel });
		section.AddChild(grid);
		source.AddItems(new INamedObject[] { section, layout });
	}

	protected override void OnInitialized()
	{
		percentageControl.AddValueChanged(new EventHandler(OnSettingChanged));
		modeCombo.AddSelectedIndexChangedHandler(new EventHandler(OnSettingChanged));
	}

	protected override void OnSecondaryChanged(object sender, EventArgs e)
	{
		// The same button starts a run when idle and cancels the current task while running.
		if (!isRunning)
		{
			if (!SelectionHelper.ReportItemsWithData(PrintSession.GetModelsForView().ToList()))
			{
				return;
			}
			// Combo index 0 selects triangle reduction; any other index reduces by vertices,
			// matching the summary text.
			PrintSession.SetActiveOverlay(new MeshOptimizer(new ProgressCallback(ReportProgress), new CompletionCallback(OnSaveCompleted), PrintSession.GetModelsForView().ToList(), percentageControl.GetValue(), modeCombo.GetSelectedIndex() == 0));
			ShowRunningState();
			PrintSession.GetActiveOverlay().SetActive(false);
			return;
		}
		CancelCurrentTask();
	}

	private void OnSaveCompleted(bool result, object sender, string message)
	{
		// The completion callback may arrive off the UI thread, so all UI work is marshalled to
		// the main thread.
		SelectionHelper.InvokeOnMain(delegate
		{
			PrintSession.GetActiveOverlay().WriteLine(message);
			// A failed run with no message applies the sender's node to the document; any other
			// outcome only logs the message.
			if (!result && string.IsNullOrEmpty(message))
			{
				CompositeNode node = (CompositeNode)sender;
				PrintSession.ActiveDocument.RecordAction(node, false);
			}
			FinishWithMessage(null);
		});
	}

	private void OnSettingChanged(object sender, EventArgs e)
	{
		if (!isLoaded)
		{
			UpdateSummary();
		}
	}

	private void OnSelectionChanged(SelectionChangedMessage message)
	{
		UpdateSummary();
	}

	protected override void RefreshPanel() => UpdateSummary();
	private void UpdateSummary()
	{
		// While an optimizer overlay is active the summary is left untouched.
		if (PrintSession.GetActiveOverlay() != null)
		{
			return;
		}
		// isLoaded is held true while the summary rebuilds so OnSettingChanged does not re-enter
		// UpdateSummary.
		isLoaded = true;
		OnActiveChanged(PrintSession.GetModelCountCategory() > 0);
		if (PrintSession.GetModelCountCategory() > 0)
		{
			// Only the first child mesh of each model is counted, so models with more children are
			// under-counted here.
			int vertexCount = PrintSession.GetModelsForView().Sum(model => model.GetChildren().First().GetVertexCount());
			int triangleCount = PrintSession.GetModelsForView().Sum(model => model.GetChildren().First().GetTriangles().Length);
			float percentage = percentageControl.GetValue();
			if (modeCombo.GetSelectedIndex() == 0)
			{
				// Remaining count truncates toward zero, e.g. 1000 triangles at 35% gives
				// (int)(1000 * 0.65) = 650.
				int remaining = (int)(triangleCount * ((100f - percentage) / 100f));
				resultLabel.SetTitle(string.Format(ResourceStrings.GetString079(), triangleCount, percentage.ToString(StringPool.GetString(313727191)), remaining));
			}
			else
			{
				int remaining = (int)(vertexCount * ((100f - percentage) / 100f));
				resultLabel.SetTitle(string.Format(ResourceStrings.GetString152(), vertexCount, percentage.ToString(StringPool.GetString(313727191)), remaining));
			}
		}
		else
		{
			resultLabel.SetTitle(string.Empty);
		}
		isLoaded = false;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	protected override void OnActiveChanged(bool active)
	{
		base.OnActiveChanged(active);
		section.SetIsVisible(active);
	}
}
