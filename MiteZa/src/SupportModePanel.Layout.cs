/// <summary>
/// Layout of the support mode question: the description above one entry per mode; choosing an
/// entry stores its mode and closes the panel.
/// </summary>
internal sealed partial class SupportModePanel
{
	private void SetDescription(string description)
	{
		baseControl.SetWidth(400);
		gridLayout.AddColumns(new float[] { 100f });
		gridLayout.AddRow(new object[] { description });
		gridLayout.AddRow(new object[] { supportOption });
		gridLayout.AddRow(new object[] { openOption });
		gridLayout.AddRow(new object[] { closedOption });
		gridLayout.AddRow(new object[] { nowarpOption });
		baseControl.AddItems(new INamedObject[] { gridLayout });
	}
}
