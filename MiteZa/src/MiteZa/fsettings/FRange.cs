/*
 * Holds Min, Max and Delta together with display settings for one value: name, unit, decimal
 * count, letter, category and visibility flags.
 */
namespace MiteZa.fsettings
{
    internal struct FRange
    {
        public float Min;
        public float Max;
        public float Delta;
        public bool Editable;
        public string Name;
        public bool NameVisible;
        public string Unit;
        public int Decimals;
        public string Letter;
        public bool ControlVisible;
        public string Category;
    }
}
