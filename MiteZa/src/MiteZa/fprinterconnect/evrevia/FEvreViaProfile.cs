/*
 * Holds a profile's id and name and derives a layer height from numbers inside the name;
 * layerheight stays -1 until ParseLayerHeight finds one.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiteZa.fprinterconnect.evrevia
{
    class FEvreViaProfile
    {
        int profileId;
        string profileName;
        float layerHeight = -1;

        public FEvreViaProfile()
        {

        }

        public int id { get => profileId; set => profileId = value; }
        public string name { get => profileName; set => profileName = value; }
        public float layerheight { get => layerHeight; set => layerHeight = value; }

        /// <summary>
        /// Splits the name into runs of digits, keeps values from 25 to 200 and takes the smallest;
        /// e.g. "50um 2.5s" yields 50, 2 and 5, of which only 50 survives. Without such a value the
        /// field is left unchanged.
        /// </summary>
        public void ParseLayerHeight()
        {
            string extractedNum = string.Empty;
            List<int> layerHeights = new List<int>();

            // Extract numerics
            extractedNum = string.Empty;
            foreach (var ch in name)
            {
                if (ch >= '0' && ch <= '9')
                {
                    extractedNum = extractedNum + ch;
                }
                else
                {
                    if (extractedNum.Length > 0)
                    {
                        int num;
                        // TryParse fails on a run too large for int, and such a run is dropped.
                        if (int.TryParse(extractedNum, out num))
                        {
                            layerHeights.Add(num);                            
                        }

                        extractedNum = string.Empty;
                    }
                }
            }

            // A run at the end of the name has no non-digit after it, so it is added here.
            if (extractedNum.Length > 0)
            {
                int num;
                if (int.TryParse(extractedNum, out num))
                {
                    layerHeights.Add(num);                    
                }

                extractedNum = string.Empty;
            }

            //  Filter out layer heights that might be part of exposure times
            layerHeights = layerHeights.Where(h => h > 24 && h < 201).OrderBy(k => k).ToList();

            if (layerHeights.Count > 0)
            {
                layerheight = layerHeights[0];
            }
        }
    }
}
