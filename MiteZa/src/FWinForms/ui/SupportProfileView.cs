/*
 * A WinForms dialog for editing a support profile. Each setting is exposed as a typed property
 * over one control, and control events are forwarded through custom event accessors so a caller
 * can subscribe without touching the controls. The constructor builds the controls, applies the
 * numeric-input behavior together with the shared tooltip, calls Bind, and then sets the manual
 * support button image. Enum combo boxes are filled lazily the first time their property is set.
 * Separate write-only setters switch dependent inputs on or off. The IPrintProfileHost members map
 * show, hide, open and disposed queries onto the form's own lifecycle.
 */
using MiteZa.fsettings;
using MiteZa.fui.Configuration;
using MiteZa.fui.Configuration.Dialogs.SupportProfile;
using MiteZa.objects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace FWinForms.ui
{
    /// <summary>
    /// Implements the view, settings and host interfaces directly on the form, so a single instance
    /// serves as all three.
    /// </summary>
    public class SupportProfileView : ViewBase, ISupportProfileView, IPrintProfileSettings, IPrintProfileHost
    {
        #region Initialization

        /// <summary>
        /// Adding a handler here attaches it straight to the checkbox's CheckedChanged, so handlers
        /// receive the checkbox as sender, not this view. The other forwarded events below follow
        /// the same pattern.
        /// </summary>
        public event EventHandler? AbsoluteFootSizeChanged
        {
            add => checkBoxUseAbsoluteFootsize.CheckedChanged += value;
            remove => checkBoxUseAbsoluteFootsize.CheckedChanged -= value;
        }
        public event EventHandler? ButtonQuickSetupClick
        {
            add => buttonQuickSetup.Click += value;
            remove => buttonQuickSetup.Click -= value;
        }
        public event EventHandler? ButtonEditManualSupportClick
        {
            add => buttonEditManualSupport.Click += value;
            remove => buttonEditManualSupport.Click -= value;
        }
        public event EventHandler? CreaseOffsetChanged
        {
            add => checkBoxCreaseOffset.CheckedChanged += value;
            remove => checkBoxCreaseOffset.CheckedChanged -= value;
        }
        public event EventHandler? ImageClick
        {
            add => pictureBoxProfileImage.Click += value;
            remove => pictureBoxProfileImage.Click -= value;
        }
        public event EventHandler? ImageMouseEnter
        {
            add => pictureBoxProfileImage.MouseEnter += value;
            remove => pictureBoxProfileImage.MouseEnter -= value;
        }
        public event EventHandler? ImageMouseLeave
        {
            add => pictureBoxProfileImage.MouseLeave += value;
            remove => pictureBoxProfileImage.MouseLeave -= value;
        }
        public event EventHandler? IgnoreSmallCreasesChanged
        {
            add => checkBoxIgnoreSmallCreases.CheckedChanged += value;
            remove => checkBoxIgnoreSmallCreases.CheckedChanged -= value;
        }
        public event EventHandler? IgnoreSmallSurfacesChanged
        {
            add => checkBoxIgnoreSmallSurfaces.CheckedChanged += value;
            remove => checkBoxIgnoreSmallSurfaces.CheckedChanged -= value;
        }
        public event EventHandler? PlaceAboveBaseChanged
        {
            add => checkBoxPlaceAboveBase.CheckedChanged += value;
            remove => checkBoxPlaceAboveBase.CheckedChanged -= value;
        }
        /// <summary>
        /// Unlike the surrounding events, this one is a field-like event of the form itself and is
        /// not forwarded to any control.
        /// </summary>
        public event EventHandler? ManualSupportDoubleClick;
        public event EventHandler? SegmentsChanged
        {
            add => checkBoxSegments.CheckedChanged += value;
            remove => checkBoxSegments.CheckedChanged -= value;
        }
        /// <summary>
        /// ListView raises SelectedIndexChanged for each item that is deselected and each that is
        /// selected, so one change of selection can reach handlers more than once, sometimes with
        /// an empty selection in between.
        /// </summary>
        public event EventHandler? SelectedManualSupportChanged
        {
            add => fListViewManualSupports.SelectedIndexChanged += value;
            remove => fListViewManualSupports.SelectedIndexChanged -= value;
        }

        /// <summary>
        /// All control fields are declared nullable and are only assigned inside
        /// InitializeComponent, so nothing may touch them before the constructor has called it.
        /// </summary>
        private ToolTip? toolTip1;
        private IContainer? components;
        private TextBox? textBoxName;
        private Button? buttonSave;
        private Label? label1;
        private GroupBox? groupBox1;
        private PictureBox? pictureBoxProfileImage;
        private GroupBox? groupBox2;
        private GroupBox? groupBox3;
        private GroupBox? groupBox4;
        private Label? label12;
        private ComboBox? comboBoxPointPlacement;
        private Label? label19;
        private NumericUpDown? numericUpDownDensity;
        private Label? label31;
        private NumericUpDown? numericUpDownTipDiameter;
        private Label? label27;
        private Label? label26;
        private Label? label32;
        private Label? label21;
        private NumericUpDown? numericUpDownCriticalAngle;
        private ComboBox? comboBoxPointSampling;
        private NumericUpDown? numericUpDownTopBeamLength;
        private Label? label51;
        private Label? label50;
        private NumericUpDown? numericUpDownTopJointMultiplier;
        private Label? label49;
        private Label? label48;
        private NumericUpDown? numericUpDownCreaseOffset;
        private Label? label47;
        private CheckBox? checkBoxCreaseOffset;
        private Label? label6;
        private Label? label2;
        private Label? label3;
        private NumericUpDown? numericUpDownPoleWidening;
        private Label? label14;
        private ComboBox? comboBoxStructure;
        private NumericUpDown? numericUpDownDiameter;
        private Label? label28;
        private Label? label29;
        private Label? label5;
        private Label? label4;
        private NumericUpDown? numericUpDownSectionsY;
        private CheckBox? checkBoxSegments;
        private NumericUpDown? numericUpDownSectionsX;
        private GroupBox? groupBox7;
        private NumericUpDown? numericUpDownInternalSupportLower;
        private Label? label36;
        private Label? label37;
        private CheckBox? checkBoxAddProps;
        private CheckBox? checkBoxInternalSupports;
        private Button? buttonCancel;
        private CheckBox? checkBoxPlaceAboveBase;
        private NumericUpDown? numericUpDownPlaceAboveBaseAmount;
        private Label? label23;
        private Label? label43;
        private Label? label42;
        private Label? label41;
        private NumericUpDown? numericUpDownDiameterFootBottom;
        private Label? label39;
        private NumericUpDown? numericUpDownDiameterFootTop;
        private CheckBox? checkBoxUseAbsoluteFootsize;
        private Label? label13;
        private Label? label15;
        private NumericUpDown? numericUpDownFootHeight;
        private CheckBox? checkBoxAddBasePlate;
        private TabControl? tabControl1;
        private TabPage? tabPage1;
        private TabPage? tabPage2;
        private GroupBox? groupBox8;
        private GroupBox? groupBox6;
        private GroupBox? groupBox5;
        private GroupBox? groupBox9;
        private GroupBox? groupBox10;
        private CheckBox? checkBoxIgnoreSmallSurfaces;
        private CheckBox? checkBoxIgnoreSmallCreases;
        private NumericUpDown? numericUpDownIgnoreCreases;
        private Label? label7;
        private NumericUpDown? numericUpDownIgnoreSurfaces;
        private Label? label8;
        private TabPage? tabPage3;
        private Button? buttonEditManualSupport;
        private Button? buttonQuickSetup;
        private NumericUpDown? numericUpDownTipContactDepth;
        private Label? label9;
        private Label? label10;
        private NumericUpDown? numericUpDownTipBeamDiameter;
        private Label? label17;
        private Label? label18;
        private ManualSupportListView? fListViewManualSupports;
        private Label? label16;
        private Label? label11;
        private NumericUpDown? numericUpDownInternalFeetCount;
        /// <summary>
        /// Order matters: InitializeComponent creates every control, the helper and Bind then work
        /// on those instances, and the button image is set last.
        /// </summary>
        public SupportProfileView() : base(true, true, false)
        {
            InitializeComponent();

#pragma warning disable CS8604 // Mögliches Nullverweisargument.
            NumericUpDownHelper.ApplyUserDialogBehavior(this, toolTip1);
#pragma warning restore CS8604 // Mögliches Nullverweisargument.

            this.Bind();
            // ToImage converts the loaded bitmap into the System.Drawing image type that
            // Button.Image expects.
            buttonEditManualSupport.Image = ImageResources.BitmapManualSupports().ToImage();
        }




        /// <summary>
        /// components owns toolTip1, which was created with the container, so disposing the
        /// container also releases the tooltip. This is done only on explicit disposal, not when
        /// called from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }






        #region Windows Form Designer generated code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportProfileView));
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            label19 = new System.Windows.Forms.Label();
            numericUpDownDensity = new System.Windows.Forms.NumericUpDown();
            numericUpDownTipDiameter = new System.Windows.Forms.NumericUpDown();
            label27 = new System.Windows.Forms.Label();
            label21 = new System.Windows.Forms.Label();
            numericUpDownCriticalAngle = new System.Windows.Forms.NumericUpDown();
            numericUpDownTopBeamLength = new System.Windows.Forms.NumericUpDown();
            label50 = new System.Windows.Forms.Label();
            numericUpDownTopJointMultiplier = new System.Windows.Forms.NumericUpDown();
            label48 = new System.Windows.Forms.Label();
            numericUpDownCreaseOffset = new System.Windows.Forms.NumericUpDown();
            checkBoxCreaseOffset = new System.Windows.Forms.CheckBox();
            label3 = new System.Windows.Forms.Label();
            numericUpDownPoleWidening = new System.Windows.Forms.NumericUpDown();
            label14 = new System.Windows.Forms.Label();
            comboBoxStructure = new System.Windows.Forms.ComboBox();
            numericUpDownDiameter = new System.Windows.Forms.NumericUpDown();
            label29 = new System.Windows.Forms.Label();
            numericUpDownSectionsY = new System.Windows.Forms.NumericUpDown();
            checkBoxSegments = new System.Windows.Forms.CheckBox();
            numericUpDownSectionsX = new System.Windows.Forms.NumericUpDown();
            groupBox7 = new System.Windows.Forms.GroupBox();
            label16 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            numericUpDownInternalFeetCount = new System.Windows.Forms.NumericUpDown();
            checkBoxInternalSupports = new System.Windows.Forms.CheckBox();
            checkBoxAddProps = new System.Windows.Forms.CheckBox();
            checkBoxPlaceAboveBase = new System.Windows.Forms.CheckBox();
            numericUpDownPlaceAboveBaseAmount = new System.Windows.Forms.NumericUpDown();
            groupBox10 = new System.Windows.Forms.GroupBox();
            checkBoxIgnoreSmallSurfaces = new System.Windows.Forms.CheckBox();
            checkBoxIgnoreSmallCreases = new System.Windows.Forms.CheckBox();
            numericUpDownIgnoreCreases = new System.Windows.Forms.NumericUpDown();
            label7 = new System.Windows.Forms.Label();
            numericUpDownIgnoreSurfaces = new System.Windows.Forms.NumericUpDown();
            label8 = new System.Windows.Forms.Label();
            buttonEditManualSupport = new System.Windows.Forms.Button();
            buttonQuickSetup = new System.Windows.Forms.Button();
            numericUpDownInternalSupportLower = new System.Windows.Forms.NumericUpDown();
            label36 = new System.Windows.Forms.Label();
            label37 = new System.Windows.Forms.Label();
            textBoxName = new System.Windows.Forms.TextBox();
            buttonSave = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            pictureBoxProfileImage = new System.Windows.Forms.PictureBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            numericUpDownTipContactDepth = new System.Windows.Forms.NumericUpDown();
            label9 = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            numericUpDownTipBeamDiameter = new System.Windows.Forms.NumericUpDown();
            label17 = new System.Windows.Forms.Label();
            label18 = new System.Windows.Forms.Label();
            label12 = new System.Windows.Forms.Label();
            comboBoxPointPlacement = new System.Windows.Forms.ComboBox();
            label31 = new System.Windows.Forms.Label();
            label26 = new System.Windows.Forms.Label();
            label32 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            comboBoxPointSampling = new System.Windows.Forms.ComboBox();
            label51 = new System.Windows.Forms.Label();
            label49 = new System.Windows.Forms.Label();
            label47 = new System.Windows.Forms.Label();
            groupBox3 = new System.Windows.Forms.GroupBox();
            label2 = new System.Windows.Forms.Label();
            label28 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            groupBox4 = new System.Windows.Forms.GroupBox();
            label13 = new System.Windows.Forms.Label();
            label15 = new System.Windows.Forms.Label();
            numericUpDownFootHeight = new System.Windows.Forms.NumericUpDown();
            checkBoxAddBasePlate = new System.Windows.Forms.CheckBox();
            label23 = new System.Windows.Forms.Label();
            label43 = new System.Windows.Forms.Label();
            label42 = new System.Windows.Forms.Label();
            label41 = new System.Windows.Forms.Label();
            numericUpDownDiameterFootBottom = new System.Windows.Forms.NumericUpDown();
            label39 = new System.Windows.Forms.Label();
            numericUpDownDiameterFootTop = new System.Windows.Forms.NumericUpDown();
            checkBoxUseAbsoluteFootsize = new System.Windows.Forms.CheckBox();
            buttonCancel = new System.Windows.Forms.Button();
            tabControl1 = new System.Windows.Forms.TabControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            tabPage2 = new System.Windows.Forms.TabPage();
            groupBox9 = new System.Windows.Forms.GroupBox();
            groupBox8 = new System.Windows.Forms.GroupBox();
            groupBox6 = new System.Windows.Forms.GroupBox();
            groupBox5 = new System.Windows.Forms.GroupBox();
            tabPage3 = new System.Windows.Forms.TabPage();
            fListViewManualSupports = new ManualSupportListView();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDensity).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTipDiameter).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownCriticalAngle).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTopBeamLength).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTopJointMultiplier).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownCreaseOffset).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownPoleWidening).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDiameter).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownSectionsY).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownSectionsX).BeginInit();
            groupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownInternalFeetCount).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownPlaceAboveBaseAmount).BeginInit();
            groupBox10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownIgnoreCreases).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownIgnoreSurfaces).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownInternalSupportLower).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBoxProfileImage).BeginInit();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTipContactDepth).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTipBeamDiameter).BeginInit();
            groupBox3.SuspendLayout();
            groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownFootHeight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDiameterFootBottom).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDiameterFootTop).BeginInit();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            groupBox9.SuspendLayout();
            groupBox8.SuspendLayout();
            groupBox6.SuspendLayout();
            groupBox5.SuspendLayout();
            tabPage3.SuspendLayout();
            SuspendLayout();
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(5, 22);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(42, 13);
            label19.TabIndex = 76;
            label19.Text = "Density";
            toolTip1.SetToolTip(label19, "The density of the support structure, relative to the maximum achievable structure density.");
            // 
            // numericUpDownDensity
            // 
            numericUpDownDensity.Location = new System.Drawing.Point(355, 19);
            numericUpDownDensity.Maximum = new decimal(new int[] { 175, 0, 0, 0 });
            numericUpDownDensity.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            numericUpDownDensity.Name = "numericUpDownDensity";
            numericUpDownDensity.Size = new System.Drawing.Size(85, 20);
            numericUpDownDensity.TabIndex = 82;
            numericUpDownDensity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownDensity, "The density of the support structure, relative to the maximum achievable structure density.");
            numericUpDownDensity.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // numericUpDownTipDiameter
            // 
            numericUpDownTipDiameter.DecimalPlaces = 2;
            numericUpDownTipDiameter.Increment = new decimal(new int[] { 5, 0, 0, 131072 });
            numericUpDownTipDiameter.Location = new System.Drawing.Point(355, 45);
            numericUpDownTipDiameter.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            numericUpDownTipDiameter.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            numericUpDownTipDiameter.Name = "numericUpDownTipDiameter";
            numericUpDownTipDiameter.Size = new System.Drawing.Size(85, 20);
            numericUpDownTipDiameter.TabIndex = 84;
            numericUpDownTipDiameter.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownTipDiameter, "The diameter of the support structure's tip on all-axis aligned surfaces.");
            numericUpDownTipDiameter.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Location = new System.Drawing.Point(5, 48);
            label27.Name = "label27";
            label27.Size = new System.Drawing.Size(64, 13);
            label27.TabIndex = 79;
            label27.Text = "Tip Diameter";
            toolTip1.SetToolTip(label27, "The diameter of the support structure's tip on all-axis aligned surfaces.");
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(5, 128);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(88, 13);
            label21.TabIndex = 77;
            label21.Text = "Critical Angle (°)";
            toolTip1.SetToolTip(label21, "The angle of an angled surface where the support structure must use support structures detached vertically from the surface.");
            // 
            // numericUpDownCriticalAngle
            // 
            numericUpDownCriticalAngle.DecimalPlaces = 1;
            numericUpDownCriticalAngle.Location = new System.Drawing.Point(355, 125);
            numericUpDownCriticalAngle.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
            numericUpDownCriticalAngle.Name = "numericUpDownCriticalAngle";
            numericUpDownCriticalAngle.Size = new System.Drawing.Size(85, 20);
            numericUpDownCriticalAngle.TabIndex = 78;
            numericUpDownCriticalAngle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownCriticalAngle, "The angle of an angled surface where the support structure must use support structures detached vertically from the surface.");
            numericUpDownCriticalAngle.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // numericUpDownTopBeamLength
            // 
            numericUpDownTopBeamLength.DecimalPlaces = 1;
            numericUpDownTopBeamLength.Location = new System.Drawing.Point(354, 65);
            numericUpDownTopBeamLength.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            numericUpDownTopBeamLength.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numericUpDownTopBeamLength.Name = "numericUpDownTopBeamLength";
            numericUpDownTopBeamLength.Size = new System.Drawing.Size(97, 20);
            numericUpDownTopBeamLength.TabIndex = 94;
            numericUpDownTopBeamLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownTopBeamLength, "The maximum length of a beam at a joint between structures.");
            numericUpDownTopBeamLength.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label50
            // 
            label50.AutoSize = true;
            label50.Location = new System.Drawing.Point(6, 67);
            label50.Name = "label50";
            label50.Size = new System.Drawing.Size(96, 13);
            label50.TabIndex = 93;
            label50.Text = "Top Beam Length";
            toolTip1.SetToolTip(label50, "The maximum length of a beam at a joint between structures.");
            // 
            // numericUpDownTopJointMultiplier
            // 
            numericUpDownTopJointMultiplier.DecimalPlaces = 1;
            numericUpDownTopJointMultiplier.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownTopJointMultiplier.Location = new System.Drawing.Point(354, 41);
            numericUpDownTopJointMultiplier.Maximum = new decimal(new int[] { 25, 0, 0, 65536 });
            numericUpDownTopJointMultiplier.Minimum = new decimal(new int[] { 5, 0, 0, 65536 });
            numericUpDownTopJointMultiplier.Name = "numericUpDownTopJointMultiplier";
            numericUpDownTopJointMultiplier.Size = new System.Drawing.Size(97, 20);
            numericUpDownTopJointMultiplier.TabIndex = 91;
            numericUpDownTopJointMultiplier.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownTopJointMultiplier, "The multiplier for the diameter of a top in a structure with joints.");
            numericUpDownTopJointMultiplier.Value = new decimal(new int[] { 14, 0, 0, 65536 });
            // 
            // label48
            // 
            label48.AutoSize = true;
            label48.Location = new System.Drawing.Point(6, 45);
            label48.Name = "label48";
            label48.Size = new System.Drawing.Size(138, 13);
            label48.TabIndex = 90;
            label48.Text = "Top Joint Beam Multiplier";
            toolTip1.SetToolTip(label48, "The multiplier for the diameter of a top in a structure with joints.");
            // 
            // numericUpDownCreaseOffset
            // 
            numericUpDownCreaseOffset.DecimalPlaces = 1;
            numericUpDownCreaseOffset.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownCreaseOffset.Location = new System.Drawing.Point(354, 16);
            numericUpDownCreaseOffset.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numericUpDownCreaseOffset.Name = "numericUpDownCreaseOffset";
            numericUpDownCreaseOffset.Size = new System.Drawing.Size(97, 20);
            numericUpDownCreaseOffset.TabIndex = 88;
            numericUpDownCreaseOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownCreaseOffset, "The offset above a crease where the support structure must be placed horizontally.");
            numericUpDownCreaseOffset.Value = new decimal(new int[] { 5, 0, 0, 65536 });
            // 
            // checkBoxCreaseOffset
            // 
            checkBoxCreaseOffset.AutoSize = true;
            checkBoxCreaseOffset.Location = new System.Drawing.Point(6, 19);
            checkBoxCreaseOffset.Name = "checkBoxCreaseOffset";
            checkBoxCreaseOffset.Size = new System.Drawing.Size(87, 17);
            checkBoxCreaseOffset.TabIndex = 87;
            checkBoxCreaseOffset.Text = "Crease Offset";
            toolTip1.SetToolTip(checkBoxCreaseOffset, "(only relevant if ignore small creases are active) The support structures are being placed vertically above the mid point on a line surrounded by planes that is longer than minimum length plus twice the crease offset amount.");
            checkBoxCreaseOffset.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(5, 79);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(103, 13);
            label3.TabIndex = 79;
            label3.Text = "Pole Widening Factor";
            toolTip1.SetToolTip(label3, "The factor used to widen the base of a structure. For example, if the factor is set to 1, the base diameter of the structure will be equal to the head of the structure, resulting in a cone shape.");
            // 
            // numericUpDownPoleWidening
            // 
            numericUpDownPoleWidening.DecimalPlaces = 1;
            numericUpDownPoleWidening.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownPoleWidening.Location = new System.Drawing.Point(355, 79);
            numericUpDownPoleWidening.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numericUpDownPoleWidening.Minimum = new decimal(new int[] { 10, 0, 0, 65536 });
            numericUpDownPoleWidening.Name = "numericUpDownPoleWidening";
            numericUpDownPoleWidening.Size = new System.Drawing.Size(85, 20);
            numericUpDownPoleWidening.TabIndex = 80;
            numericUpDownPoleWidening.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownPoleWidening, "The factor used to widen the base of a structure. For example, if the factor is set to 1, the base diameter of the structure will be equal to the head of the structure, resulting in a cone shape.");
            numericUpDownPoleWidening.Value = new decimal(new int[] { 11, 0, 0, 65536 });
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(5, 25);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(46, 13);
            label14.TabIndex = 78;
            label14.Text = "Structure";
            toolTip1.SetToolTip(label14, "The structure that should be used to support a model during printing. All structures have different properties.");
            // 
            // comboBoxStructure
            // 
            comboBoxStructure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxStructure.FormattingEnabled = true;
            comboBoxStructure.Location = new System.Drawing.Point(183, 21);
            comboBoxStructure.Name = "comboBoxStructure";
            comboBoxStructure.Size = new System.Drawing.Size(306, 21);
            comboBoxStructure.TabIndex = 77;
            toolTip1.SetToolTip(comboBoxStructure, "The structure that should be used to support a model during printing. All structures have different properties.");
            // 
            // numericUpDownDiameter
            // 
            numericUpDownDiameter.DecimalPlaces = 1;
            numericUpDownDiameter.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownDiameter.Location = new System.Drawing.Point(355, 50);
            numericUpDownDiameter.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numericUpDownDiameter.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            numericUpDownDiameter.Name = "numericUpDownDiameter";
            numericUpDownDiameter.Size = new System.Drawing.Size(85, 20);
            numericUpDownDiameter.TabIndex = 76;
            numericUpDownDiameter.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownDiameter, "The diameter of the support structure's main pole.");
            numericUpDownDiameter.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label29
            // 
            label29.AutoSize = true;
            label29.Location = new System.Drawing.Point(5, 50);
            label29.Name = "label29";
            label29.Size = new System.Drawing.Size(70, 13);
            label29.TabIndex = 74;
            label29.Text = "Pole Diameter";
            toolTip1.SetToolTip(label29, "The diameter of the support structure's main pole.");
            // 
            // numericUpDownSectionsY
            // 
            numericUpDownSectionsY.Location = new System.Drawing.Point(354, 65);
            numericUpDownSectionsY.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numericUpDownSectionsY.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numericUpDownSectionsY.Name = "numericUpDownSectionsY";
            numericUpDownSectionsY.Size = new System.Drawing.Size(97, 20);
            numericUpDownSectionsY.TabIndex = 84;
            numericUpDownSectionsY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownSectionsY, "The amount of segments vertically, which will add indentations in the structure for easier removal of it.");
            numericUpDownSectionsY.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // checkBoxSegments
            // 
            checkBoxSegments.AutoSize = true;
            checkBoxSegments.Location = new System.Drawing.Point(6, 18);
            checkBoxSegments.Name = "checkBoxSegments";
            checkBoxSegments.Size = new System.Drawing.Size(180, 17);
            checkBoxSegments.TabIndex = 82;
            checkBoxSegments.Text = "Use Segments (Easy Removal)";
            toolTip1.SetToolTip(checkBoxSegments, "The structures will be segmented for easy removal after printing.");
            checkBoxSegments.UseVisualStyleBackColor = true;
            // 
            // numericUpDownSectionsX
            // 
            numericUpDownSectionsX.Location = new System.Drawing.Point(354, 39);
            numericUpDownSectionsX.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numericUpDownSectionsX.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numericUpDownSectionsX.Name = "numericUpDownSectionsX";
            numericUpDownSectionsX.Size = new System.Drawing.Size(97, 20);
            numericUpDownSectionsX.TabIndex = 83;
            numericUpDownSectionsX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownSectionsX, "The amount of segments around the support structure.");
            numericUpDownSectionsX.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // groupBox7
            // 
            groupBox7.Controls.Add(label16);
            groupBox7.Controls.Add(label11);
            groupBox7.Controls.Add(numericUpDownInternalFeetCount);
            groupBox7.Controls.Add(checkBoxInternalSupports);
            groupBox7.Location = new System.Drawing.Point(6, 317);
            groupBox7.Name = "groupBox7";
            groupBox7.Size = new System.Drawing.Size(497, 103);
            groupBox7.TabIndex = 123;
            groupBox7.TabStop = false;
            groupBox7.Text = "Internal Elements";
            toolTip1.SetToolTip(groupBox7, "Options related to model parts that are internal for that axis (currently only iPolygon).");
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(6, 63);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(91, 13);
            label16.TabIndex = 86;
            label16.Text = "Amount of internal";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(452, 63);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(16, 13);
            label11.TabIndex = 85;
            label11.Text = "Feet";
            // 
            // numericUpDownInternalFeetCount
            // 
            numericUpDownInternalFeetCount.Location = new System.Drawing.Point(354, 61);
            numericUpDownInternalFeetCount.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            numericUpDownInternalFeetCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            numericUpDownInternalFeetCount.Name = "numericUpDownInternalFeetCount";
            numericUpDownInternalFeetCount.Size = new System.Drawing.Size(85, 20);
            numericUpDownInternalFeetCount.TabIndex = 84;
            numericUpDownInternalFeetCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            numericUpDownInternalFeetCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // checkBoxInternalSupports
            // 
            checkBoxInternalSupports.Checked = true;
            checkBoxInternalSupports.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxInternalSupports.Location = new System.Drawing.Point(5, 28);
            checkBoxInternalSupports.Name = "checkBoxInternalSupports";
            checkBoxInternalSupports.Size = new System.Drawing.Size(298, 23);
            checkBoxInternalSupports.TabIndex = 75;
            checkBoxInternalSupports.Text = "Internal Supports";
            toolTip1.SetToolTip(checkBoxInternalSupports, "Some objects, like the iPolygon, do contain parts which are actually hidden inside the object. When this setting is enabled, these parts will get supported.");
            checkBoxInternalSupports.UseVisualStyleBackColor = true;
            // 
            // checkBoxAddProps
            // 
            checkBoxAddProps.Checked = true;
            checkBoxAddProps.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxAddProps.Location = new System.Drawing.Point(6, 66);
            checkBoxAddProps.Name = "checkBoxAddProps";
            checkBoxAddProps.Size = new System.Drawing.Size(295, 18);
            checkBoxAddProps.TabIndex = 76;
            checkBoxAddProps.Text = "Add props to the lower border of internal parts";
            toolTip1.SetToolTip(checkBoxAddProps, "The lowest point of a hidden feature will always receive a small footprint, if this setting is enabled.");
            checkBoxAddProps.UseVisualStyleBackColor = true;
            // 
            // checkBoxPlaceAboveBase
            // 
            checkBoxPlaceAboveBase.AutoSize = true;
            checkBoxPlaceAboveBase.Checked = true;
            checkBoxPlaceAboveBase.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxPlaceAboveBase.Location = new System.Drawing.Point(5, 26);
            checkBoxPlaceAboveBase.Name = "checkBoxPlaceAboveBase";
            checkBoxPlaceAboveBase.Size = new System.Drawing.Size(118, 17);
            checkBoxPlaceAboveBase.TabIndex = 71;
            checkBoxPlaceAboveBase.Text = "Place above Base";
            toolTip1.SetToolTip(checkBoxPlaceAboveBase, "The model will be placed above the base, thus enlarging the build base by the specified amount.");
            checkBoxPlaceAboveBase.UseVisualStyleBackColor = true;
            // 
            // numericUpDownPlaceAboveBaseAmount
            // 
            numericUpDownPlaceAboveBaseAmount.DecimalPlaces = 1;
            numericUpDownPlaceAboveBaseAmount.Location = new System.Drawing.Point(355, 25);
            numericUpDownPlaceAboveBaseAmount.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numericUpDownPlaceAboveBaseAmount.Name = "numericUpDownPlaceAboveBaseAmount";
            numericUpDownPlaceAboveBaseAmount.Size = new System.Drawing.Size(85, 20);
            numericUpDownPlaceAboveBaseAmount.TabIndex = 70;
            numericUpDownPlaceAboveBaseAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownPlaceAboveBaseAmount, "The model will be placed above the base, thus enlarging the build base by the specified amount.");
            numericUpDownPlaceAboveBaseAmount.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // groupBox10
            // 
            groupBox10.Controls.Add(checkBoxIgnoreSmallSurfaces);
            groupBox10.Controls.Add(checkBoxIgnoreSmallCreases);
            groupBox10.Controls.Add(numericUpDownIgnoreCreases);
            groupBox10.Controls.Add(label7);
            groupBox10.Controls.Add(numericUpDownIgnoreSurfaces);
            groupBox10.Controls.Add(label8);
            groupBox10.Location = new System.Drawing.Point(6, 440);
            groupBox10.Name = "groupBox10";
            groupBox10.Size = new System.Drawing.Size(497, 76);
            groupBox10.TabIndex = 115;
            groupBox10.TabStop = false;
            groupBox10.Text = "Small Surface Optimization";
            toolTip1.SetToolTip(groupBox10, "The support of small features can be simplified, which is not really visible from the outside of the print, since these areas are very fine anyway.");
            // 
            // checkBoxIgnoreSmallSurfaces
            // 
            checkBoxIgnoreSmallSurfaces.AutoSize = true;
            checkBoxIgnoreSmallSurfaces.Location = new System.Drawing.Point(6, 45);
            checkBoxIgnoreSmallSurfaces.Name = "checkBoxIgnoreSmallSurfaces";
            checkBoxIgnoreSmallSurfaces.Size = new System.Drawing.Size(157, 17);
            checkBoxIgnoreSmallSurfaces.TabIndex = 13;
            checkBoxIgnoreSmallSurfaces.Text = "Ignore Small Downfacing";
            checkBoxIgnoreSmallSurfaces.UseVisualStyleBackColor = true;
            // 
            // checkBoxIgnoreSmallCreases
            // 
            checkBoxIgnoreSmallCreases.AutoSize = true;
            checkBoxIgnoreSmallCreases.Location = new System.Drawing.Point(6, 20);
            checkBoxIgnoreSmallCreases.Name = "checkBoxIgnoreSmallCreases";
            checkBoxIgnoreSmallCreases.Size = new System.Drawing.Size(153, 17);
            checkBoxIgnoreSmallCreases.TabIndex = 0;
            checkBoxIgnoreSmallCreases.Text = "Ignore Small Difference";
            checkBoxIgnoreSmallCreases.UseVisualStyleBackColor = true;
            // 
            // numericUpDownIgnoreCreases
            // 
            numericUpDownIgnoreCreases.DecimalPlaces = 1;
            numericUpDownIgnoreCreases.Location = new System.Drawing.Point(354, 19);
            numericUpDownIgnoreCreases.Maximum = new decimal(new int[] { 1316134912, 2328, 0, 0 });
            numericUpDownIgnoreCreases.Name = "numericUpDownIgnoreCreases";
            numericUpDownIgnoreCreases.Size = new System.Drawing.Size(97, 20);
            numericUpDownIgnoreCreases.TabIndex = 9;
            numericUpDownIgnoreCreases.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownIgnoreCreases, "The larger this value is, the smaller files will always be ignored completely (x -> infinity means always).");
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(458, 22);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(29, 13);
            label7.TabIndex = 11;
            label7.Text = "mm";
            // 
            // numericUpDownIgnoreSurfaces
            // 
            numericUpDownIgnoreSurfaces.DecimalPlaces = 1;
            numericUpDownIgnoreSurfaces.Location = new System.Drawing.Point(354, 45);
            numericUpDownIgnoreSurfaces.Maximum = new decimal(new int[] { 1316134912, 2328, 0, 0 });
            numericUpDownIgnoreSurfaces.Name = "numericUpDownIgnoreSurfaces";
            numericUpDownIgnoreSurfaces.Size = new System.Drawing.Size(97, 20);
            numericUpDownIgnoreSurfaces.TabIndex = 10;
            numericUpDownIgnoreSurfaces.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            toolTip1.SetToolTip(numericUpDownIgnoreSurfaces, "The larger this value is, the smaller surfaces will always be be treated as overlapping (x -> infinity means always).");
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(458, 47);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(32, 13);
            label8.TabIndex = 12;
            label8.Text = "cm²";
            // 
            // buttonEditManualSupport
            // 
            buttonEditManualSupport.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            buttonEditManualSupport.Location = new System.Drawing.Point(458, 6);
            buttonEditManualSupport.Name = "buttonEditManualSupport";
            buttonEditManualSupport.Size = new System.Drawing.Size(45, 25);
            buttonEditManualSupport.TabIndex = 22;
            toolTip1.SetToolTip(buttonEditManualSupport, "Edit the selected manual support.");
            buttonEditManualSupport.UseVisualStyleBackColor = true;
            // 
            // buttonQuickSetup
            // 
            buttonQuickSetup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            buttonQuickSetup.Location = new System.Drawing.Point(9, 70);
            buttonQuickSetup.Name = "buttonQuickSetup";
            buttonQuickSetup.Size = new System.Drawing.Size(156, 25);
            buttonQuickSetup.TabIndex = 30;
            buttonQuickSetup.Text = "Quick Setup";
            toolTip1.SetToolTip(buttonQuickSetup, "Edit the selected manual support.");
            buttonQuickSetup.UseVisualStyleBackColor = true;
            // 
            // numericUpDownInternalSupportLower
            // 
            numericUpDownInternalSupportLower.DecimalPlaces = 1;
            numericUpDownInternalSupportLower.Location = new System.Drawing.Point(354, 39);
            numericUpDownInternalSupportLower.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numericUpDownInternalSupportLower.Name = "numericUpDownInternalSupportLower";
            numericUpDownInternalSupportLower.Size = new System.Drawing.Size(97, 20);
            numericUpDownInternalSupportLower.TabIndex = 25;
            numericUpDownInternalSupportLower.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label36
            // 
            label36.AutoSize = true;
            label36.Location = new System.Drawing.Point(458, 42);
            label36.Name = "label36";
            label36.Size = new System.Drawing.Size(29, 13);
            label36.TabIndex = 26;
            label36.Text = "mm";
            // 
            // label37
            // 
            label37.AutoSize = true;
            label37.Location = new System.Drawing.Point(6, 23);
            label37.Name = "label37";
            label37.Size = new System.Drawing.Size(215, 13);
            label37.TabIndex = 24;
            label37.Text = "Only hidden parts below the following border:";
            label37.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxName
            // 
            textBoxName.Location = new System.Drawing.Point(9, 41);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new System.Drawing.Size(378, 20);
            textBoxName.TabIndex = 0;
            // 
            // buttonSave
            // 
            buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonSave.Location = new System.Drawing.Point(385, 687);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new System.Drawing.Size(140, 23);
            buttonSave.TabIndex = 1;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(6, 22);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(35, 13);
            label1.TabIndex = 2;
            label1.Text = "Name";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(buttonQuickSetup);
            groupBox1.Controls.Add(textBoxName);
            groupBox1.Controls.Add(label1);
            groupBox1.Location = new System.Drawing.Point(12, 5);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(404, 107);
            groupBox1.TabIndex = 3;
            groupBox1.TabStop = false;
            // 
            // pictureBoxProfileImage
            // 
            pictureBoxProfileImage.BackColor = System.Drawing.Color.White;
            pictureBoxProfileImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pictureBoxProfileImage.Cursor = System.Windows.Forms.Cursors.Hand;
            pictureBoxProfileImage.Location = new System.Drawing.Point(425, 12);
            pictureBoxProfileImage.Name = "pictureBoxProfileImage";
            pictureBoxProfileImage.Size = new System.Drawing.Size(100, 100);
            pictureBoxProfileImage.TabIndex = 4;
            pictureBoxProfileImage.TabStop = false;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(numericUpDownTipContactDepth);
            groupBox2.Controls.Add(label9);
            groupBox2.Controls.Add(label10);
            groupBox2.Controls.Add(numericUpDownTipBeamDiameter);
            groupBox2.Controls.Add(label17);
            groupBox2.Controls.Add(label18);
            groupBox2.Controls.Add(label12);
            groupBox2.Controls.Add(comboBoxPointPlacement);
            groupBox2.Controls.Add(label19);
            groupBox2.Controls.Add(numericUpDownDensity);
            groupBox2.Controls.Add(label31);
            groupBox2.Controls.Add(numericUpDownTipDiameter);
            groupBox2.Controls.Add(label27);
            groupBox2.Controls.Add(label26);
            groupBox2.Controls.Add(label32);
            groupBox2.Controls.Add(label21);
            groupBox2.Controls.Add(numericUpDownCriticalAngle);
            groupBox2.Location = new System.Drawing.Point(6, 6);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(497, 183);
            groupBox2.TabIndex = 5;
            groupBox2.TabStop = false;
            groupBox2.Text = "Contact";
            // 
            // numericUpDownTipContactDepth
            // 
            numericUpDownTipContactDepth.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            numericUpDownTipContactDepth.DecimalPlaces = 1;
            numericUpDownTipContactDepth.Location = new System.Drawing.Point(355, 98);
            numericUpDownTipContactDepth.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numericUpDownTipContactDepth.Minimum = new decimal(new int[] { 1, 0, 0, int.MinValue });
            numericUpDownTipContactDepth.Name = "numericUpDownTipContactDepth";
            numericUpDownTipContactDepth.Size = new System.Drawing.Size(85, 20);
            numericUpDownTipContactDepth.TabIndex = 91;
            numericUpDownTipContactDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            numericUpDownTipContactDepth.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label9
            // 
            label9.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(453, 101);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(29, 13);
            label9.TabIndex = 92;
            label9.Text = "mm";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(5, 99);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(88, 13);
            label10.TabIndex = 90;
            label10.Text = "Tip Contact Depth";
            // 
            // numericUpDownTipBeamDiameter
            // 
            numericUpDownTipBeamDiameter.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            numericUpDownTipBeamDiameter.DecimalPlaces = 1;
            numericUpDownTipBeamDiameter.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownTipBeamDiameter.Location = new System.Drawing.Point(355, 72);
            numericUpDownTipBeamDiameter.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            numericUpDownTipBeamDiameter.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownTipBeamDiameter.Name = "numericUpDownTipBeamDiameter";
            numericUpDownTipBeamDiameter.Size = new System.Drawing.Size(85, 20);
            numericUpDownTipBeamDiameter.TabIndex = 88;
            numericUpDownTipBeamDiameter.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            numericUpDownTipBeamDiameter.Value = new decimal(new int[] { 14, 0, 0, 65536 });
            // 
            // label17
            // 
            label17.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(453, 76);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(29, 13);
            label17.TabIndex = 89;
            label17.Text = "mm";
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(5, 74);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(91, 13);
            label18.TabIndex = 87;
            label18.Text = "Tip Beam Diameter";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(5, 154);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(89, 13);
            label12.TabIndex = 86;
            label12.Text = "Point Placement";
            // 
            // comboBoxPointPlacement
            // 
            comboBoxPointPlacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxPointPlacement.FormattingEnabled = true;
            comboBoxPointPlacement.Location = new System.Drawing.Point(183, 151);
            comboBoxPointPlacement.Name = "comboBoxPointPlacement";
            comboBoxPointPlacement.Size = new System.Drawing.Size(306, 21);
            comboBoxPointPlacement.TabIndex = 85;
            // 
            // label31
            // 
            label31.AutoSize = true;
            label31.Location = new System.Drawing.Point(453, 22);
            label31.Name = "label31";
            label31.Size = new System.Drawing.Size(21, 13);
            label31.TabIndex = 83;
            label31.Text = "%";
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Location = new System.Drawing.Point(453, 48);
            label26.Name = "label26";
            label26.Size = new System.Drawing.Size(29, 13);
            label26.TabIndex = 80;
            label26.Text = "mm";
            // 
            // label32
            // 
            label32.AutoSize = true;
            label32.Location = new System.Drawing.Point(453, 128);
            label32.Name = "label32";
            label32.Size = new System.Drawing.Size(17, 13);
            label32.TabIndex = 81;
            label32.Text = "°";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(6, 96);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(87, 13);
            label6.TabIndex = 97;
            label6.Text = "Point Sampling";
            // 
            // comboBoxPointSampling
            // 
            comboBoxPointSampling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBoxPointSampling.FormattingEnabled = true;
            comboBoxPointSampling.Location = new System.Drawing.Point(184, 93);
            comboBoxPointSampling.Name = "comboBoxPointSampling";
            comboBoxPointSampling.Size = new System.Drawing.Size(302, 21);
            comboBoxPointSampling.TabIndex = 96;
            // 
            // label51
            // 
            label51.AutoSize = true;
            label51.Location = new System.Drawing.Point(458, 68);
            label51.Name = "label51";
            label51.Size = new System.Drawing.Size(29, 13);
            label51.TabIndex = 95;
            label51.Text = "mm";
            // 
            // label49
            // 
            label49.AutoSize = true;
            label49.Location = new System.Drawing.Point(458, 44);
            label49.Name = "label49";
            label49.Size = new System.Drawing.Size(29, 13);
            label49.TabIndex = 92;
            label49.Text = "mm";
            // 
            // label47
            // 
            label47.AutoSize = true;
            label47.Location = new System.Drawing.Point(458, 19);
            label47.Name = "label47";
            label47.Size = new System.Drawing.Size(29, 13);
            label47.TabIndex = 89;
            label47.Text = "mm";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(label2);
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(numericUpDownPoleWidening);
            groupBox3.Controls.Add(label14);
            groupBox3.Controls.Add(comboBoxStructure);
            groupBox3.Controls.Add(numericUpDownDiameter);
            groupBox3.Controls.Add(label28);
            groupBox3.Controls.Add(label29);
            groupBox3.Location = new System.Drawing.Point(6, 195);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(497, 114);
            groupBox3.TabIndex = 6;
            groupBox3.TabStop = false;
            groupBox3.Text = "Structure";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(453, 52);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(29, 13);
            label2.TabIndex = 81;
            label2.Text = "mm";
            // 
            // label28
            // 
            label28.AutoSize = true;
            label28.Location = new System.Drawing.Point(453, 81);
            label28.Name = "label28";
            label28.Size = new System.Drawing.Size(16, 13);
            label28.TabIndex = 75;
            label28.Text = "%?";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(25, 67);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(55, 13);
            label5.TabIndex = 86;
            label5.Text = "across Z-Axis";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(25, 41);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(55, 13);
            label4.TabIndex = 85;
            label4.Text = "across X-Axis";
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(label13);
            groupBox4.Controls.Add(label15);
            groupBox4.Controls.Add(numericUpDownFootHeight);
            groupBox4.Controls.Add(checkBoxAddBasePlate);
            groupBox4.Controls.Add(checkBoxPlaceAboveBase);
            groupBox4.Controls.Add(numericUpDownPlaceAboveBaseAmount);
            groupBox4.Controls.Add(label23);
            groupBox4.Location = new System.Drawing.Point(5, 426);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(497, 105);
            groupBox4.TabIndex = 7;
            groupBox4.TabStop = false;
            groupBox4.Text = "Foot";
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(453, 54);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(29, 13);
            label13.TabIndex = 82;
            label13.Text = "mm";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(5, 53);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(59, 13);
            label15.TabIndex = 81;
            label15.Text = "Foot Height";
            // 
            // numericUpDownFootHeight
            // 
            numericUpDownFootHeight.DecimalPlaces = 1;
            numericUpDownFootHeight.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownFootHeight.Location = new System.Drawing.Point(355, 52);
            numericUpDownFootHeight.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            numericUpDownFootHeight.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownFootHeight.Name = "numericUpDownFootHeight";
            numericUpDownFootHeight.Size = new System.Drawing.Size(85, 20);
            numericUpDownFootHeight.TabIndex = 83;
            numericUpDownFootHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            numericUpDownFootHeight.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // checkBoxAddBasePlate
            // 
            checkBoxAddBasePlate.Checked = true;
            checkBoxAddBasePlate.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxAddBasePlate.Location = new System.Drawing.Point(5, 77);
            checkBoxAddBasePlate.Name = "checkBoxAddBasePlate";
            checkBoxAddBasePlate.Size = new System.Drawing.Size(218, 17);
            checkBoxAddBasePlate.TabIndex = 80;
            checkBoxAddBasePlate.Text = "Add Baseplate";
            checkBoxAddBasePlate.UseVisualStyleBackColor = true;
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(453, 27);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(29, 13);
            label23.TabIndex = 69;
            label23.Text = "mm";
            // 
            // label43
            // 
            label43.AutoSize = true;
            label43.Location = new System.Drawing.Point(25, 70);
            label43.Name = "label43";
            label43.Size = new System.Drawing.Size(103, 13);
            label43.TabIndex = 90;
            label43.Text = "Multiplier (Diameter)";
            // 
            // label42
            // 
            label42.AutoSize = true;
            label42.Location = new System.Drawing.Point(25, 45);
            label42.Name = "label42";
            label42.Size = new System.Drawing.Size(89, 13);
            label42.TabIndex = 89;
            label42.Text = "Multiplier (Width)";
            // 
            // label41
            // 
            label41.AutoSize = true;
            label41.Location = new System.Drawing.Point(458, 69);
            label41.Name = "label41";
            label41.Size = new System.Drawing.Size(29, 13);
            label41.TabIndex = 87;
            label41.Text = "mm";
            // 
            // numericUpDownDiameterFootBottom
            // 
            numericUpDownDiameterFootBottom.DecimalPlaces = 1;
            numericUpDownDiameterFootBottom.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownDiameterFootBottom.Location = new System.Drawing.Point(354, 68);
            numericUpDownDiameterFootBottom.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            numericUpDownDiameterFootBottom.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownDiameterFootBottom.Name = "numericUpDownDiameterFootBottom";
            numericUpDownDiameterFootBottom.Size = new System.Drawing.Size(97, 20);
            numericUpDownDiameterFootBottom.TabIndex = 88;
            numericUpDownDiameterFootBottom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            numericUpDownDiameterFootBottom.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label39
            // 
            label39.AutoSize = true;
            label39.Location = new System.Drawing.Point(458, 45);
            label39.Name = "label39";
            label39.Size = new System.Drawing.Size(29, 13);
            label39.TabIndex = 85;
            label39.Text = "mm";
            // 
            // numericUpDownDiameterFootTop
            // 
            numericUpDownDiameterFootTop.DecimalPlaces = 1;
            numericUpDownDiameterFootTop.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownDiameterFootTop.Location = new System.Drawing.Point(354, 43);
            numericUpDownDiameterFootTop.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            numericUpDownDiameterFootTop.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
            numericUpDownDiameterFootTop.Name = "numericUpDownDiameterFootTop";
            numericUpDownDiameterFootTop.Size = new System.Drawing.Size(97, 20);
            numericUpDownDiameterFootTop.TabIndex = 86;
            numericUpDownDiameterFootTop.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            numericUpDownDiameterFootTop.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // checkBoxUseAbsoluteFootsize
            // 
            checkBoxUseAbsoluteFootsize.Checked = true;
            checkBoxUseAbsoluteFootsize.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxUseAbsoluteFootsize.Location = new System.Drawing.Point(6, 20);
            checkBoxUseAbsoluteFootsize.Name = "checkBoxUseAbsoluteFootsize";
            checkBoxUseAbsoluteFootsize.Size = new System.Drawing.Size(218, 17);
            checkBoxUseAbsoluteFootsize.TabIndex = 84;
            checkBoxUseAbsoluteFootsize.Text = "Use Absolute Foot Dimensions";
            checkBoxUseAbsoluteFootsize.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(238, 687);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(140, 23);
            buttonCancel.TabIndex = 124;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Controls.Add(tabPage3);
            tabControl1.Location = new System.Drawing.Point(12, 118);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(517, 563);
            tabControl1.TabIndex = 126;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(groupBox2);
            tabPage1.Controls.Add(groupBox3);
            tabPage1.Controls.Add(groupBox7);
            tabPage1.Controls.Add(groupBox4);
            tabPage1.Location = new System.Drawing.Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new System.Windows.Forms.Padding(3);
            tabPage1.Size = new System.Drawing.Size(509, 537);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Main Settings";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(groupBox10);
            tabPage2.Controls.Add(groupBox9);
            tabPage2.Controls.Add(groupBox8);
            tabPage2.Controls.Add(groupBox6);
            tabPage2.Controls.Add(groupBox5);
            tabPage2.Location = new System.Drawing.Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new System.Windows.Forms.Padding(3);
            tabPage2.Size = new System.Drawing.Size(509, 537);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Advanced";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox9
            // 
            groupBox9.Controls.Add(label43);
            groupBox9.Controls.Add(numericUpDownDiameterFootTop);
            groupBox9.Controls.Add(label42);
            groupBox9.Controls.Add(checkBoxUseAbsoluteFootsize);
            groupBox9.Controls.Add(label41);
            groupBox9.Controls.Add(label39);
            groupBox9.Controls.Add(numericUpDownDiameterFootBottom);
            groupBox9.Location = new System.Drawing.Point(6, 338);
            groupBox9.Name = "groupBox9";
            groupBox9.Size = new System.Drawing.Size(497, 98);
            groupBox9.TabIndex = 3;
            groupBox9.TabStop = false;
            groupBox9.Text = "Foot";
            // 
            // groupBox8
            // 
            groupBox8.Controls.Add(checkBoxAddProps);
            groupBox8.Controls.Add(label37);
            groupBox8.Controls.Add(label36);
            groupBox8.Controls.Add(numericUpDownInternalSupportLower);
            groupBox8.Location = new System.Drawing.Point(6, 242);
            groupBox8.Name = "groupBox8";
            groupBox8.Size = new System.Drawing.Size(497, 90);
            groupBox8.TabIndex = 2;
            groupBox8.TabStop = false;
            groupBox8.Text = "Internal Elements";
            // 
            // groupBox6
            // 
            groupBox6.Controls.Add(label5);
            groupBox6.Controls.Add(checkBoxSegments);
            groupBox6.Controls.Add(label4);
            groupBox6.Controls.Add(numericUpDownSectionsX);
            groupBox6.Controls.Add(numericUpDownSectionsY);
            groupBox6.Location = new System.Drawing.Point(6, 140);
            groupBox6.Name = "groupBox6";
            groupBox6.Size = new System.Drawing.Size(497, 96);
            groupBox6.TabIndex = 1;
            groupBox6.TabStop = false;
            groupBox6.Text = "Structure";
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(label6);
            groupBox5.Controls.Add(label50);
            groupBox5.Controls.Add(comboBoxPointSampling);
            groupBox5.Controls.Add(checkBoxCreaseOffset);
            groupBox5.Controls.Add(numericUpDownTopBeamLength);
            groupBox5.Controls.Add(label47);
            groupBox5.Controls.Add(label51);
            groupBox5.Controls.Add(numericUpDownCreaseOffset);
            groupBox5.Controls.Add(label48);
            groupBox5.Controls.Add(numericUpDownTopJointMultiplier);
            groupBox5.Controls.Add(label49);
            groupBox5.Location = new System.Drawing.Point(6, 6);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new System.Drawing.Size(497, 128);
            groupBox5.TabIndex = 0;
            groupBox5.TabStop = false;
            groupBox5.Text = "Contact";
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(fListViewManualSupports);
            tabPage3.Controls.Add(buttonEditManualSupport);
            tabPage3.Location = new System.Drawing.Point(4, 22);
            tabPage3.Name = "tabPage3";
            tabPage3.Padding = new System.Windows.Forms.Padding(3);
            tabPage3.Size = new System.Drawing.Size(509, 537);
            tabPage3.TabIndex = 2;
            tabPage3.Text = "Manual Support";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // fListViewManualSupports
            // 
            fListViewManualSupports.Font = new Font("Microsoft Sans Serif", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            fListViewManualSupports.Location = new System.Drawing.Point(5, 35);
            fListViewManualSupports.Name = "fListViewManualSupports";
            fListViewManualSupports.Size = new System.Drawing.Size(498, 476);
            fListViewManualSupports.TabIndex = 23;
            fListViewManualSupports.UseCompatibleStateImageBehavior = false;
            // 
            // SupportProfileView
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(541, 721);
            Controls.Add(tabControl1);
            Controls.Add(buttonCancel);
            Controls.Add(pictureBoxProfileImage);
            Controls.Add(groupBox1);
            Controls.Add(buttonSave);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SupportProfileView";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Profile";
            ((System.ComponentModel.ISupportInitialize)numericUpDownDensity).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTipDiameter).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownCriticalAngle).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTopBeamLength).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTopJointMultiplier).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownCreaseOffset).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownPoleWidening).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDiameter).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownSectionsY).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownSectionsX).EndInit();
            groupBox7.ResumeLayout(false);
            groupBox7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownInternalFeetCount).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownPlaceAboveBaseAmount).EndInit();
            groupBox10.ResumeLayout(false);
            groupBox10.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownIgnoreCreases).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownIgnoreSurfaces).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownInternalSupportLower).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBoxProfileImage).EndInit();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTipContactDepth).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownTipBeamDiameter).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDownFootHeight).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDiameterFootBottom).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDownDiameterFootTop).EndInit();
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            groupBox9.ResumeLayout(false);
            groupBox9.PerformLayout();
            groupBox8.ResumeLayout(false);
            groupBox8.PerformLayout();
            groupBox6.ResumeLayout(false);
            groupBox6.PerformLayout();
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            tabPage3.ResumeLayout(false);
            ResumeLayout(false);
        }


        /// <summary>
        /// Shows the form modelessly, so the call returns immediately.
        /// </summary>
        void IPrintProfileHost.Show()
        {
            Show();
        }

        /// <summary>
        /// Hide closes the form rather than hiding it. A form opened with Show is disposed on
        /// Close, so a new instance is needed to show it again.
        /// </summary>
        void IPrintProfileHost.Hide()
        {
            Close();
        }

        /// <summary>
        /// Reports open as long as the window handle exists. After Close destroys the handle this
        /// returns false.
        /// </summary>
        bool IPrintProfileHost.IsOpen()
        {
            return IsHandleCreated;
        }

        /// <summary>
        /// Explicit implementation that forwards to Control.IsDisposed, because the interface
        /// method shares that property's name.
        /// </summary>
        bool IPrintProfileHost.IsDisposed()
        {
            return IsDisposed;
        }

        #endregion

        #endregion


        #region Properties, Getter and Setter

        /// <summary>
        /// Reads and writes the name text box directly, without trimming or validation.
        /// </summary>
        public string SName
        {
            get => textBoxName.Text;
            set => textBoxName.Text = value;
        }

        /// <summary>
        /// Write-only. Each assignment converts the SkiaSharp bitmap into a new System.Drawing
        /// image for the 100x100 picture box.
        /// </summary>
        public SKBitmap Image
        {
            set => pictureBoxProfileImage.Image = value.ToImage();
        }


        /// <summary>
        /// Float settings read the control's decimal Value and cast it to float, so a value such as
        /// 0.05 comes back as the nearest float. Writes go through PutValue. The designer limits
        /// density to 5–175 (%), with 100 as the starting value.
        /// </summary>
        public float Density
        {
            get => (float)numericUpDownDensity.Value;
            set => numericUpDownDensity.PutValue(value);
        }
        /// <summary>
        /// The designer sets two decimal places, steps of 0.05 and a range of 0.01–20 mm.
        /// </summary>
        public float TipDiameter
        {
            get => (float)numericUpDownTipDiameter.Value;
            set => numericUpDownTipDiameter.PutValue(value);
        }
        public float TipBeamDiameter
        {
            get => (float)numericUpDownTipBeamDiameter.Value;
            set => numericUpDownTipBeamDiameter.PutValue(value);
        }
        /// <summary>
        /// The designer minimum is -1 (the decimal's sign flag is set), so negative contact depths
        /// are accepted, up to a maximum of 10 mm.
        /// </summary>
        public float TipContactDepth
        {
            get => (float)numericUpDownTipContactDepth.Value;
            set => numericUpDownTipContactDepth.PutValue(value);
        }
        /// <summary>
        /// Limited to 0–90 degrees with one decimal, starting at 30.
        /// </summary>
        public float CriticalAngle
        {
            get => (float)numericUpDownCriticalAngle.Value;
            set => numericUpDownCriticalAngle.PutValue(value);
        }
        /// <summary>
        /// The getter unboxes SelectedValue, so it relies on a selection that the setter
        /// establishes. Reading before any set has nothing selected to cast.
        /// </summary>
        public PointPlacement PointPlacement
        {
            get => (PointPlacement)comboBoxPointPlacement.SelectedValue;
            set
            {
                // The enum items are loaded only while the list is empty, so repeated sets reuse
                // the same items instead of adding duplicates.
                if (comboBoxPointPlacement.Items.Count == 0)
                    comboBoxPointPlacement.InitializeEnum<PointPlacement>();

                comboBoxPointPlacement.SelectedValue = value;
            }
        }



        /// <summary>
        /// Same lazy enum fill as PointPlacement, here over the structure types.
        /// </summary>
        public SupportStructureType SupportStructureType
        {
            get => (SupportStructureType)comboBoxStructure.SelectedValue;
            set
            {
                if (comboBoxStructure.Items.Count == 0)
                    comboBoxStructure.InitializeEnum<SupportStructureType>();
                comboBoxStructure.SelectedValue = value;
            }
        }
        public float Diameter
        {
            get => (float)numericUpDownDiameter.Value;
            set => numericUpDownDiameter.PutValue(value);
        }
        /// <summary>
        /// Limited by the designer to 1.0–10 with steps of 0.1.
        /// </summary>
        public float DiameterWideningFactor
        {
            get => (float)numericUpDownPoleWidening.Value;
            set => numericUpDownPoleWidening.PutValue(value);
        }

        /// <summary>
        /// Checkbox-backed flags read and write Checked directly. Setting one to a different value
        /// raises the control's CheckedChanged, and with it any handler subscribed through the
        /// forwarding events above.
        /// </summary>
        public bool InternalSupports
        {
            get => checkBoxInternalSupports.Checked;
            set => checkBoxInternalSupports.Checked = value;
        }
        /// <summary>
        /// Changing this raises PlaceAboveBaseChanged, because that event is wired to the same
        /// checkbox.
        /// </summary>
        public bool PlaceAboveBase
        {
            get => checkBoxPlaceAboveBase.Checked;
            set => checkBoxPlaceAboveBase.Checked = value;
        }

        public float PlaceAboveBaseAmount
        {
            get => (float)numericUpDownPlaceAboveBaseAmount.Value;
            set => numericUpDownPlaceAboveBaseAmount.PutValue(value);
        }

        public float FootHeight
        {
            get => (float)numericUpDownFootHeight.Value;
            set => numericUpDownFootHeight.PutValue(value);
        }

        public bool FootAddBaseplate
        {
            get => checkBoxAddBasePlate.Checked;
            set => checkBoxAddBasePlate.Checked = value;
        }

        /// <summary>
        /// Changing this raises CreaseOffsetChanged, the same checkbox event that is forwarded
        /// above.
        /// </summary>
        public bool CreaseOffset
        {
            get => checkBoxCreaseOffset.Checked;
            set => checkBoxCreaseOffset.Checked = value;
        }

        public float CreaseOffsetAmount
        {
            get => (float)numericUpDownCreaseOffset.Value;
            set => numericUpDownCreaseOffset.PutValue(value);
        }

        public float TopBeamLength
        {
            get => (float)numericUpDownTopBeamLength.Value;
            set => numericUpDownTopBeamLength.PutValue(value);
        }

        /// <summary>
        /// Same lazy enum fill as PointPlacement, here over the sampling modes.
        /// </summary>
        public PointSampling PointSampling
        {
            get => (PointSampling)comboBoxPointSampling.SelectedValue;
            set
            {
                if (comboBoxPointSampling.Items.Count == 0)
                    comboBoxPointSampling.InitializeEnum<PointSampling>();
                comboBoxPointSampling.SelectedValue = value;
            }
        }

        public bool StructureSegments
        {
            get => checkBoxSegments.Checked;
            set => checkBoxSegments.Checked = value;
        }
        /// <summary>
        /// Integer settings cast the decimal Value to int, which truncates. These controls show no
        /// decimal places, so the value is already whole. The range is 1–1000.
        /// </summary>
        public int StructureSegmentsX
        {
            get => (int)numericUpDownSectionsX.Value;
            set => numericUpDownSectionsX.PutValue((decimal)value);
        }
        public int StructureSegmentsY
        {
            get => (int)numericUpDownSectionsY.Value;
            set => numericUpDownSectionsY.PutValue((decimal)value);
        }

        /// <summary>
        /// The designer allows 1–4 feet.
        /// </summary>
        public int InternalSupportFeetCount
        {
            get => (int)numericUpDownInternalFeetCount.Value;
            set => numericUpDownInternalFeetCount.PutValue((decimal)value);
        }
        public float InternalSupportsLowerBorder
        {
            get => (float)numericUpDownInternalSupportLower.Value;
            set => numericUpDownInternalSupportLower.PutValue(value);
        }

        public bool InternalSupportsLowerBorderProps
        {
            get => checkBoxAddProps.Checked;
            set => checkBoxAddProps.Checked = value;
        }

        /// <summary>
        /// Changing this raises AbsoluteFootSizeChanged, which is forwarded from this checkbox.
        /// </summary>
        public bool FootAbsoluteFootSizes
        {
            get => checkBoxUseAbsoluteFootsize.Checked;
            set => checkBoxUseAbsoluteFootsize.Checked = value;
        }

        /// <summary>
        /// Limited to 0.1–25 with steps of 0.1. FootDiameterBottom uses the same limits.
        /// </summary>
        public float FootDiameterTop
        {
            get => (float)numericUpDownDiameterFootTop.Value;
            set => numericUpDownDiameterFootTop.PutValue(value);
        }
        public float FootDiameterBottom
        {
            get => (float)numericUpDownDiameterFootBottom.Value;
            set => numericUpDownDiameterFootBottom.PutValue(value);
        }

        /// <summary>
        /// Changing this raises IgnoreSmallCreasesChanged. IgnoreSmallSurfaces below does the same
        /// for its own checkbox and event.
        /// </summary>
        public bool IgnoreSmallCreases
        {
            get => checkBoxIgnoreSmallCreases.Checked;
            set => checkBoxIgnoreSmallCreases.Checked = value;
        }
        public float IgnoreSmallCreasesAmount
        {
            get => (float)numericUpDownIgnoreCreases.Value;
            set => numericUpDownIgnoreCreases.PutValue(value);
        }
        public bool IgnoreSmallSurfaces
        {
            get => checkBoxIgnoreSmallSurfaces.Checked;
            set => checkBoxIgnoreSmallSurfaces.Checked = value;
        }
        public float IgnoreSmallSurfacesAmount
        {
            get => (float)numericUpDownIgnoreSurfaces.Value;
            set => numericUpDownIgnoreSurfaces.PutValue(value);
        }



        /// <summary>
        /// Write-only switch for the amount input alone. The checkbox stays enabled so it can
        /// always be toggled back, and the CreaseOffset value can be passed straight in here.
        /// </summary>
        public bool CreaseOffsetEnabled
        {
            set => numericUpDownCreaseOffset.Enabled = value;
        }
        /// <summary>
        /// Enables or disables both segment counts together, so X and Y never differ in enabled
        /// state.
        /// </summary>
        public bool SegmentsEnabled
        {
            set
            {
                numericUpDownSectionsX.Enabled = value;
                numericUpDownSectionsY.Enabled = value;
            }
        }
        /// <summary>
        /// Switches the top and bottom foot diameter inputs as a pair.
        /// </summary>
        public bool AbsoluteFootSizeEnabled
        {
            set
            {
                numericUpDownDiameterFootBottom.Enabled = value;
                numericUpDownDiameterFootTop.Enabled = value;
            }
        }
        public bool PlaceAboveBaseEnabled
        {
            set => numericUpDownPlaceAboveBaseAmount.Enabled = value;
        }
        public bool SmallCreasesEnabled
        {
            set => numericUpDownIgnoreCreases.Enabled = value;
        }
        public bool SmallSurfacesEnabled
        {
            set => numericUpDownIgnoreSurfaces.Enabled = value;
        }

        /// <summary>
        /// Toggles only the edit button. The list keeps working either way, so selection events
        /// still fire.
        /// </summary>
        public bool ButtonManualSupportEditEnabled
        {
            set => buttonEditManualSupport.Enabled = value;
        }

        /// <summary>
        /// Builds a new list on every read; an empty selection gives an empty list. Cast throws
        /// InvalidCastException if any selected object is not an FAttachedObjectSettings.
        /// </summary>
        public List<FAttachedObjectSettings> SelectedManualSupport => fListViewManualSupports.GetSelectedObjects().Cast<FAttachedObjectSettings>().ToList();

        #endregion
    }
}
