/*
 * A dialog with a caption row and a text box, whose entered text is stored as the label when the
 * primary action fires. The constructor lays out a one-column grid beside the chart, hides the
 * secondary series and fills the text box with the given text. GetChecked turns true only once the
 * primary handler has run, so false means it never did.
 */
using System;

using MiteZa.objects;
using MiteZa.io;

internal sealed class LabelDialog : ControlPanelBase
{
  private string label;

  private bool isChecked;

  private TextBox2 textBox = AppBootstrap.ViewRegistry.CreateTextItem(StringPool.GetString(313768725), string.Empty);

  private GridLayout grid = AppBootstrap.ViewRegistry.CreateMultiGroupItem(null);

  public LabelDialog(string caption, string text) : base(AppBootstrap.ResourceProvider.CreateEntry(StringPool.GetString(313635013), true), string.Empty, true, true, false)
  {
    this.BuildLayout(caption);
    this.textBox.SetText(text);
  }

  public string GetLabel()
  {
    LabelDialog dialog = this;
    
    string result = dialog.label;

    return result;
  }

  public void SetLabel(string value)
  {
    label = value;
  }

  public bool GetChecked()
  {
    LabelDialog dialog = this;
    
    bool result = dialog.isChecked;

    return result;
  }

  public void SetChecked(bool value)
  {
    isChecked = value;
  }

  private void BuildLayout(string caption)
  {
    this.InitializeCharts(true);
    this.baseControl.SetWidth(400);
    // One column at 100, so the caption and the text box stack as two rows.
    this.grid.AddColumns(new float[]
    {
      100f
    });
    this.grid.AddRow(new object[]
    {
      caption
    });
    this.grid.AddRow(new object[]
    {
      this.textBox
    });
    this.secondarySeries.SetVisible(false);
    this.baseControl.AddItems(new INamedObject[]
    {
      this.grid,
      this.chart
    });
  }

  protected override void OnPrimaryChanged(object sender, EventArgs e)
  {
    LabelDialog dialog = this;
    // The flag and text are captured at this moment; later edits in the box do not change the
    // stored label.
    dialog.SetChecked(true);
    dialog.SetLabel(textBox.GetText());
  }

  /// <summary>
  /// The secondary handler changes neither the label nor the flag.
  /// </summary>
  protected override void OnSecondaryChanged(object sender, EventArgs e)
  {
  }
}
