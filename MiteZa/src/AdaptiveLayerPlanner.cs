/*
 * Builds a stack of layers of varying thickness for the loaded models, and derives a per-layer
 * exposure time and a preview bitmap from that stack. BuildLayers cuts the height into fine
 * sublayers and records, for each one, the largest |normal z| of the sloped triangles that cross
 * it. It turns that value into a permitted thickness and then greedily merges neighbouring
 * sublayers while every limit allows it. The result replaces the item list, and FinishBuild
 * publishes LayersChangedEvent. GetExposureTime and RenderLayer read that item list, so they
 * reflect the last build.
 */
using System.Diagnostics;
using SkiaSharp;

internal sealed class AdaptiveLayerPlanner : ItemSequence, ILayerBuilder
{
    /// <summary>
    /// Step of the fine sublayer grid, in the same units as the thicknesses. Merged layers are sums
    /// of these steps.
    /// </summary>
    private float _sliceResolution = 0.001f;

    /// <summary> minimum and maximum layer thickness in millimetres. </summary>
    public float MinLayerThickness, MaxLayerThickness;

    /// <summary>
    /// Only X is used, as the factor that turns a slope into a thickness.
    /// </summary>
    private Vector2 _pixelPitch = Vector2.Zero;

    public AdaptiveLayerPlanner() : base(false, true, false)
    {
    }


    /// <summary> computes the adaptive layer stack for the given models. </summary>
    public void BuildLayers(
        List< MiteZa.objects.StlModel > stls,
        MiteZa.fsettings.PrintProfile printProfile )
    {
        // The busy state and its notices are set only on the main thread, and FinishBuild clears
        // them under the same check.
        if ( SelectionHelper.IsOnMainThread() )
        {
            AppBootstrap.GetMainForm().SetPanelMode( HoverState.Busy );
            AppBootstrap.GetConfigService().SendFile( ResourceStrings.GetText227(), AlertLevel.Info, LogLevel.ann );
            MessageBus.GetInstance().Publish< ToggleOptions >( new ToggleOptions() );
        }

        SetShowLabels( false );


        _pixelPitch = MachineHelpers.GetPixelPitch( null );
        // Profile values are divided by 1000, so 50 becomes 0.05 and 100 becomes 0.1.
        MinLayerThickness = printProfile.AdaptiveLayerThicknessMin / 1000f;
        MaxLayerThickness = printProfile.AdaptiveLayerThicknessMax / 1000f;

        var sublayers = new List< LayerInfo >();
        var slicingStop = Stopwatch.StartNew();
        #region //////////////slicing//////////////

        {
            float meshMaxHeight = TickHelper.GetMaxExtent( stls );
            // With no model height, the machine's full SizeZ is filled with uniform max-thickness
            // layers. Layer i is centred at (i+0.5)*thickness, so i=2 with 0.1 gives 0.25.
            if ( meshMaxHeight == float.MinValue )
            {
                meshMaxHeight = PrintSession.GetCurrentMachine().SizeZ;
                int numSublayers = TickHelper.CountTicks( MaxLayerThickness, meshMaxHeight );
                // Cleared first so the uniform layers replace the previous stack rather than being
                // appended to it.
                GetItems().Clear();
                for ( int i = 0; i < numSublayers; i++ )
                {
                    var layer = new LayerInfo( MaxLayerThickness, (i + 0.5f) * MaxLayerThickness, i );
                    GetItems().Add( layer );
                }

                FinishBuild();
                return;
            }


            // Sublayer i spans one step and is centred at i*step + step/2, so i=3 gives 0.0035.
            int subLayerCount = TickHelper.CountTicks( _sliceResolution, meshMaxHeight );

            for ( int i = 0; i < subLayerCount; i++ )
                sublayers.Add( new LayerInfo( _sliceResolution, i * _sliceResolution + 0.5f * _sliceResolution,
                    i ) );

            foreach ( MiteZa.objects.StlModel mesh in stls )
            {
                // Objects of any other kind add no slope data.
                if ( mesh.GetMode() != ObjectKind.Model )
                    continue;

                var stopwatch2 = new Stopwatch();
                stopwatch2.Start();

                // Only the first child of each model supplies vertices and normals.
                var meshData = mesh.GetChildren().First();
                var vert = meshData.GetTransformedVertices();
                var norms = meshData.GetDisplayVertices();

                stopwatch2.Stop();
                DebugDraw.LogElapsed( StringPool.GetString( 313762300 ), stopwatch2 );

                int triangleCount = meshData.CountTriangles();

                for ( int ii = 0; ii < triangleCount; ii++ )
                {
                    // |z| is 1 for a horizontal face and 0 for a vertical wall. Skipping values
                    // above 0.99999 keeps flat tops and bottoms from forcing minimum thickness.
                    float integrationZ = Math.Abs( norms[ii].Z );

                    /// skip horizontal faces.
                    if ( integrationZ > 0.99999f ) continue;
                    var idx = meshData.GetTriangles()[ii].Vertices;

                    Vector32 v0 = vert[ idx[0] ];
                    Vector32 v1 = vert[ idx[1] ];
                    Vector32 v2 = vert[ idx[2] ];


                    float maxZ = Math.Max( Math.Max( v0.Z, v1.Z ), v2.Z );
                    float minZ = Math.Min( Math.Min( v0.Z, v1.Z ), v2.Z );

                    // Clamped to the last sublayer, and a negative index skips the triangle. minID
                    // is clamped at 0, so every sublayer between the two ends is updated.
                    int maxID = Math.Min( TickHelper.LastTickIndex( maxZ, _sliceResolution ), sublayers.Count - 1 );
                    if ( maxID >= 0 )
                    {
                        int minID = Math.Max( 0, TickHelper.LastTickIndex( minZ, _sliceResolution ) );
                        for ( int iii = minID; iii <= maxID; iii++ )
                        {
                            /// keep the largest normal z found for each sublayer.
                            sublayers[iii].Offset = Math.Max( sublayers[iii].Offset, integrationZ );
                        }
                    }
                }
            }

            // A surface whose normal makes angle a with vertical steps sideways by
            // thickness/tan(a) per layer. Thickness = pitch*tan(a) therefore keeps that step at
            // one pixel.
            float tan_form = _pixelPitch.X;

            foreach ( LayerInfo l1 in sublayers )
            {
                // Values in 0.9999–0.99999 still reach this line and get the minimum thickness.
                if ( l1.Offset > 0.9999f )
                {
                    l1.MinValue = MinLayerThickness;
                    continue;
                }

                // For nz = 0.5, acos gives 60°, tan gives 1.732, and with pitch 0.05 the thickness
                // is 0.0866. As nz nears 0 the result grows without bound and is caught below.
                float calcThickness = ( float ) Math.Tan( Math.Acos( l1.Offset ) ) * tan_form;

                if ( calcThickness > MaxLayerThickness )
                {
                    l1.MinValue = MaxLayerThickness;
                    continue;
                }

                // Rounded down to whole sublayer steps and then clamped: 0.0866/0.001 = 86.6
                // becomes 86, giving 0.086.
                l1.MinValue = MathUtil.Clamp(
                    ( int ) (calcThickness / _sliceResolution) *
                    _sliceResolution, MinLayerThickness, MaxLayerThickness );
            }

            // Restarted so that the time logged after merging covers the merge step alone.
            slicingStop.Restart();
        }

        #endregion

        ////////////////merging///////////////////////
        {
            var cont = new List< LayerInfo >();

            int idOffset = 0;

            if ( printProfile.AdaptiveLayerThicknessSkipBottomLayers )
            {
                // Bottom and transition layers keep the profile's uniform thickness. idOffset
                // skips the matching sublayers: 50 µm × 10 layers = 500 sublayers of 0.001, which
                // is 0.5 = 10 × 0.05.
                int num = printProfile.GetBottomLayerCount( PrintSession.GetCurrentMachine().Type ) +
                          printProfile.TransitionLayers;
                idOffset = ( int ) printProfile.LayerThickness * num;

                for ( int i = 0; i < num; i++ )
                {
                    var layer = new LayerInfo( printProfile.LayerThickness / 1000f,
                        (0.5f + i) * printProfile.LayerThickness / 1000f, 0 );
                    cont.Add( layer );
                }
            }


            for ( int i = idOffset; i < sublayers.Count; i++ )
            {
                var sublayer = sublayers[i];

                // The i == 0 case can only run when nothing was skipped. It seeds cont so that
                // cont.Last() below never runs on an empty list.
                if ( i == 0 )
                {
                    cont.Add( sublayer );
                    continue;
                }

                var lastCluster = cont.Last();

                // The 1e-05 tolerance lets float sums that land a hair over a limit still merge.
                float mergedThickness = lastCluster.Length + sublayer.Length - 1e-05f;

                /// merge while the combined thickness fits every limit.
                if ( mergedThickness <= MaxLayerThickness &&
                     mergedThickness <= sublayer.MinValue &&
                     mergedThickness <= lastCluster.MinValue )
                {
                    lastCluster.Extend( sublayer );
                }
                else
                {
                    // A new layer's Index is its position in cont, and merged sublayers are
                    // absorbed by Extend.
                    sublayer.Index = cont.Count;
                    cont.Add( sublayer );
                }
            }

            slicingStop.Stop();
            DebugDraw.LogElapsed( StringPool.GetString( 313762266 ), slicingStop );

            SetShowLabels( false );

            // The whole stack is replaced by the merged list.
            SetItems( cont );

            FinishBuild();
        }
    }

    /// <summary>
    /// Ends a build, the uniform fallback as well as the adaptive one: the busy state set at its
    /// start is cleared and listeners learn of the new layers.
    /// </summary>
    private void FinishBuild()
    {
        if ( SelectionHelper.IsOnMainThread() )
        {
            AppBootstrap.GetConfigService().StartJob( LogLevel.ann );
            AppBootstrap.GetMainForm().SetPanelMode( HoverState.Normal );
        }

        // Published whichever thread runs the build.
        MessageBus.GetInstance().Publish< LayersChangedEvent >( new LayersChangedEvent() );
    }


    /// <summary>
    /// Bottom layers get the bottom exposure, and transition layers step down linearly. Other
    /// layers use the default time or an adaptive one chosen by thickness. Layer indices match the
    /// built stack, which includes the bottom layers when they were kept uniform.
    /// </summary>
    public int GetExposureTime( int layer, MiteZa.fsettings.PrintProfile printProfile,
        MiteZa.fsettings.Machine machine )
    {
        if ( printProfile.AdaptiveLayerThicknessSkipBottomLayers )
        {
            int num = printProfile.GetBottomLayerCount( machine.Type );
            int transitionLayers = printProfile.TransitionLayers;

            if ( layer < num )
            {
                return printProfile.ExposureTimeBottom;
            }

            if ( transitionLayers > 0 && layer >= num && layer < num + transitionLayers )
            {
                int currentTransitionLayer = layer - num + 1;
                // With a bottom time of 30000, a normal time of 3000 and 3 transition layers, the
                // step is 27000/4 = 6750. The transition layers get 23250, 16500 and 9750, so the
                // ramp never reaches the normal time.
                float exposureDecrement = ( (float)printProfile.ExposureTimeBottom - (float)printProfile.ExposureTime ) /
                                          (1 + transitionLayers);

                return ( int ) (printProfile.ExposureTimeBottom - currentTransitionLayer * exposureDecrement);
            }
        }

        // Layers beyond the built stack fall back to the profile's default time.
        if ( GetItems().Count <= layer )
            return printProfile.ExposureTime;

        if ( printProfile.AdaptiveLayerExposureType ==
             MiteZa.fsettings.AdaptiveLayerExposureType.Linear )
        {
            float minThickness;
            float layerHeight = GetItems()[layer].Length;
            minThickness = printProfile.AdaptiveLayerThicknessMin / 1000f;

            float maxThickness = printProfile.AdaptiveLayerThicknessMax / 1000f;
            int maxExposure = printProfile.AdaptiveLayerExposureMax;
            int minExposure = printProfile.AdaptiveLayerExposureMin;

            // The percentage of the layer height relative to the range
            float ratio = (layerHeight - minThickness) / (maxThickness - minThickness);

            // The resulting interpolated exposure time
            return ( int ) (minExposure + ratio * (maxExposure - minExposure));
        }

        if ( printProfile.AdaptiveLayerExposureType ==
             MiteZa.fsettings.AdaptiveLayerExposureType.Exponential )
        {
            double thickness = GetItems()[layer].Length,
                   machineEnergy = printProfile.ExposureEnergyMachine,
                   criticalDose = printProfile.ExposureCriticalDose,
                   penetrationDepth = printProfile.ExposurePenetrationDepth
                , overCure = 1.0d + printProfile.ExposureOverCurePercentage / 100d;


            // Both zero checks return the default time before the division and the exponent that
            // follow.
            double dose = criticalDose * 0.0001d * penetrationDepth;
            if ( dose == 0d ) return printProfile.ExposureTime;
            if ( penetrationDepth == 0d ) return printProfile.ExposureTime;

            // Follows the exponential working-curve form E = Ec·exp(Cd/Dp): time rises
            // exponentially with thickness over penetration depth. Overcure 20 gives a factor of
            // 1.2.
            double exposure = 1000d * Math.Exp( thickness / penetrationDepth ) * (dose / machineEnergy) * overCure;

            // Capped because casting a larger double to int would not give a usable time.
            if ( exposure > int.MaxValue )
                exposure = int.MaxValue;

            return ( int ) exposure;
        }

        return printProfile.ExposureTime;
    }


    /// <summary>
    /// Draws one horizontal band per layer, stacked bottom-up with layer 0 lowest. Colour runs from
    /// 0.01 for the thickest layers to 0.99 for the thinnest.
    /// </summary>
    public SKBitmap RenderLayer( int width, int height, SKColor color )
    {
        SKBitmap bitmap = SkiaHelpers.CreateBlankBitmap( width, height );

        using var canvas = new SKCanvas( bitmap );
        canvas.Clear( color );

        /// Draw colored rectangles representing layer thickness.
        if ( ItemCount() > 0 )
        {
            int stripHeight = 16;

            // The bands share the height left after two 16 px strips. A height of 532 with 100
            // layers gives 5 px, and layer 0 sits at y = 532 − 5 − 16 = 511.
            float rectangleHeight = (height - 2 * stripHeight) / (float)ItemCount();
            // Drawn at least 1 px tall, though posY still steps by the unclamped height, so many
            // layers overlap.
            float rectHeight = Math.Max( 1, rectangleHeight );

            using var paint = new SKPaint();

            /// Loop through the data and draw the colored rectangles with separator stripes.
            for ( int i = 0; i < ItemCount(); i++ )
            {
                float normalizedValue =
                    Math.Max(
                        0.01f,
                        Math.Min( 0.99f,
                            (MaxLayerThickness - GetItems()[i].Length) / (MaxLayerThickness - MinLayerThickness) ) );

                float posY = height - rectangleHeight * (i + 1) - stripHeight;
                float rectWidth = rectHeight;

                /// Create the color for the current element based on its normalized height.
                paint.Color = SkiaHelpers.RedGreenRamp( normalizedValue );

                /// Draw the rectangle. 
                canvas.DrawRect( 0, posY, width, rectWidth, paint );
            }
        }

        return bitmap;
    }
}
