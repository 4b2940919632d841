/*
 * Flips and sets user settings held in Properties.Settings.Default: the HSK test variant, the
 * visibility of several word-list columns and per-section expanded flags. The test setters keep
 * TestName and the two traditional flags consistent. The expanded-state helpers build keys by
 * appending "_expanded" to an id.
 */
using System.Windows;


namespace SolriLix 
{
    class PropertiesSettings
    {
        public static void ToggleTestName()
        {
            // "HSK" switches to traditional and "HSK-T" to simplified; any other value falls back
            // to simplified.
            switch (Properties.Settings.Default.TestName)
            {
                case "HSK":
                    SetTestHskTraditional();
                    break;
                case "HSK-T":
                    SetTestHskSimplified();
                    break;
                default: // compat
                    SetTestHskSimplified();
                    break;
            }
        }
        
        public static void SetTestHskSimplified()
        {
            Properties.Settings.Default.TestName = "HSK";
            Properties.Settings.Default.IsTraditionalTests = false;
            Properties.Settings.Default.IsTraditionalVariants = false;
        }

        public static void SetTestHskTraditional()
        {
            Properties.Settings.Default.TestName = "HSK-T";
            Properties.Settings.Default.IsTraditionalTests = true;
            Properties.Settings.Default.IsTraditionalVariants = true;
        }

        public static void ToggleColumnHskWord()
        {
            Properties.Settings.Default.IsColumnHskWordVisible = !Properties.Settings.Default.IsColumnHskWordVisible;
        }

        public static void ToggleColumnHskChars()
        {
            Properties.Settings.Default.IsColumnHskCharsVisible = !Properties.Settings.Default.IsColumnHskCharsVisible;
        }

        public static void ToggleColumnHskOld()
        {
            Properties.Settings.Default.IsColumnHskOldVisible = !Properties.Settings.Default.IsColumnHskOldVisible;
        }

        public static void ToggleColumnRating()
        {
            Properties.Settings.Default.IsColumnRatingVisible = !Properties.Settings.Default.IsColumnRatingVisible;
        }

        public static bool IsExpanded(string id)
        {
            switch (id)
            {
                // The two Wieger ids are derived from LangWieger rather than stored, so exactly
                // one of them reads as expanded at a time.
                case ("wieger_fr"): return Properties.Settings.Default.LangWieger == "fr";
                case ("wieger_en"): return Properties.Settings.Default.LangWieger != "fr";
                // Other ids read a bool setting named id + "_expanded".
                default: return (bool)Properties.Settings.Default[id + "_expanded"];
            }
        }

        public static void SetIsExpanded(string id, bool isExpanded)
        {
            Properties.Settings.Default[id + "_expanded"] = isExpanded;
        }
        
        public static bool ToggleIsExpanded(string id)
        {
            // Negates the current state from IsExpanded, stores it under id + "_expanded" and
            // returns it.
            var isExpanded = !IsExpanded(id);
            SetIsExpanded(id, isExpanded);
            return isExpanded;
        }
    }
}
