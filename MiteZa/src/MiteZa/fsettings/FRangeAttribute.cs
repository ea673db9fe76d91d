/*
 * Declares a field attribute holding display and range metadata, and builds an FRange from it for
 * a named field. GetMinMax does not create the attribute. It reads the attribute's recorded named
 * arguments through reflection metadata. It then localizes the name and category, fills defaults
 * and appends the letter to the display name.
 */
using System;
using System.Linq;

namespace MiteZa.fsettings {
    [AttributeUsage(AttributeTargets.Field)]
    class FRangeAttribute : Attribute {
        public float Min { get; set; }
        public float Max { get; set; }
        public float Delta { get; set; }
        public bool Editable { get; set; }
        public string Name { get; set; }
        public bool NameVisible { get; set; }
        public string Unit { get; set; }
        public int Decimals { get; set; }
        public string Letter { get; set; }
        public bool ControlVisible { get; set; }
        public string Category { get; set; }
        public FRangeAttribute() {

        }

        /// <summary>
        /// If no public field has this name, or the field has no matching attribute, the caller
        /// gets the defaults set just below. For example, a field "Width" gives Name "Width (mm)",
        /// Decimals -1 and ControlVisible true.
        /// </summary>
        public static FRange GetMinMax(Type o, string property) {
            FRange minMaxResult = new FRange();
            minMaxResult.Decimals = -1;
            minMaxResult.Name = property + " (mm)";
            minMaxResult.ControlVisible = true;
            var myType = o.GetFields().Where(a => a.Name == property).FirstOrDefault();
            if (myType != default(System.Reflection.FieldInfo)) {
                var attributes = myType.GetCustomAttributesData();
                // The attribute is matched by its simple type name only, so any attribute class
                // called FRangeAttribute counts.
                var minMaxData = attributes.Where(a => a.Constructor.DeclaringType.Name == "FRangeAttribute").FirstOrDefault();
                if (minMaxData != null) {
                    // A named argument left out of the attribute yields a default entry whose
                    // value is null. Min, Max, Delta and Editable are unboxed without a null
                    // check, so every annotated field is expected to set them.
                    var attrMin = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Min").FirstOrDefault();
                    minMaxResult.Min = (float)attrMin.TypedValue.Value;
                    var attrMax = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Max").FirstOrDefault();
                    minMaxResult.Max = (float)attrMax.TypedValue.Value;
                    var attrDelta = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Delta").FirstOrDefault();
                    minMaxResult.Delta = (float)attrDelta.TypedValue.Value;
                    var attrEditable = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Editable").FirstOrDefault();
                    minMaxResult.Editable = (bool)attrEditable.TypedValue.Value;
                    var attrName = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Name").FirstOrDefault();
                    minMaxResult.Name = Localizer.Localize((string)attrName.TypedValue.Value);

                    var attrNameVisible = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "NameVisible").FirstOrDefault();
                    if (attrNameVisible.TypedValue.Value != null) minMaxResult.NameVisible = (bool)attrNameVisible.TypedValue.Value;

                    var attrUnit = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Unit").FirstOrDefault();
                    minMaxResult.Unit = (string)attrUnit.TypedValue.Value;
                    // An unset Unit becomes an empty string, so callers can concatenate it
                    // directly.
                    if (minMaxResult.Unit == null) minMaxResult.Unit = "";
                    var attrLetter = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Letter").FirstOrDefault();
                    minMaxResult.Letter = (string)attrLetter.TypedValue.Value;
                    var attrCategory = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Category").FirstOrDefault();
                    if (attrCategory.TypedValue.Value != null) {
                        // Category is only assigned when its text is non-empty; otherwise FRange
                        // keeps its own default.
                        if (!string.IsNullOrEmpty(CoreExtensions.ToStringOrEmpty(attrCategory.TypedValue.Value)))
                            minMaxResult.Category = Localizer.Localize((string)attrCategory.TypedValue.Value);
                    }
                    var attrDecimals = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "Decimals").FirstOrDefault();
                    if (attrDecimals.TypedValue.Value != null) minMaxResult.Decimals = (int)attrDecimals.TypedValue.Value;
                    // -1 marks Decimals as unset and becomes one decimal place. An explicit
                    // Decimals = -1 is treated the same way. When no attribute is found, this step
                    // is skipped and the value stays -1.
                    if (minMaxResult.Decimals == -1) minMaxResult.Decimals = 1;
                    var attrControlVisible = minMaxData.NamedArguments.Where(a => a.MemberInfo.Name == "ControlVisible").FirstOrDefault();
                    if (attrControlVisible.TypedValue.Value != null) minMaxResult.ControlVisible = (bool)attrControlVisible.TypedValue.Value;
                }
            }

            // Example: Name "Speed" with Letter "v" gives "Speed (v)". A null or empty Letter
            // leaves the name unchanged.
            if (!string.IsNullOrEmpty(minMaxResult.Letter)) minMaxResult.Name += " (" + minMaxResult.Letter + ")";

            
            return minMaxResult; 
        }
    }
}
