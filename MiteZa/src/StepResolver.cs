/*
 * Applies one resolved outcome to a SupportPoint. Depending on resultKind, the point is hidden and
 * recorded as a warning, recoloured as unsupported, or moved to new start, base and touch
 * positions. Callers fill the public fields first and then call ApplyTo; the ranges are read only
 * by the kinds that need them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using MiteZa;
using MiteZa.fsettings;
using MiteZa.objects;

internal sealed class StepResolver {
    public ActionKind resultKind;
    public Vector32 primaryRange;
    public List<Vector32> alternateRanges;
    public Vector32 originRange;

    /// <summary>
    /// Each branch returns, so exactly one outcome is applied. Any kind not listed marks the point
    /// with ColorCode.Success.
    /// </summary>
    public void ApplyTo(SupportPoint cmd, StlModel stl, ConcurrentBag<EndpointPair> pWarningStates) {
        if (resultKind == ActionKind.square) {
            cmd.IsHidden = true;
            // The ConcurrentBag lets several threads add warning entries at the same time.
            pWarningStates.Add(new EndpointPair(cmd.WorldPosition, primaryRange, cmd));
            return;
        }

        if (resultKind == ActionKind.checkerboard) {
            cmd.SetColorCode(ColorCode.App_Vd_PStlCheckerboardNotSupportHighSpeed);
            return;
        }

        if (resultKind == ActionKind.randomnoise) {
            cmd.TouchPoint = primaryRange;
            cmd.IsCollapsed = true;
            cmd.StartPosition = originRange;
            // The base is copied after the start is set, so both end up equal to originRange.
            cmd.BasePosition = cmd.StartPosition;
            cmd.IsCollapsed = true;

            // Without alternate ranges, the point keeps its new positions but is also coloured as
            // unsupported.
            if (alternateRanges is not null) {
                cmd.Samples = alternateRanges;
            }
            else {
                cmd.SetColorCode(ColorCode.App_Vd_PStlRandomNoiseNotSupportHighSpeed);
            }
            return;
        }

        if (resultKind == ActionKind.meshgrid) {
            cmd.StartPosition = originRange;
            cmd.BasePosition = cmd.StartPosition;
            // Keeps the origin's 2D coordinates and takes the model's base height as the new Z.
            cmd.TouchPoint = new Vector32(originRange.ToVector2(), stl.GetBaseHeight());
            return;
        }

        if (resultKind == ActionKind.sphere) {
            cmd.SetColorCode(ColorCode.App_Vd_PStlSphereNotSupportHighSpeed);
            return;
        }

        cmd.SetColorCode(ColorCode.Success);
    }
}
