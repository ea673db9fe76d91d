using System.Windows.Forms;

partial class MainForm
{
    private System.ComponentModel.IContainer components;
    private MenuStrip menuStrip;
    private SplitContainer splitContainer;
    private ToolTip toolTip;
    private DataGridViewCheckBoxColumn checkBoxColumn;
    private DataGridViewTextBoxColumn firstTextColumn;
    private DataGridViewTextBoxColumn secondTextColumn;
    private DataGridViewTextBoxColumn thirdTextColumn;
    private DataGridViewButtonColumn buttonColumn;
    private ToolStripContainer toolStripContainer;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.menuStrip = new MenuStrip();
        this.splitContainer = new SplitContainer();
        this.checkBoxColumn = new DataGridViewCheckBoxColumn();
        this.firstTextColumn = new DataGridViewTextBoxColumn();
        this.secondTextColumn = new DataGridViewTextBoxColumn();
        this.thirdTextColumn = new DataGridViewTextBoxColumn();
        this.buttonColumn = new DataGridViewButtonColumn();
        this.toolTip = new ToolTip(this.components);
        this.toolStripContainer = new ToolStripContainer();
        ((System.ComponentModel.ISupportInitialize)this.splitContainer).BeginInit();
        this.splitContainer.SuspendLayout();
        this.toolStripContainer.ContentPanel.SuspendLayout();
        this.toolStripContainer.SuspendLayout();
        this.SuspendLayout();

        this.menuStrip.Dock = DockStyle.None;
        this.menuStrip.Location = new System.Drawing.Point(0, 0);
        this.menuStrip.Name = StringPool.GetString(313526589);
        this.menuStrip.Size = new System.Drawing.Size(100, 24);
        this.menuStrip.TabIndex = 9;
        this.menuStrip.Text = StringPool.GetString(313526589);

        this.splitContainer.Dock = DockStyle.Fill;
        this.splitContainer.FixedPanel = FixedPanel.Panel2;
        this.splitContainer.Location = new System.Drawing.Point(0, 0);
        this.splitContainer.Name = StringPool.GetString(313526570);
        this.splitContainer.Panel2.AutoScroll = true;
        this.splitContainer.Panel2MinSize = 350;
        this.splitContainer.Size = new System.Drawing.Size(1195, 1036);
        this.splitContainer.SplitterDistance = 591;
        this.splitContainer.SplitterWidth = 6;
        this.splitContainer.TabIndex = 74;

        this.checkBoxColumn.Name = StringPool.GetString(313526548);
        this.firstTextColumn.Name = StringPool.GetString(313568698);
        this.secondTextColumn.Name = StringPool.GetString(313526534);
        this.thirdTextColumn.Name = StringPool.GetString(313606101);
        this.buttonColumn.Name = StringPool.GetString(313526779);

        this.toolStripContainer.ContentPanel.AutoScroll = true;
        this.toolStripContainer.ContentPanel.Controls.Add(this.splitContainer);
        this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1195, 1036);
        this.toolStripContainer.Dock = DockStyle.Fill;
        this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
        this.toolStripContainer.Name = StringPool.GetString(313526762);
        this.toolStripContainer.RightToolStripPanelVisible = false;
        this.toolStripContainer.Size = new System.Drawing.Size(1195, 1061);
        this.toolStripContainer.TabIndex = 0;
        this.toolStripContainer.Text = StringPool.GetString(313526762);

        this.AllowDrop = true;
        this.AutoScaleMode = AutoScaleMode.None;
        this.ClientSize = new System.Drawing.Size(1195, 1061);
        this.Controls.Add(this.toolStripContainer);
        this.MainMenuStrip = this.menuStrip;
        this.Name = StringPool.GetString(313526736);
        this.RightToLeft = RightToLeft.No;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = StringPool.GetString(313771548);
        this.WindowState = FormWindowState.Maximized;
        this.FormClosing += (sender, e) =>
        {
            if (!ToolbarCommands.Exit.exitMachine && ToolbarCommands.Exit.SaveAndExit())
                e.Cancel = true;
        };
        this.Shown += this.MainForm_Shown;
        this.DragDrop += this.MainForm_DragDrop;
        this.DragEnter += this.MainForm_DragEnter;
        this.KeyDown += this.MainForm_KeyDown;
        this.KeyUp += this.MainForm_KeyUp;
        this.Resize += this.MainForm_Resize;

        ((System.ComponentModel.ISupportInitialize)this.splitContainer).EndInit();
        this.splitContainer.ResumeLayout(false);
        this.toolStripContainer.ContentPanel.ResumeLayout(false);
        this.toolStripContainer.ResumeLayout(false);
        this.toolStripContainer.PerformLayout();
        this.ResumeLayout(false);
    }
}
