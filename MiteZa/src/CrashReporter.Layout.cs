/// <summary>
/// Layout of the crash report dialog: the title, message and the exception text on the panel at
/// the top; the e-mail and remarks in the error group; then the progress of an upload above the
/// save, upload and dismiss buttons. The dialog has its own buttons, so no OK/Cancel row.
/// </summary>
internal sealed partial class CrashReporter
{
	private void InitializeLayout()
	{
		ConfirmButton.AddColumns(new float[] { 100f });
		ConfirmButton.AddRow(new object[] { TitleLabel });
		ConfirmButton.AddRow(new object[] { MessageLabel });
		ConfirmButton.AddRow(new object[] { StatusLabel });
		Logger.AddItem(ConfirmButton);
		CancelButton.AddColumns(new float[] { 100f });
		CancelButton.AddRow(new object[] { EmailInput });
		CancelButton.AddRow(new object[] { RemarksInput });
		ErrorPanel.AddChild(CancelButton);
		CloseButton.AddColumns(new float[] { 33f, 34f, 33f });
		CloseButton.AddRow(new object[] { ProgressBar });
		CloseButton.AddRow(new object[] { ProgressLabel });
		CloseButton.AddRow(new object[] { SendButton, RetryButton, DismissButton });
		baseControl.AddItems(new INamedObject[] { Logger, ErrorPanel, CloseButton });
	}
}
