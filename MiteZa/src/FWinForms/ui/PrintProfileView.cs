/*
 * Presents a print profile as a WinForms editor in which every settings property reads from or
 * writes to controls directly, so the controls themselves hold the profile values. The constructor
 * builds the controls, attaches tooltips through NumericUpDownHelper, refreshes the numeric inputs
 * and then appends text to one tab's caption if that tab exists. Callers fill or read the profile
 * through the settings properties, and the AntiAliasing combo is filled lazily on first access.
 * AlignUIAfterLoad then restacks group boxes flagged through their Tag into two columns and drops
 * tabs with no flagged group, so it needs the Tag flags to be set first.
 */
using MiteZa.fui;
using MiteZa.fui.Configuration;
using MiteZa.fui.Configuration.Dialogs.PrintProfile;
using MiteZa.fsettings;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace FWinForms.ui
{
    public partial class PrintProfileView : ViewBase, IPrintProfileView, IPrintProfileSettings, IPrintProfileHost
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox14;
        private System.Windows.Forms.TextBox textBoxCurrency;
        private System.Windows.Forms.Label label87;
        private System.Windows.Forms.Label label85;
        private System.Windows.Forms.NumericUpDown numericUpDownMaterialPrice;
        private System.Windows.Forms.NumericUpDown numericUpDownDensity;
        private System.Windows.Forms.Label label86;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.NumericUpDown numericUpDownLayerheight;
        private System.Windows.Forms.GroupBox groupBoxSLA1;
        private System.Windows.Forms.CheckBox checkBoxSLASmoothCorners;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.NumericUpDown numericUpDownSLAWallOverlap;
        private System.Windows.Forms.Label labelSlaNrOfWalls;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.NumericUpDown numericUpDownSLAWallthickness;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.NumericUpDown numericUpDownSLASpotsize;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.GroupBox groupBoxSLA2;
        private System.Windows.Forms.CheckBox checkBoxSLASmoothHatches;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.NumericUpDown numericUpDownSLAInfillTopBottomPct;
        private System.Windows.Forms.NumericUpDown numericUpDownSLAInfillpct;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.GroupBox groupBoxSLA3;
        private System.Windows.Forms.Label label84;
        private System.Windows.Forms.Label label83;
        private System.Windows.Forms.Label label82;
        private System.Windows.Forms.Label label76;
        private System.Windows.Forms.NumericUpDown numericUpDownSLASpeedTravel;
        private System.Windows.Forms.Label label77;
        private System.Windows.Forms.Label label74;
        private System.Windows.Forms.NumericUpDown numericUpDownSLASpeednormal;
        private System.Windows.Forms.Label label75;
        private System.Windows.Forms.Label label73;
        private System.Windows.Forms.NumericUpDown numericUpDownSLASpeedbottom;
        private System.Windows.Forms.Label label72;
        private System.Windows.Forms.NumericUpDown numericUpDownSLABottomLayers;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.GroupBox groupBoxNormalLayers;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.NumericUpDown numericUpDownOffTimeLayers;
        private System.Windows.Forms.NumericUpDown numericUpDownExposureTime;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.NumericUpDown numericUpDownExposureTimeBottom;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.NumericUpDown numericUpDownNrOfBottomLayers;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.GroupBox groupBoxBottomLayers;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.NumericUpDown numericUpDownZLiftDistance;
        private System.Windows.Forms.NumericUpDown numericUpDownZLiftSpeed;
        private System.Windows.Forms.NumericUpDown numericUpDownZLiftSpeedbottom;
        private System.Windows.Forms.NumericUpDown numericUpDownZRetractSpeed;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.GroupBox groupBoxPixelDimming;
        private System.Windows.Forms.NumericUpDown numericUpDownPixelDimmingWallThickness;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.NumericUpDown numericUpDownPercentageDimming;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.NumericUpDown numericUpDownPixelDimmingSkipBottomLayers;
        private System.Windows.Forms.GroupBox groupBoxZBleed;
        private System.Windows.Forms.NumericUpDown numericUpDownZBleed;
        private System.Windows.Forms.Label labelZBleed1;
        private System.Windows.Forms.Label labelZBleed2;
        private System.Windows.Forms.GroupBox groupBoxShrinkage;
        private System.Windows.Forms.NumericUpDown numericUpDownShrinkageZ;
        private System.Windows.Forms.NumericUpDown numericUpDownShrinkageY;
        private System.Windows.Forms.NumericUpDown numericUpDownShrinkageX;
        private System.Windows.Forms.Label labelShrinkage2;
        private System.Windows.Forms.GroupBox groupBoxAntiAliasing;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxAntiAliasing;
        private System.Windows.Forms.GroupBox groupBoxXYOffset;
        private System.Windows.Forms.Label labelPixelsHorzComp;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.NumericUpDown numericUpDownXYOffset;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBoxCurveReduction;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numericUpDownCurveReduction;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage PartPreProcessing;
        private System.Windows.Forms.TabPage SlicePostProcessing;
        private System.Windows.Forms.TabPage SLASliceSettings;
        private System.Windows.Forms.TabPage DLPOptions;
        private System.Windows.Forms.TabPage OtherSettings;
        private System.Windows.Forms.GroupBox groupBoxCustomSettings;
        private System.Windows.Forms.Label labelCustomSetting5;
        private System.Windows.Forms.NumericUpDown numericUpDownCustomSetting5;
        private System.Windows.Forms.Label labelCustomSetting4;
        private System.Windows.Forms.NumericUpDown numericUpDownCustomSetting4;
        private System.Windows.Forms.Label labelCustomSetting3;
        private System.Windows.Forms.NumericUpDown numericUpDownCustomSetting3;
        private System.Windows.Forms.Label labelCustomSetting2;
        private System.Windows.Forms.NumericUpDown numericUpDownCustomSetting2;
        private System.Windows.Forms.Label labelCustomSetting1;
        private System.Windows.Forms.NumericUpDown numericUpDownCustomSetting1;
        private System.Windows.Forms.Panel panelColor;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ColorDialog colorDialog1;
        private System.Windows.Forms.PictureBox pictureBoxProfileImage;
        private System.Windows.Forms.CheckBox checkBoxShrinkageCorrection;
        private System.Windows.Forms.PictureBox pictureBoxAntiAliasing;
        private System.Windows.Forms.PictureBox pictureBoxXYOffset;
        private System.Windows.Forms.PictureBox pictureBoxPixelDimming;
        private System.Windows.Forms.PictureBox pictureBoxCurveReduction;
        private System.Windows.Forms.PictureBox pictureBoxZBleed;
        private System.Windows.Forms.PictureBox pictureBoxXYZShrinkage;
        private System.Windows.Forms.Button buttonCalculateExposure;

        /// <summary>
        /// Sets up the controls and then the helper-driven extras; the steps after
        /// InitializeComponent need the controls to exist, so they must stay below that call.
        /// </summary>
        public PrintProfileView() : base(true, true, false)
        {
            this.InitializeComponent();

            // Passes the view itself and the shared tooltip so the helper can reach the numeric
            // inputs on this view.
            NumericUpDownHelper.AddToolTips(this, toolTip1);
            NumericUpDownHelper.UpdateAllNumericUpDownControls(this);
            // ContainsKey guards the keyed lookup, so a view without that tab leaves every caption
            // untouched instead of indexing a missing page.
            if (tabControl1.TabPages.ContainsKey(ResourceStrings.Get(-706996406)))
                tabControl1.TabPages[ResourceStrings.Get(-706996406)].Text += ResourceStrings.Get(-706812336);
        }

        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown numericUpDownXYOffsetBottom;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown numericUpDownOfftimeLayersBottom;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.NumericUpDown numericUpDownZLiftDistanceBottom;

        /// <summary>
        /// Lays out each tab page as two stacked columns of flagged group boxes and then removes
        /// pages that end up with none. Each page keeps two running tops, one per column, both
        /// starting 8 pixels from the top with an 8 pixel gap between boxes. Boxes already placed
        /// further right than 100 pixels stay in the right column and keep their Left; the others
        /// are pulled to Left 8.
        /// </summary>
        public void AlignUIAfterLoad()
        {
            // Page names are gathered here and removed after the loop, because removing pages
            // while the foreach walks the same TabPages collection would break the enumeration.
            var toRemove = new List<string>();
            foreach (TabPage TabPage in this.tabControl1.TabPages)
            {
                // height is the next free top in the right column and height2 the next free top in
                // the left column.
                int height = 8;
                int height2 = 8;
                // Stays false unless at least one flagged group box is found, which decides
                // whether the page survives.
                bool countedTabs = false;
                foreach (Control control in TabPage.Controls)
                {
                    // Only GroupBoxes whose Tag holds true take part; other controls and groups
                    // with a null Tag keep their designed position and do not move either column.
                    if (control is GroupBox && control.Tag != null && (bool)control.Tag)
                    {
                        countedTabs = true;
                        // Example: on a fresh page, a right-column box 100 high gets Top 8 and
                        // moves height to 116, and a left-column box 50 high then gets Top 8 and
                        // moves height2 to 66.
                        if (control.Left > 100)
                        {
                            control.Top = height;
                            height += control.Height + 8;
                            // A box wider than two-thirds of the page is treated as spanning both
                            // columns, so the other column's top is pushed down by the same
                            // amount. With a page 600 wide the limit is 2 * 600 / 3 = 400 in
                            // integer division, so a box 401 wide counts and one 400 wide does
                            // not.
                            if (control.Width > 2 * TabPage.Width / 3) height2 += control.Height + 8;
                        }
                        else
                        {
                            // Left-column boxes are snapped to the left margin and get the left
                            // column's current top.
                            control.Left = 8;
                            control.Top = height2;
                            height2 += control.Height + 8;
                            // Same spanning rule mirrored: a wide left-column box also pushes the
                            // right column down by its height plus the gap.
                            if (control.Width > 2 * TabPage.Width / 3) height += control.Height + 8;
                        }
                    }
                }
                // A page with no flagged group box is queued for removal by its Name.
                if (!countedTabs) toRemove.Add(TabPage.Name);
            }
            // Removal is by key, so it relies on the queued names still identifying the pages in
            // tabControl1.
            foreach (string tab in toRemove) this.tabControl1.TabPages.RemoveByKey(tab);
        }

        /// <summary>
        /// Maps the anti-aliasing mode to the combo's SelectedValue. Whichever accessor runs first
        /// fills the combo with the enum's entries, and later calls see a non-zero item count and
        /// skip the fill.
        /// </summary>
        public AntiAliasing AntiAliasing
        {
            get
            {
                if (this.comboBoxAntiAliasing.Items.Count == 0) EnumComboFiller.LoadEnumToComboBox<AntiAliasing>(comboBoxAntiAliasing);
                // SelectedValue is unboxed straight to the enum, so the getter relies on the combo
                // items carrying AntiAliasing values.
                return (AntiAliasing)comboBoxAntiAliasing.SelectedValue;
            }
            set
            {
                if (this.comboBoxAntiAliasing.Items.Count == 0) EnumComboFiller.LoadEnumToComboBox<AntiAliasing>(comboBoxAntiAliasing);
                // Assigning SelectedValue selects the item whose value matches the given mode.
                comboBoxAntiAliasing.SelectedValue = value;
            }
        }

        public bool AntiAliasing3d { get => this.checkBoxAA3d.Checked; set => this.checkBoxAA3d.Checked = value; }

        /// <summary>
        /// The cast from decimal truncates toward zero, so a control showing 12.7 reads back as 12;
        /// the setter widens the int to decimal before handing it to the helper.
        /// </summary>
        public int AverageLayerTime { get => (int)this.numericUpDownAverageLayerTime.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownAverageLayerTime, (decimal)value); }

        public bool AverageLayerTimeAsOverridePrintTime
        {
            get => this.checkBoxAverageLayerTimeOverride.Checked;
            set => this.checkBoxAverageLayerTimeOverride.Checked = value;
        }

        /// <summary>
        /// Stored as the panel's background colour and exposed as a hex string, so reads and writes
        /// go through the helper's colour-to-hex and hex-to-colour conversions.
        /// </summary>
        public string Color { get => NumericUpDownHelper.ColorToHexString(this.panelColor.BackColor); set => this.panelColor.BackColor = NumericUpDownHelper.ColorFromHexString(value); }

        /// <summary>
        /// Reading converts the control's decimal to float, which can drop precision beyond what
        /// float holds; writes go through the shared numeric helper rather than assigning Value
        /// directly.
        /// </summary>
        public float Cost { get => (float)this.numericUpDownMaterialPrice.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownMaterialPrice, value); }

        public string CostCurrency { get => this.textBoxCurrency.Text; set => this.textBoxCurrency.Text = value; }

        public float CurveReductionEpsilon { get => (float)this.numericUpDownCurveReduction.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownCurveReduction, value); }

        /// <summary>
        /// The custom setting names and visibility flags are write-only: callers can label and show
        /// or hide a slot but cannot read that state back from the view.
        /// </summary>
        public string Custom1Name { set => this.labelCustomSetting1.Text = value; }

        /// <summary>
        /// The chained assignment gives the label and its numeric input the same visibility, so a
        /// custom slot is shown or hidden as one unit.
        /// </summary>
        public bool Custom1Visible { set => this.labelCustomSetting1.Visible = this.numericUpDownCustomSetting1.Visible = value; }

        public string Custom2Name { set => this.labelCustomSetting2.Text = value; }

        public bool Custom2Visible { set => this.labelCustomSetting2.Visible = this.numericUpDownCustomSetting2.Visible = value; }

        public string Custom3Name { set => this.labelCustomSetting3.Text = value; }

        public bool Custom3Visible { set => this.labelCustomSetting3.Visible = this.numericUpDownCustomSetting3.Visible = value; }

        public string Custom4Name { set => this.labelCustomSetting4.Text = value; }

        public bool Custom4Visible { set => this.labelCustomSetting4.Visible = this.numericUpDownCustomSetting4.Visible = value; }

        public string Custom5Name { set => this.labelCustomSetting5.Text = value; }

        public bool Custom5Visible { set => this.labelCustomSetting5.Visible = this.numericUpDownCustomSetting5.Visible = value; }

        /// <summary>
        /// The five custom values follow the same pattern as the other numeric settings: read as
        /// float from the control's decimal Value and written through the helper.
        /// </summary>
        public float CustomSetting1 { get => (float)this.numericUpDownCustomSetting1.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownCustomSetting1, value); }

        public float CustomSetting2 { get => (float)this.numericUpDownCustomSetting2.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownCustomSetting2, value); }

        public float CustomSetting3 { get => (float)this.numericUpDownCustomSetting3.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownCustomSetting3, value); }

        public float CustomSetting4 { get => (float)this.numericUpDownCustomSetting4.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownCustomSetting4, value); }

        public float CustomSetting5 { get => (float)this.numericUpDownCustomSetting5.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownCustomSetting5, value); }

        public float Density { get => (float)this.numericUpDownDensity.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownDensity, value); }

        /// <summary>
        /// Bottom-layer count and off-times are integers, read by truncating the control's decimal
        /// value and written back after widening to decimal.
        /// </summary>
        public int ExposureNrOfBottomLayers { get => (int)this.numericUpDownNrOfBottomLayers.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownNrOfBottomLayers, (decimal)value); }

        public int ExposureOffTimeBetweenLayers { get => (int)this.numericUpDownOffTimeLayers.Value; set => NumericUpDownHelper.SetNumericValue(numericUpDownOffTimeLayers, (decimal)value); }

        /// <summary>
        /// Off-time for bottom layers is read and written through its own control, separate from
        /// the normal-layer off-time above.
        /// </summary>
        public int ExposureOffTimeBetweenLayersBottom
        {
            get => (int)this.numericUpDownOfftimeLayersBottom.Value;
            set => NumericUpDownHelper.SetNumericValue(numericUpDownOfftimeLayersBottom, (decimal)value);
        }

        private System.Windows.Forms.Label labelZpct;
        private System.Windows.Forms.Label labelYpct;
        private System.Windows.Forms.Label labelXpct;
        private System.Windows.Forms.CheckBox checkBoxZBleedIgnoreVerticesOnBuildPlatform;
        private GroupBox groupBoxAa3d;
        private CheckBox checkBoxAA3d;
        private Label label17;
        private NumericUpDown numericUpDownZRetractSpeedBottom;
        private Label label28;
        private TabPage tabPage1;
        private GroupBox groupBoxAdaptiveLayerT;
        private Label label29;
        private NumericUpDown numericUpDownAdaptiveMinimum;
        private Label label30;
        private GroupBox groupBoxLayerTickness;
        private CheckBox checkBoxAdaptiveLayerThickness;
        private Label label31;
        private NumericUpDown numericUpDownAdaptiveMaximum;
        private Label label32;
        private CheckBox checkBoxAdaptiveSkipBottomLayers;
        private Label label33;
        private ComboBox comboBoxAdaptiveExposureType;
        private Label label36;
        private Label label37;
        private NumericUpDown numericUpDownAdaptiveMaxExposure;
        private Label label34;
        private Label label35;
        private NumericUpDown numericUpDownAdaptiveMinExposure;
        private Label label41;
        private NumericUpDown numericUpDownSLAAdaptiveMax;
        private Label label42;
        private Label label38;
        private NumericUpDown numericUpDownSLAAdaptiveMin;
        private Label label39;
        private GroupBox groupBoxOtherParameters;
        private CheckBox checkBoxAverageLayerTimeOverride;
        private NumericUpDown numericUpDownAverageLayerTime;
        private Label label4;
        private Label label43;
        private NumericUpDown numericUpDownZRetractSpeed2;
        private NumericUpDown numericUpDownZLiftSpeed2;
        private NumericUpDown numericUpDownZLiftDistance4;
        private NumericUpDown numericUpDownZLiftDistance3;
        private NumericUpDown numericUpDownZLiftDistance2;
        private Label label44;
        private NumericUpDown numericUpDownZRetractSpeedBottom2;
        private NumericUpDown numericUpDownZLiftSpeedbottom2;
        private NumericUpDown numericUpDownZLiftDistanceBottom4;
        private NumericUpDown numericUpDownZLiftDistanceBottom3;
        private NumericUpDown numericUpDownZLiftDistanceBottom2;
        private GroupBox groupBoxSetup;
        private CheckBox checkBoxTwoStageMovement;
        private PictureBox pictureBoxBottomLayers;
        private PictureBox pictureBoxNormalLayers;
        private NumericUpDown numericUpDownRestTimeBeforeLift;
        private NumericUpDown numericUpDownRestTimeAfterLift;
        private Label label46;
        private Label label45;
        private Label label56;
        private Label label55;
        private NumericUpDown numericUpDownRestTimeBeforeLiftBottom;
        private NumericUpDown numericUpDownRestTimeAfterLiftBottom;
        private Label label57;
        private Label label78;
        private Label label58;
        private Label label59;
        private NumericUpDown numericUpDownTransitionLayers;
        private Label label79;
        private CheckBox checkBoxXYCompensationSkipSupports;
        private CheckBox checkBoxXYCompensationTransitionLayers;
        private CheckBox checkBoxSLAOutputMeshSliceContours;
        private Label label80;
        private Label label81;
        private NumericUpDown numericUpDownSlaInnerWallLineWidth;
    }
}
