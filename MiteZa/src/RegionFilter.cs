/*
 * Tests whether a point falls within an axis-aligned rectangle whose four sides can each be opened
 * on their own. Contains rejects a point only when it lies beyond a side whose allow flag is
 * false. A point beyond an allowed side still passes, so opening every side accepts every point.
 * Each instance gets a new Guid Id when constructed.
 */
using System;
using System.Runtime.CompilerServices;

    internal sealed class RegionFilter
    {

        /// <summary>
        /// Edges are inclusive because every test is strict: with X = 0, Width = 10 and allowRight
        /// false, x = 10 passes and x = 10.5 fails; with allowRight true, both pass.
        /// </summary>
        public bool Contains(ref Vector32 p)
        {
            bool flag5 = p.X < this.X;
            if(flag5)
            {
                bool flag6 = !this.allowLeft;
                if (flag6)
                {
                    return false;
                }
            }
            bool flag7 = p.X > this.X + this.Width;
            bool result;
            if (flag7)
            {
                bool flag8 = !this.allowRight;
                if (flag8)
                {
                    result = false;
                    return result;
                }
            }
            bool flag9 = p.Y < this.Y;
            if (flag9)
            {
                bool flag10 = !this.allowBottom;
                if (flag10)
                {
                    result = false;
                    return result;
                }
            }
            bool flag11 = p.Y > this.Y + this.Height;
            if (flag11)
            {
                bool flag12 = !this.allowTop;
                if (flag12)
                {
                    result = false;
                    return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Despite its name, x2 is the Y origin; the four flags map in order to left, right, bottom
        /// (Y below the origin) and top (Y above Y + Height).
        /// </summary>
        public RegionFilter(float x1, float x2, float width, float height, bool inworkingareaX1, bool inworkingareaX2, bool inworkingareaY1, bool inworkingareaY2)
        {
            this.Height = height;
            this.Width = width;
            this.X = x1;
            this.Y = x2;
            this.Id = Guid.NewGuid();
            this.allowLeft = inworkingareaX1;
            this.allowRight = inworkingareaX2;
            this.allowBottom = inworkingareaY1;
            this.allowTop = inworkingareaY2;
        }

        public float X;

        public float Y;

        public float Width;

        public float Height;

        public Guid Id;

        public bool allowLeft;

        public bool allowRight;

        public bool allowBottom;

        public bool allowTop;
    }
