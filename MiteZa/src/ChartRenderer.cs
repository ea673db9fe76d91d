/*
 * Draws a line chart of paired X/Y samples into a new SkiaSharp bitmap. The public properties hold
 * the colors, line widths, axis ranges, sample arrays, margin and label format. RenderChart reads
 * all of them at call time, so they must be set before rendering. It draws an L-shaped pair of
 * axes and labels their ends with the range bounds. It then maps each sample linearly from its
 * range into the area inside the margin and joins consecutive samples with line segments.
 */
using SkiaSharp;
using System.Runtime.CompilerServices;

    sealed internal class ChartRenderer
    {
        public SKColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }

        public SKColor DataColor
        {
            get
            {
                return this.dataColor;
            }
            set
            {
                dataColor = value;
            }
        }

        public float DataLineWidth
        {
            get
            {
                return this.dataLineWidth;
            }
            set
            {
                dataLineWidth = value;
            }
        }

        public SKColor AxisColor
        {
            get
            {
                return this.axisColor;
            }
            set
            {
                axisColor = value;
            }
        }

        public float AxisLineWidth
        {
            get
            {
                return this.axisLineWidth;
            }
            set
            {
                axisLineWidth = value;
            }
        }

        public float XRangeMin
        {
            get
            {
                return this.xRangeMin;
            }
            set
            {
                xRangeMin = value;
            }
        }

        public float XRangeMax
        {
            get
            {
                return this.xRangeMax;
            }
            set
            {
                xRangeMax = value;
            }
        }

        public float YRangeMin
        {
            get
            {
                return this.yRangeMin;
            }
            set
            {
                yRangeMin = value;
            }
        }

        public float YRangeMax
        {
            get
            {
                return this.yRangeMax;
            }
            set
            {
                yRangeMax = value;
            }
        }

        public float[] XValues
        {
            get
            {
                return this.xValues;
            }
            set
            {
                xValues = value;
            }
        }

        public float[] YValues
        {
            get
            {
                return this.yValues;
            }
            set
            {
                yValues = value;
            }
        }

        public float Margin
        {
            get
            {
                return this.margin;
            }
            set
            {
                margin = value;
            }
        }

        public string NumberFormat
        {
            get
            {
                return this.numberFormat;
            }
            set
            {
                numberFormat = value;
            }
        }

        /// <summary>
        /// Always returns a new width-by-height bitmap, which the caller owns; every rejected input
        /// returns it before any drawing, so it is not even cleared to BackgroundColor.
        /// </summary>
        public SKBitmap RenderChart(int width, int height)
        {
            SKBitmap graphics = new SKBitmap(width, height);


            // A size smaller than one margin, a missing array or mismatched array lengths all end
            // here without drawing.
            if (height < Margin || width < Margin)
            {
                return graphics;
            }

            if (this.XValues == null || this.YValues == null)
            {
                return graphics;
            }

            // Samples are paired by index, so XValues[p] and YValues[p] form one point and both
            // arrays must be the same length.
            if(this.XValues.Length != this.YValues.Length)
            {
                return graphics;
            }




            // Clear the surface
            using (var canvas = new SKCanvas(graphics))
            {
                canvas.Clear(BackgroundColor);


                //Paint to define the stroke for the X-axis & Y-axis
                using (var paint = new SKPaint())
                {
                    paint.Color = AxisColor;
                    paint.StrokeWidth = AxisLineWidth;
                    paint.IsAntialias = true;




                    //Draw the Y-axis 
                    canvas.DrawLine(new SKPoint(Margin, Margin), new SKPoint(Margin, height - Margin), paint);

                    //Draw the X-axis 
                    canvas.DrawLine(new SKPoint(width - Margin, height - Margin), new SKPoint(Margin, height - Margin), paint);

                    // Draw the range limits along the axes
                    float paddingOffset = Margin / 2;

                    // X and Y minimums meet at the origin corner, so they share one label joined
                    // by a hyphen, half a margin below the X axis; with the defaults it reads
                    // "0-0" at (20, height - 10).
                    SkiaHelpers.DrawCenteredText(canvas, paint, new SKPoint(Margin, height - paddingOffset), XRangeMin.ToString(NumberFormat) + "-" + YRangeMin.ToString(NumberFormat));



                    // The remaining two labels mark XRangeMax at the right end of the X axis and
                    // YRangeMax above the top of the Y axis.
                    SkiaHelpers.DrawCenteredText(canvas, paint, new SKPoint(width - Margin, height - paddingOffset), XRangeMax.ToString(NumberFormat));

                    SkiaHelpers.DrawCenteredText(canvas, paint, new SKPoint(Margin, paddingOffset), YRangeMax.ToString(NumberFormat));

                    // The labels are drawn with the axis paint, and the same paint object is then
                    // switched to data style for the segments.
                    paint.StrokeWidth = DataLineWidth;
                    paint.Color = DataColor;

                    // These are the plot-area sizes after removing one margin from each side.
                    var xDistance = width - 2 * Margin;
                    var yDistance = height - 2 * Margin;

                    // Draws Length - 1 segments, each from a sample to the next one; with zero or
                    // one sample nothing is drawn.
                    for(var p  = 0; p < this.XValues.Length - 1; p ++)
                    {
                        var nextPoint = p + 1;
                        // Linear map from the range to pixels: with XRange 0..256, width 296 and
                        // margin 20, xDistance is 256 and x = 128 gives 20 + 256 * 128 / 256 =
                        // 148. Values outside the range are not clamped and land outside the plot
                        // area.
                        var startX = Margin + xDistance * (this.XValues[p] - this.XRangeMin) / (this.XRangeMax - this.XRangeMin);
					    var endX = Margin + xDistance * (this.XValues[nextPoint] - this.XRangeMin) / (this.XRangeMax - this.XRangeMin);
					    // Y is flipped because canvas y grows downward: YRangeMin maps to height -
					    // Margin on the X axis, and with height 296, y = 256 maps to 296 - 20 -
					    // 256 = 20.
					    var startY = height - Margin - yDistance * (this.YValues[p] - this.YRangeMin) / (this.YRangeMax - this.YRangeMin);
					    var endY = height - Margin - yDistance * (this.YValues[nextPoint] - this.YRangeMin) / (this.YRangeMax - this.YRangeMin);


					    canvas.DrawLine(new SKPoint(startX, startY), new SKPoint(endX, endY), paint);
                    }

                }
            }

            return graphics;
        }


        public ChartRenderer()
        {
        }


        private SKColor backgroundColor = SKColors.White;

        private SKColor dataColor = SKColors.Blue;

        private float dataLineWidth = 2;

        private SKColor axisColor = SKColors.Gray;

        private float axisLineWidth = 1;

        private float xRangeMin;

        /// <summary>
        /// Both axes default to the range 0..256, because the minimum fields start at 0.
        /// </summary>
        private float xRangeMax = 256;

        private float yRangeMin;

        private float yRangeMax = 256;

        private float[] xValues;

        private float[] yValues;

        private float margin = 20;

        /// <summary>
        /// The custom format "0" prints the range labels rounded to whole numbers.
        /// </summary>
        private string numberFormat = "0";
    }
