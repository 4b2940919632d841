/*
 * Holds the user's preferences as typed properties over ApplicationSettingsBase. Every getter and
 * setter goes through the base indexer with a key equal to the property's name. The base class
 * supplies the stored value or, when none is stored, converts the DefaultSettingValue text to the
 * property's type. All callers share the one Default instance, so a value set in a dialog, such as
 * ActiveDictionaries in DlgDictionaries, is what App.UpdateAsync and the views read next. The
 * properties cover dictionaries, names and languages, colours and fonts, tests, columns and
 * window, and a run of flags ending in _expanded.
 */
using System.Configuration;

namespace SolriLix.Properties
{
    /// <summary>
    /// The user's settings, saved at exit (App.Application_Exit) in the user's configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Built once, when the class is first used. Synchronized sets the instance's synchronized
        /// flag and returns that same object, so the cast holds and reads and writes through the
        /// indexer take a lock.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every caller gets this same instance, and changes made through it stay in memory until
        /// the settings are saved.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Dictionary keys separated by spaces, in order of preference. DlgDictionaries turns
        /// semicolons into spaces, splits on whitespace, skips keys whose dictionary is not opened,
        /// and writes the checked keys back joined by single spaces. With the default, the five
        /// keys keep the order shown and any unopened ones do not appear.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("cedict cfdict handedict ddb cjkve")]
        public string ActiveDictionaries
        {
            // The key string must equal the property name exactly: the base indexer finds settings
            // by that name and throws for a name it does not know.
            get { return (string)this["ActiveDictionaries"]; }
            // Assigning stores the new value in memory only; it does not write the configuration
            // file.
            set { this["ActiveDictionaries"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ALL_FOUND")]
        public string FilterDictionaries
        {
            get { return (string)this["FilterDictionaries"]; }
            set { this["FilterDictionaries"] = value; }
        }

        /// <summary>
        /// ParseView uses this as the title of the file dialog that adds a link, so a different
        /// value changes that caption.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("SolriLix")]
        public string AppName
        {
            get { return (string)this["AppName"]; }
            set { this["AppName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string Lang
        {
            get { return (string)this["Lang"]; }
            set { this["Lang"] = value; }
        }

        /// <summary>
        /// A language code of its own, kept apart from Lang so the two can hold different values.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string LangWieger
        {
            get { return (string)this["LangWieger"]; }
            set { this["LangWieger"] = value; }
        }

        /// <summary>
        /// Holds a SolidColorBrush rather than text. Its default is written as a #AARRGGBB colour
        /// string, and a new default has to keep that form to be converted into a brush.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("#FF1E90FF")]
        public global::System.Windows.Media.SolidColorBrush ForegroundB
        {
            get { return (global::System.Windows.Media.SolidColorBrush)this["ForegroundB"]; }
            set { this["ForegroundB"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FFDC143C")]
        public global::System.Windows.Media.SolidColorBrush ForegroundC
        {
            get { return (global::System.Windows.Media.SolidColorBrush)this["ForegroundC"]; }
            set { this["ForegroundC"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ColorsChanged
        {
            get { return (bool)this["ColorsChanged"]; }
            set { this["ColorsChanged"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CustomColors
        {
            get { return (string)this["CustomColors"]; }
            set { this["CustomColors"] = value; }
        }

        /// <summary>
        /// A font family name kept as plain text, not as a font object.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("SimSun")]
        public string FontHanzi
        {
            get { return (string)this["FontHanzi"]; }
            set { this["FontHanzi"] = value; }
        }

        /// <summary>
        /// The size settings are doubles: their default texts are parsed as numbers. Each getter
        /// must cast to double exactly, since unboxing a stored double as another numeric type
        /// throws.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("24")]
        public double SizeHanzi
        {
            get { return (double)this["SizeHanzi"]; }
            set { this["SizeHanzi"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double SizeLookup
        {
            get { return (double)this["SizeLookup"]; }
            set { this["SizeLookup"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public double SizeSeries
        {
            get { return (double)this["SizeSeries"]; }
            set { this["SizeSeries"] = value; }
        }

        /// <summary>
        /// The three folder settings default to bare names with no path separator.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("SolriLix")]
        public string DirSolriLixDebug
        {
            get { return (string)this["DirSolriLixDebug"]; }
            set { this["DirSolriLixDebug"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("SolriLix")]
        public string DirSolriLixInstall
        {
            get { return (string)this["DirSolriLixInstall"]; }
            set { this["DirSolriLixInstall"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("CFacil")]
        public string DirCFacilDebug
        {
            get { return (string)this["DirCFacilDebug"]; }
            set { this["DirCFacilDebug"] = value; }
        }

        /// <summary>
        /// Booleans take their defaults from the texts True and False, parsed into the property
        /// type.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsTraditionalVariants
        {
            get { return (bool)this["IsTraditionalVariants"]; }
            set { this["IsTraditionalVariants"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsTraditionalTests
        {
            get { return (bool)this["IsTraditionalTests"]; }
            set { this["IsTraditionalTests"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("HSK")]
        public string TestName
        {
            get { return (string)this["TestName"]; }
            set { this["TestName"] = value; }
        }

        /// <summary>
        /// Counts and levels are stored as int. As with the doubles, the cast in each getter must
        /// match the declared type.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int TestHskLevel
        {
            get { return (int)this["TestHskLevel"]; }
            set { this["TestHskLevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public int TestCount
        {
            get { return (int)this["TestCount"]; }
            set { this["TestCount"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int TestOrder
        {
            get { return (int)this["TestOrder"]; }
            set { this["TestOrder"] = value; }
        }

        /// <summary>
        /// Of the two test flags, only this one starts on.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool TestShowPinyin
        {
            get { return (bool)this["TestShowPinyin"]; }
            set { this["TestShowPinyin"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TestGrade
        {
            get { return (string)this["TestGrade"]; }
            set { this["TestGrade"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("20")]
        public int Grading
        {
            get { return (int)this["Grading"]; }
            set { this["Grading"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsCharsMin
        {
            get { return (bool)this["IsCharsMin"]; }
            set { this["IsCharsMin"] = value; }
        }

        /// <summary>
        /// The four column flags all start visible. Each is stored separately, so hiding one leaves
        /// the others as they are.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsColumnHskWordVisible
        {
            get { return (bool)this["IsColumnHskWordVisible"]; }
            set { this["IsColumnHskWordVisible"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsColumnHskCharsVisible
        {
            get { return (bool)this["IsColumnHskCharsVisible"]; }
            set { this["IsColumnHskCharsVisible"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsColumnHskOldVisible
        {
            get { return (bool)this["IsColumnHskOldVisible"]; }
            set { this["IsColumnHskOldVisible"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsColumnRatingVisible
        {
            get { return (bool)this["IsColumnRatingVisible"]; }
            set { this["IsColumnRatingVisible"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsWindowMaximized
        {
            get { return (bool)this["IsWindowMaximized"]; }
            set { this["IsWindowMaximized"] = value; }
        }

        /// <summary>
        /// Held as a word rather than an enum, so any text can be stored here.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Right")]
        public string LookupPosition
        {
            get { return (string)this["LookupPosition"]; }
            set { this["LookupPosition"] = value; }
        }

        /// <summary>
        /// ParseView opens the main list only when this is exactly "L". The default "T", any other
        /// letter, or a lower-case "l" all open the text.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("T")]
        public string OpeningMode
        {
            get { return (string)this["OpeningMode"]; }
            set { this["OpeningMode"] = value; }
        }

        /// <summary>
        /// Holds a name=value text rather than a single word.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("type=kangxi214")]
        public string LastSeries
        {
            get { return (string)this["LastSeries"]; }
            set { this["LastSeries"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SearchText
        {
            get { return (string)this["SearchText"]; }
            set { this["SearchText"] = value; }
        }

        /// <summary>
        /// The _expanded flags each start True. Their keys use the same lower-case, underscored
        /// spelling as the property names, because the indexer matches names exactly.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cedict_expanded
        {
            get { return (bool)this["cedict_expanded"]; }
            set { this["cedict_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cfdict_expanded
        {
            get { return (bool)this["cfdict_expanded"]; }
            set { this["cfdict_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool handedict_expanded
        {
            get { return (bool)this["handedict_expanded"]; }
            set { this["handedict_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ddb_expanded
        {
            get { return (bool)this["ddb_expanded"]; }
            set { this["ddb_expanded"] = value; }
        }

        /// <summary>
        /// Stored apart from ddb_expanded, so the two flags change independently; the same holds
        /// for cjkve_similar_expanded beside cjkve_expanded.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ddb_similar_expanded
        {
            get { return (bool)this["ddb_similar_expanded"]; }
            set { this["ddb_similar_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cjkve_expanded
        {
            get { return (bool)this["cjkve_expanded"]; }
            set { this["cjkve_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cjkve_similar_expanded
        {
            get { return (bool)this["cjkve_similar_expanded"]; }
            set { this["cjkve_similar_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool cfacil_expanded
        {
            get { return (bool)this["cfacil_expanded"]; }
            set { this["cfacil_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool characters_expanded
        {
            get { return (bool)this["characters_expanded"]; }
            set { this["characters_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool howell_expanded
        {
            get { return (bool)this["howell_expanded"]; }
            set { this["howell_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool wieger_expanded
        {
            get { return (bool)this["wieger_expanded"]; }
            set { this["wieger_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool kangxi_expanded
        {
            get { return (bool)this["kangxi_expanded"]; }
            set { this["kangxi_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool charlinks_expanded
        {
            get { return (bool)this["charlinks_expanded"]; }
            set { this["charlinks_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool misc_expanded
        {
            get { return (bool)this["misc_expanded"]; }
            set { this["misc_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool contains_expanded
        {
            get { return (bool)this["contains_expanded"]; }
            set { this["contains_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool hsk_expanded
        {
            get { return (bool)this["hsk_expanded"]; }
            set { this["hsk_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool anagrams_expanded
        {
            get { return (bool)this["anagrams_expanded"]; }
            set { this["anagrams_expanded"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool samples_expanded
        {
            get { return (bool)this["samples_expanded"]; }
            set { this["samples_expanded"] = value; }
        }

        /// <summary>
        /// The last of the _expanded flags. A new flag of this kind needs its own attributed
        /// property here, because the base class only knows the settings that such properties
        /// declare.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool contained_in_expanded
        {
            // The key string repeats the property name, so renaming one without the other breaks
            // this setting.
            get { return (bool)this["contained_in_expanded"]; }
            set { this["contained_in_expanded"] = value; }
        }
    }
}
