/// <summary>
/// Layout of the batch test: the source folder with its file summary and the output folder under
/// the title; the machine choice (all machines or the loaded list) and the prepare option; the
/// two progress bars above the log; then the Start/Cancel row, whose caption shows the progress.
/// The summary, machine list and log are multi-line.
/// </summary>
internal sealed partial class BatchTestPanel
{
	private void InitializeLayout()
	{
		InitializeCharts(true);
		fileSummaryBox.SetMultiline(true);
		machineListBox.SetMultiline(true);
		logBox.SetMultiline(true);
		headerGrid.AddColumns(new float[] { 80f, 20f });
		headerGrid.AddRow(new object[] { sourceFolderBox, sourceFolderPicker });
		headerGrid.AddRow(new object[] { fileSummaryBox });
		headerGrid.AddRow(new object[] { outputFolderBox, outputFolderPicker });
		titleLabel.AddChild(headerGrid);
		optionsGrid.AddColumns(new float[] { 80f, 20f });
		optionsGrid.AddRow(new object[] { allMachinesCheckBox, loadMachinesEntry });
		optionsGrid.AddRow(new object[] { machineListBox });
		optionsGrid.AddRow(new object[] { prepareCheckBox });
		titleLabel.AddChild(optionsGrid);
		logGrid.AddColumns(new float[] { 100f });
		logGrid.AddRow(new object[] { progressBar });
		logGrid.AddRow(new object[] { overallProgressBar });
		logGrid.AddRow(new object[] { logBox });
		baseControl.AddItems(new INamedObject[] { titleLabel, logGrid, chart });
	}
}
