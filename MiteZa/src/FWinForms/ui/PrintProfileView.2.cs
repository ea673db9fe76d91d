/*
 * Exposes the print profile's settings as properties backed directly by form controls. Getters
 * read numeric spinners, checkboxes and text boxes, converting their decimal values to int or
 * float. Setters write values back through SetValue, label text, or images converted from
 * SkiaSharp bitmaps. The Section properties show or hide whole group boxes and store the same flag
 * in each box's Tag. TwoStageChanged passes handlers straight to the two-stage checkbox, so
 * subscribers hear each toggle of that box.
 */
using MiteZa.fui.Configuration.Dialogs.PrintProfile;
using SkiaSharp;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FWinForms.ui
{
    public partial class PrintProfileView : ViewBase, IPrintProfileView, IPrintProfileSettings, IPrintProfileHost
    {
        /// <summary>
        /// Casting the spinner's decimal to int truncates toward zero, so a shown 2.7 reads back as
        /// 2; the setter widens the int to decimal before passing it on.
        /// </summary>
        public int RestTimeBeforeLift { get => (int)numericUpDownRestTimeBeforeLift.Value; set => numericUpDownRestTimeBeforeLift.SetValue((decimal)value); }
        public int RestTimeBeforeLiftBottom { get => (int)numericUpDownRestTimeBeforeLiftBottom.Value; set => numericUpDownRestTimeBeforeLiftBottom.SetValue((decimal)value); }
        public int RestTimeAfterLift { get => (int)numericUpDownRestTimeAfterLift.Value; set => numericUpDownRestTimeAfterLift.SetValue((decimal)value);  }
        public int RestTimeAfterLiftBottom { get => (int)numericUpDownRestTimeAfterLiftBottom.Value; set => numericUpDownRestTimeAfterLiftBottom.SetValue((decimal)value); }
        public int TransitionLayers { get => (int)numericUpDownTransitionLayers.Value; set => numericUpDownTransitionLayers.SetValue((decimal)value); }
        public int ExposureTime { get => (int)numericUpDownExposureTime.Value; set => numericUpDownExposureTime.SetValue((decimal)value); }
        public int ExposureTimeBottom { get => (int)numericUpDownExposureTimeBottom.Value; set => numericUpDownExposureTimeBottom.SetValue((decimal)value); }
        public bool TwoStageLifting { get => checkBoxTwoStageMovement.Checked; set => checkBoxTwoStageMovement.Checked = value; }
        /// <summary>
        /// Write-only: one flag shows or hides every second-stage lift distance, lift and retract
        /// speed spinner, plus two labels. The first control is assigned on its own line and the
        /// rest through one chained assignment, so they all end up with the same value.
        /// </summary>
        public bool TwoStageLiftingVisible { set { numericUpDownZLiftDistance2.Visible = value; 
                numericUpDownZLiftDistance3.Visible = numericUpDownZLiftDistance4.Visible =
                numericUpDownZLiftDistanceBottom2.Visible = numericUpDownZLiftDistanceBottom3.Visible = 
                numericUpDownZLiftDistanceBottom4.Visible = numericUpDownZLiftSpeed2.Visible = 
                numericUpDownZRetractSpeed2.Visible = numericUpDownZLiftSpeedbottom2.Visible = 
                numericUpDownZRetractSpeedBottom2.Visible = label43.Visible = label44.Visible = value; } }
        /// <summary>
        /// Handlers are added to and removed from the checkbox's CheckedChanged without any
        /// delegate field here. Each handler therefore runs with the checkbox as sender whenever
        /// Checked changes, including when the TwoStageLifting setter assigns a different value.
        /// </summary>
        public event EventHandler TwoStageChanged { add => checkBoxTwoStageMovement.CheckedChanged += value; remove => checkBoxTwoStageMovement.CheckedChanged -= value; }
        /// <summary>
        /// Write-only: each assignment converts the SkiaSharp bitmap with ToBitmap and replaces the
        /// picture box image, so the view cannot hand the image back.
        /// </summary>
        public SKBitmap DescImageBottomLayers { set => pictureBoxBottomLayers.Image = value.ToBitmap(); }
        public SKBitmap DescImageNormalLayers { set => pictureBoxNormalLayers.Image = value.ToBitmap(); }
        /// <summary>
        /// The shrinkage hints only overwrite label text, and nothing reads them back through these
        /// properties.
        /// </summary>
        public string HintShrinkagePctX { set => labelXpct.Text = value; }
        public string HintShrinkagePctY { set => labelYpct.Text = value; }
        public string HintShrinkagePctZ { set => labelZpct.Text = value; }
        public string HintSlaSpeedBottom { set => label82.Text = value; }
        public string HintSlaSpeedLayers { set => label83.Text = value; }
        public string HintSlaspeedTravel { set => label84.Text = value; }
        public string HintSlaWallThicknessPreview { set => labelSlaNrOfWalls.Text = value; }
        /// <summary>
        /// Every image property below follows the same path: SKBitmap in, ToBitmap, then the
        /// matching picture box's Image.
        /// </summary>
        public SKBitmap Image { set => pictureBoxProfileImage.Image = value.ToBitmap(); }
        public SKBitmap ImageAntiAliasing { set => pictureBoxAntiAliasing.Image = value.ToBitmap(); }
        public SKBitmap ImageCurveReduction { set => pictureBoxCurveReduction.Image = value.ToBitmap(); }
        public SKBitmap ImagePixelDimming { set => pictureBoxPixelDimming.Image = value.ToBitmap(); }
        public SKBitmap ImageShrinkage { set => pictureBoxXYZShrinkage.Image = value.ToBitmap(); }
        public SKBitmap ImageXYOffset { set => pictureBoxXYOffset.Image = value.ToBitmap(); }
        public SKBitmap ImageZBleed { set => pictureBoxZBleed.Image = value.ToBitmap(); }
        /// <summary>
        /// The decimal is narrowed to float, which keeps only about seven significant digits.
        /// Unlike the int properties, the setter passes the float to SetValue without casting it to
        /// decimal.
        /// </summary>
        public float LayerThickness { get => (float)numericUpDownLayerheight.Value; set => numericUpDownLayerheight.SetValue(value); }
        public float PixelDimmingPct { get => (float)numericUpDownPercentageDimming.Value; set => numericUpDownPercentageDimming.SetValue(value); }
        public int PixelDimmingSkipBottomLayers { get => (int)numericUpDownPixelDimmingSkipBottomLayers.Value; set => numericUpDownPixelDimmingSkipBottomLayers.SetValue((decimal)value); }
        public float PixelDimmingWallThickness { get => (float)numericUpDownPixelDimmingWallThickness.Value; set => numericUpDownPixelDimmingWallThickness.SetValue(value); }
        public string PName { get => textBoxName.Text; set => textBoxName.Text = value; }
        /// <summary>
        /// Tag holds the requested visibility as a boxed bool. In WinForms the Visible getter
        /// returns false while a parent is hidden, so Tag is the only copy of what was asked for.
        /// </summary>
        public bool SectionAntiAlisingVisible { set {groupBoxAntiAliasing.Visible = value; groupBoxAntiAliasing.Tag = value; } }
        public bool SectionLayerThickness { set { groupBoxLayerTickness.Visible = value; groupBoxLayerTickness.Tag = value; } }
        public bool SectionAdaptiveLayerThickness { set { groupBoxAdaptiveLayerT.Visible = value; groupBoxAdaptiveLayerT.Tag = value; } }
        public bool SectionOtherPrintParameters { set { groupBoxOtherParameters.Visible = value; groupBoxOtherParameters.Tag = value; } }
        public bool SectionAntiAliasing3D { set { groupBoxAa3d.Visible = value; groupBoxAa3d.Tag = value; } }
        public bool SectionCurveReductionVisible { set { groupBoxCurveReduction.Visible = value; groupBoxCurveReduction.Tag = value; } }
        /// <summary>
        /// Tag is set before Visible here, the reverse of its neighbours; both end up with the same
        /// value either way.
        /// </summary>
        public bool SectionCustomVisible { set { groupBoxCustomSettings.Tag = value; groupBoxCustomSettings.Visible = value; } }
        /// <summary>
        /// One flag drives three group boxes, the normal layer, bottom layer and setup boxes, in
        /// both Tag and Visible.
        /// </summary>
        public bool SectionDLPVisible { set { groupBoxNormalLayers.Tag = groupBoxBottomLayers.Tag = groupBoxSetup.Tag = value; groupBoxNormalLayers.Visible = groupBoxBottomLayers.Visible = groupBoxSetup.Visible = value; } }
        public bool SectionPixeldimmingVisible { set { groupBoxPixelDimming.Visible = value; groupBoxPixelDimming.Tag = value; } }
        public bool SectionShrinkageVisible { set { groupBoxShrinkage.Visible = value; groupBoxShrinkage.Tag = value; } }
        /// <summary>
        /// Like the DLP section, one flag covers all three SLA group boxes.
        /// </summary>
        public bool SectionSLAVisible { set { groupBoxSLA1.Tag = groupBoxSLA2.Tag = groupBoxSLA3.Tag = value; groupBoxSLA1.Visible = groupBoxSLA2.Visible = groupBoxSLA3.Visible = value; } }
        public bool SectionXYOffsetVisible { set { groupBoxXYOffset.Visible = value; groupBoxXYOffset.Tag = value; } }
        public bool SectionZBleedVisible { set { groupBoxZBleed.Visible = value; groupBoxZBleed.Tag = value; } }
        /// <summary>
        /// The only read/write checkbox setting besides two-stage lifting; the shrinkage scale
        /// spinners below convert decimal to float the same way LayerThickness does.
        /// </summary>
        public bool ShrinkageScaleCorrection { get => checkBoxShrinkageCorrection.Checked; set => checkBoxShrinkageCorrection.Checked = value; }
        public float ShrinkageScaleX { get => (float)numericUpDownShrinkageX.Value; set => numericUpDownShrinkageX.SetValue(value);  }
        public float ShrinkageScaleY { get => (float)numericUpDownShrinkageY.Value; set => numericUpDownShrinkageY.SetValue(value); }
    }
}
