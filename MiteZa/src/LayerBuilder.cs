/*
 * Keeps the inherited item list as a sequence of LayerInfo entries of equal thickness that span
 * the models' maximum extent. The list is rebuilt only when the layer count or thickness changes,
 * and LayersChangedEvent is published after each rebuild. The class also works out per-layer
 * exposure times, with a linear ramp across transition layers, and returns blank bitmaps filled
 * with one colour.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MiteZa.fsettings;
using MiteZa.fsettings.public_objects;
using MiteZa.objects;
using SkiaSharp;

internal sealed class LayerBuilder : ItemSequence, ILayerBuilder {
    public LayerBuilder() : base(true, false, false)
    {
    }

    #region implementation
    public void BuildLayers(List<StlModel> stls, PrintProfile pp) {
        float _tLayerZ = TickHelper.GetMaxExtent(stls);
        // Without a profile, the thickness is 0 and the count stays 0, so the list is emptied.
        float _fLayerH = pp?.GetLayerThicknessMm() ?? 0f;
        int _fTotalLayerCounts = 0;
        if (pp is not null) {
            _fTotalLayerCounts = TickHelper.CountTicks(_fLayerH, _tLayerZ);
        }
        _fTotalLayerCounts = Math.Max(_fTotalLayerCounts, 0);
        // Skips the rebuild when the count matches and the first layer's thickness is within
        // 1e-05. An empty list never counts as current, so a zero-layer result always clears and
        // publishes again.
        if (GetItems() is not null && GetItems().Count == _fTotalLayerCounts && GetItems().Count > 0
            && CoreExtensions.IsApproximately(GetItems()[0].Length, _fLayerH, 1e-05f)) {
            return;
        }

        GetItems().Clear();
        for (int i = 0; i < _fTotalLayerCounts; i++) {
            // Passes the thickness, then (i + 0.5) times the thickness, then the index. With 0.05
            // the second values run 0.025, 0.075, 0.125, and so on.
            LayerInfo _fCommandBack = new LayerInfo(_fLayerH, (i + 0.5f) * _fLayerH, i);
            GetItems().Add(_fCommandBack);
        }

        MessageBus.GetInstance().Publish(new LayersChangedEvent());
    }

    public int GetExposureTime(int pLayerIndex, PrintProfile pp, Machine m) {
        int _btmLayerCounts = pp.GetBottomLayerCount(m.Type);
        int _transitionLayers = pp.TransitionLayers;

        if (pLayerIndex < _btmLayerCounts) {
            return pp.ExposureTimeBottom;
        }

        // Steps down linearly between the two times. With 10 bottom layers, 3 transition layers,
        // bottom 60 and normal 8, the delta is (60 - 8) / 4 = 13. Layers 10, 11 and 12 get 47, 34
        // and 21, and layer 13 gets 8. The int cast truncates any fraction.
        if (_transitionLayers > 0 && pLayerIndex >= _btmLayerCounts && pLayerIndex < _btmLayerCounts + _transitionLayers) {
            int _idx = pLayerIndex - _btmLayerCounts + 1;
            float _delta = (pp.ExposureTimeBottom - (float)pp.ExposureTime) / (1 + _transitionLayers);
            return (int)(pp.ExposureTimeBottom - _idx * _delta);
        }

        return pp.ExposureTime;
    }

    public SKBitmap RenderLayer(int width, int height, SKColor pBackColor) {
        SKBitmap _bitmap = SkiaHelpers.CreateBlankBitmap(width, height);
        // The canvas is disposed before returning; the caller owns the bitmap.
        using (SKCanvas g = new SKCanvas(_bitmap)) {
            g.Clear(pBackColor);
        }
        return _bitmap;
    }

    #endregion
}
