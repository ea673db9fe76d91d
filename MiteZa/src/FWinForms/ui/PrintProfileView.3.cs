/*
 * Exposes print-profile settings as typed properties that read and write WinForms controls
 * directly, and as events that forward to those controls' change and click notifications. Each
 * getter converts a control's decimal Value or Checked state to float, int or bool, and each
 * setter pushes the value back through SetValueDecimal, SetValueInteger or Checked, so the
 * controls hold the state and this part of the class keeps no copy. Event accessors attach the
 * caller's handler to one or more controls, so a presenter can react to groups of related edits
 * without knowing the control names. Handlers receive the originating control as sender, not the
 * view.
 */
using System;
using System.Windows.Forms;
using SyleLia;
using MiteZa.fui.Configuration.Dialogs.PrintProfile;
using MiteZa.fui.Configuration.Dialogs;
using MiteZa.fui;

namespace FWinForms.ui
{
    public partial class PrintProfileView : ViewBase, IPrintProfileView, IPrintProfileSettings, IPrintProfileHost
    {

        /// <summary>
        /// Casting the control's decimal Value to float can lose digits beyond float precision; for
        /// example, a decimal 0.1 reads back as the nearest float, about 0.100000001.
        /// </summary>
        public float ShrinkageScaleZ { get => (float)numericUpDownShrinkageZ.Value; set => numericUpDownShrinkageZ.SetValueDecimal(value); }

        /// <summary>
        /// Checkbox-backed flags use Checked directly, so assigning a different value raises that
        /// checkbox's CheckedChanged just as a user click would.
        /// </summary>
        public bool SLACornerSmoothing { get => checkBoxSLASmoothCorners.Checked; set => checkBoxSLASmoothCorners.Checked = value; }
		public bool SLAHatchSmoothing { get => checkBoxSLASmoothHatches.Checked; set => checkBoxSLASmoothHatches.Checked = value; }
		public float SLAInfillPct { get => (float)numericUpDownSLAInfillpct.Value; set => numericUpDownSLAInfillpct.SetValueDecimal(value); }
		public float SLAInfillPctTopBottomSkin { get => (float)numericUpDownSLAInfillTopBottomPct.Value; set => numericUpDownSLAInfillTopBottomPct.SetValueDecimal(value); }
		/// <summary>
		/// The int cast on a decimal truncates toward zero, so a Value of 2.7 would read as 2;
		/// unlike its float neighbours, the setter goes through SetValueInteger.
		/// </summary>
		public int SLANrOfBottomLayers { get => (int)numericUpDownSLABottomLayers.Value; set => numericUpDownSLABottomLayers.SetValueInteger(value); }
		public float SLASpeedBottom { get => (float)numericUpDownSLASpeedbottom.Value; set => numericUpDownSLASpeedbottom.SetValueDecimal(value); }
		public float SLASpeedNormal { get => (float)numericUpDownSLASpeednormal.Value; set => numericUpDownSLASpeednormal.SetValueDecimal(value); }
        /// <summary>
        /// Each adaptive bound reads its own control independently, and no relation between the min
        /// and max values is checked here.
        /// </summary>
        public float SLASpeedAdaptiveLayersMin { get => (float)numericUpDownSLAAdaptiveMin.Value; set => numericUpDownSLAAdaptiveMin.SetValueDecimal(value); }
        public float SLASpeedAdaptiveLayersMax { get => (float)numericUpDownSLAAdaptiveMax.Value; set => numericUpDownSLAAdaptiveMax.SetValueDecimal(value); }

        public float SLASpeedTravel { get => (float)numericUpDownSLASpeedTravel.Value; set => numericUpDownSLASpeedTravel.SetValueDecimal(value); }
		public float SLASpotSize { get => (float)numericUpDownSLASpotsize.Value; set => numericUpDownSLASpotsize.SetValueDecimal(value); }
		public float SLAWallOverlap { get => (float)numericUpDownSLAWallOverlap.Value; set => numericUpDownSLAWallOverlap.SetValueDecimal(value); }
		public float SLAWallThickness { get => (float)numericUpDownSLAWallthickness.Value; set => numericUpDownSLAWallthickness.SetValueDecimal(value); }

        /// <summary>
        /// None of these three compensation controls is wired into any event in this part of the
        /// class, so editing them raises none of the grouped notifications below.
        /// </summary>
        public float XYCompensation { get => (float)numericUpDownXYOffset.Value; set => numericUpDownXYOffset.SetValueDecimal(value); }
        public float XYCompensationBottom { get => (float)numericUpDownXYOffsetBottom.Value; set => numericUpDownXYOffsetBottom.SetValueDecimal(value); }
        public bool XYCompensationSkipSupports { get => checkBoxXYCompensationSkipSupports.Checked; set => checkBoxXYCompensationSkipSupports.Checked = value; }

        public float ZBleedCorrection { get => (float)numericUpDownZBleed.Value; set => numericUpDownZBleed.SetValueDecimal(value); }
        public bool ZBleedIgnoreBottom { get => checkBoxZBleedIgnoreVerticesOnBuildPlatform.Checked; set => checkBoxZBleedIgnoreVerticesOnBuildPlatform.Checked = value; }

        /// <summary>
        /// Numbered controls map by suffix: 2 is Fast, 3 is RetractSlow and 4 is RetractFast, and a
        /// Bottom infix marks the bottom-layer variant, giving eight distance properties in all.
        /// </summary>
        public float ZLiftDistance { get => (float)numericUpDownZLiftDistance.Value; set => numericUpDownZLiftDistance.SetValueDecimal(value); }
        public float ZLiftDistanceFast { get => (float)numericUpDownZLiftDistance2.Value; set => numericUpDownZLiftDistance2.SetValueDecimal(value); }
        public float ZLiftDistanceRetractSlow { get => (float)numericUpDownZLiftDistance3.Value; set => numericUpDownZLiftDistance3.SetValueDecimal(value); }
        public float ZLiftDistanceRetractFast { get => (float)numericUpDownZLiftDistance4.Value; set => numericUpDownZLiftDistance4.SetValueDecimal(value); }
        public float ZLiftDistanceBottom { get => (float)numericUpDownZLiftDistanceBottom.Value; set => numericUpDownZLiftDistanceBottom.SetValueDecimal(value); }
        public float ZLiftDistanceFastBottom { get => (float)numericUpDownZLiftDistanceBottom2.Value; set => numericUpDownZLiftDistanceBottom2.SetValueDecimal(value); }
        public float ZLiftDistanceRetractSlowBottom { get => (float)numericUpDownZLiftDistanceBottom3.Value; set => numericUpDownZLiftDistanceBottom3.SetValueDecimal(value); }
        public float ZLiftDistanceRetractFastBottom { get => (float)numericUpDownZLiftDistanceBottom4.Value; set => numericUpDownZLiftDistanceBottom4.SetValueDecimal(value); }

        /// <summary>
        /// Lift speeds use the numericUpDownZLiftSpeed controls and retract speeds use
        /// numericUpDownZRetractSpeed; in both, a 2 suffix is the Fast variant and Bottom marks
        /// bottom layers.
        /// </summary>
        public float ZLiftSpeed { get => (float)numericUpDownZLiftSpeed.Value; set => numericUpDownZLiftSpeed.SetValueDecimal(value); }
        public float ZLiftSpeedFast { get => (float)numericUpDownZLiftSpeed2.Value; set => numericUpDownZLiftSpeed2.SetValueDecimal(value); }
        public float ZLiftSpeedBottom { get => (float)numericUpDownZLiftSpeedbottom.Value; set => numericUpDownZLiftSpeedbottom.SetValueDecimal(value); }
        public float ZLiftSpeedFastBottom { get => (float)numericUpDownZLiftSpeedbottom2.Value; set => numericUpDownZLiftSpeedbottom2.SetValueDecimal(value); }
        public float ZLiftSpeedRetract { get => (float)numericUpDownZRetractSpeed.Value; set => numericUpDownZRetractSpeed.SetValueDecimal(value); }
        public float ZLiftSpeedRetractFast { get => (float)numericUpDownZRetractSpeed2.Value; set => numericUpDownZRetractSpeed2.SetValueDecimal(value); }
        public float ZLiftSpeedRetractBottom { get => (float)numericUpDownZRetractSpeedBottom.Value; set => numericUpDownZRetractSpeedBottom.SetValueDecimal(value); }
        public float ZLiftSpeedRetractFastBottom { get => (float)numericUpDownZRetractSpeedBottom2.Value; set => numericUpDownZRetractSpeedBottom2.SetValueDecimal(value); }

        /// <summary>
        /// One subscription attaches the handler to 14 controls: all eight lift and retract speeds
        /// plus the six distances numbered plain, 2 and 4. The retract-slow distance controls
        /// (suffix 3) are not in the list, so changing ZLiftDistanceRetractSlow or its bottom
        /// counterpart does not raise this event.
        /// </summary>
        public event EventHandler DLPSpeedDistanceChanged { 
            add {
                numericUpDownZLiftDistance.ValueChanged += value;
                numericUpDownZLiftDistance2.ValueChanged += value;
                numericUpDownZLiftDistance4.ValueChanged += value;
                numericUpDownZLiftDistanceBottom.ValueChanged += value;
                numericUpDownZLiftDistanceBottom2.ValueChanged += value;
                numericUpDownZLiftDistanceBottom4.ValueChanged += value;
                numericUpDownZLiftSpeed.ValueChanged += value;
                numericUpDownZLiftSpeed2.ValueChanged += value;
                numericUpDownZLiftSpeedbottom.ValueChanged += value;
                numericUpDownZLiftSpeedbottom2.ValueChanged += value;
                numericUpDownZRetractSpeed.ValueChanged += value;
                numericUpDownZRetractSpeed2.ValueChanged += value;
                numericUpDownZRetractSpeedBottom.ValueChanged += value;
                numericUpDownZRetractSpeedBottom2.ValueChanged += value;
            } 
            // Removal mirrors add control for control; if a control appears in only one accessor,
            // the handler either never fires for it or stays attached after unsubscribing.
            remove {
                numericUpDownZLiftDistance.ValueChanged -= value;
                numericUpDownZLiftDistance2.ValueChanged -= value;
                numericUpDownZLiftDistance4.ValueChanged -= value;
                numericUpDownZLiftDistanceBottom.ValueChanged -= value;
                numericUpDownZLiftDistanceBottom2.ValueChanged -= value;
                numericUpDownZLiftDistanceBottom4.ValueChanged -= value;
                numericUpDownZLiftSpeed.ValueChanged -= value;
                numericUpDownZLiftSpeed2.ValueChanged -= value;
                numericUpDownZLiftSpeedbottom.ValueChanged -= value;
                numericUpDownZLiftSpeedbottom2.ValueChanged -= value;
                numericUpDownZRetractSpeed.ValueChanged -= value;
                numericUpDownZRetractSpeed2.ValueChanged -= value;
                numericUpDownZRetractSpeedBottom.ValueChanged -= value;
                numericUpDownZRetractSpeedBottom2.ValueChanged -= value;
            } 
        }

        /// <summary>
        /// Single-control events forward add and remove straight to the control, so the sender a
        /// handler sees is that button, combo box, numeric box or panel.
        /// </summary>
        public event EventHandler ButtonCalculateExposureClick { add => buttonCalculateExposure.Click += value; remove => buttonCalculateExposure.Click -= value; }
        /// <summary>
        /// SelectedIndexChanged also fires when the index is set from code, not only on user
        /// selection.
        /// </summary>
        public event EventHandler AntiAliasingChanged { add => comboBoxAntiAliasing.SelectedIndexChanged += value; remove => comboBoxAntiAliasing.SelectedIndexChanged -= value; }
        public event EventHandler CurveReductionChanged { add => numericUpDownCurveReduction.ValueChanged += value; remove => numericUpDownCurveReduction.ValueChanged -= value; }
        public event EventHandler LayerThicknessChanged { add => numericUpDownLayerheight.ValueChanged += value; remove => numericUpDownLayerheight.ValueChanged -= value; }
        public event EventHandler PanelColorClick { add => panelColor.Click += value; remove => panelColor.Click -= value; }
        /// <summary>
        /// A handler subscribed once runs when either dimming control changes; subscribing the same
        /// delegate twice attaches it twice to each control, so it then runs twice per change.
        /// </summary>
        public event EventHandler PixelDimmingChanged
        {
            add
            {
                numericUpDownPercentageDimming.ValueChanged += value;
                numericUpDownPixelDimmingWallThickness.ValueChanged += value;
            }
            remove
            {
                numericUpDownPercentageDimming.ValueChanged -= value;
                numericUpDownPixelDimmingWallThickness.ValueChanged -= value;
            }
        }
        /// <summary>
        /// ValueChanged and CheckedChanged share the EventHandler signature, so one delegate serves
        /// all four controls, and toggling the correction checkbox raises the same event as editing
        /// an X, Y or Z factor.
        /// </summary>
        public event EventHandler ShrinkageChanged
        {
            add
            {
                numericUpDownShrinkageX.ValueChanged += value;
                numericUpDownShrinkageY.ValueChanged += value;
                numericUpDownShrinkageZ.ValueChanged += value;
                checkBoxShrinkageCorrection.CheckedChanged += value;
            }
            remove
            {
                numericUpDownShrinkageX.ValueChanged -= value;
                numericUpDownShrinkageY.ValueChanged -= value;
                numericUpDownShrinkageZ.ValueChanged -= value;
                checkBoxShrinkageCorrection.CheckedChanged -= value;
            }
        }
        /// <summary>
        /// Only the travel, bottom and normal speed controls are wired here; the adaptive min and
        /// max speed controls do not raise this event.
        /// </summary>
        public event EventHandler SlaSpeedChanged
        {
            add
            {
                numericUpDownSLASpeedTravel.ValueChanged += value;
                numericUpDownSLASpeedbottom.ValueChanged += value;
                numericUpDownSLASpeednormal.ValueChanged += value;
            }
            remove
            {
                numericUpDownSLASpeedTravel.ValueChanged -= value;
                numericUpDownSLASpeedbottom.ValueChanged -= value;
                numericUpDownSLASpeednormal.ValueChanged -= value;
            }
        }
    }
}
