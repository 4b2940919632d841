/*
 * Holds the application-wide state of a WPF Chinese dictionary and text reader, and routes many
 * top-level actions through it. At startup the single-instance guard decides whether this process
 * runs or hands its file argument to the running one. InitIndex then loads embedded data tables,
 * InitDictionaries registers and opens the dictionary back ends and selects the active ones from
 * settings, and CompleteInitialization starts the update check. Most views are created on first
 * request, cached in fields and handed to ViewController. Text and track files open as tabs whose
 * models in TabModels.Items stay index-aligned with the tab control items. Settings, ratings and
 * history are saved on exit.
 */
using SolriLix.Contracts;
using SolriLix.Dictionaries;
using SolriLix.Dictionaries.NsCEDICT;
using SolriLix.Dictionaries.NsCFacil;
using SolriLix.Dictionaries.NsCFDict;
using SolriLix.Dictionaries.NsCJKVE;
using SolriLix.Dictionaries.NsDDB;
using SolriLix.Dictionaries.NsHanDeDict;
using SolriLix.Error;
using SolriLix.Hsk;
using SolriLix.Parse;
using SolriLix.Properties;
using SolriLix.Ratings;
using SolriLix.Reader;
using SolriLix.Report;
using SolriLix.Scores;
using SolriLix.Search;
using SolriLix.Series;
using SolriLix.Tests;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace SolriLix
{
    public partial class App : Application
    {
        // Entries

        public class NotificationEntry
        {
            // Properties

            public string Title    { get; set; }
            public string Text     { get; set; }
            /// <summary>
            /// Filled from the url attribute of an item's text element in CheckNotifications, or
            /// from GetUrlUpdates for a version notice.
            /// </summary>
            public string Url      { get; set; }
            /// <summary>
            /// For a version notice this holds the feature texts that CheckAppVersion joins
            /// together.
            /// </summary>
            public string Comments { get; set; }

            // Construction

            public NotificationEntry(string Title, string Text, string Url, string Comments)

            {
                this.Title    = Title;
                this.Text     = Text;
                this.Url      = Url;
                this.Comments = Comments;
            }
        } // NotificationEntry

        /// <summary>
        /// The fixed GUID names the guard that every launch of the program shares, so all processes
        /// agree on which one is first. The field is static, so the guard exists before
        /// Application_Startup uses it.
        /// </summary>
        private static readonly SingleInstance singleInstance = new SingleInstance
            (
                new Guid("35EA0990-1F03-44BA-85A0-BE7BC2655FE1")
            );

        // Context

        public AppContext Context;

        // Tabs

        public                               ListTabModels                 TabModels                = new ListTabModels                ();
        /// <summary>
        /// Wrappers for every registered back end, keyed by the short name used in the
        /// ActiveDictionaries setting. Only opened entries are added to ListDictionaries.
        /// </summary>
        public Dictionary<string, ChineseDictionary> ChineseDictionaries             = new Dictionary<string, ChineseDictionary> ();
        /// <summary>
        /// HSK data per word, filled by ReadFileHsk. A word that is listed more than once keeps the
        /// lowest level seen.
        /// </summary>
        public Dictionary<string, HskWord          > DictHsk                         = new Dictionary<string, HskWord          > ();
        /// <summary>
        /// Maps a character to the rest of its line in the embedded t.dat table. Filled in
        /// InitIndex.
        /// </summary>
        public Dictionary<char  , string           > TraditionalCharacters           = new Dictionary<char  , string           > ();
        /// <summary>
        /// Definitions per character from kangxi.dat. A repeated character keeps the last
        /// definition read.
        /// </summary>
        public Dictionary<char  , string           > DictKangxi                      = new Dictionary<char  , string           > ();
        public Dictionary<string, Publisher        > Publishers                      = new Dictionary<string, Publisher        > ();
        public Dictionary<string, RatingsItem      > DicScores                       = new Dictionary<string, RatingsItem      > ();

        // Timer

        public TimeSpan TimerInterval = new TimeSpan(0, 0, 0, 0, 250);

        // Variants

        public string ModeVariants = "cb";

        // Private Methods

        private void ReadFileHsk()
        {
            // Lecture du fichier intégré

            using
            (
                StreamReader file = new StreamReader
                (
                    GetType()
                        .Assembly
                        .GetManifestResourceStream("SolriLix.data.hsk.dat")
                )
            )
            {
                string line;

                // Each non-comment line holds tab-separated fields in a fixed order: the word,
                // five integers, the sub-radical and an optional flash-card field.
                while ((line = file.ReadLine()) != null)
                {
                    // Skip comments

                    if (line[0] == '#')
                        continue;

                    // Root Word

                    int pos = line.IndexOf('\t');
                    
                    // Each IndexOf and Substring pair cuts one field off the front, so line always
                    // holds the fields not yet read. A missing tab among the first six fields
                    // makes Substring or int.Parse throw, which stops the whole load.
                    string word = line.Substring(0, pos);
                    line        = line.Substring(pos + 1);

                    // Level

                    pos         = line.IndexOf('\t');
                    // When the same word appears again, the merge below keeps the lower of the two
                    // levels.
                    int level   = int.Parse(line.Substring(0, pos));
                    line        = line.Substring(pos + 1);
                    
                    // Nombre de traits HSK

                    pos          = line.IndexOf('\t');
                    int nb_swrit = int.Parse(line.Substring(0, pos));
                    line         = line.Substring(pos + 1);
                    
                    // Nombre de traits Kangxi

                    pos          = line.IndexOf('\t');
                    int nb_traits = int.Parse(line.Substring(0, pos));
                    line         = line.Substring(pos + 1);

                    // Position dans l'index alphabétique

                    pos          = line.IndexOf('\t');
                    int index    = int.Parse(line.Substring(0, pos));
                    line         = line.Substring(pos + 1);

                    // nb guidelines

                    pos          = line.IndexOf('\t');
                    int nb_guid  = int.Parse(line.Substring(0, pos));
                    line         = line.Substring(pos + 1);

                    // Sous-radical

                    pos            = line.IndexOf('\t');
                    // The sub-radical may be the last field. With no tab after it, the rest of the
                    // line is taken whole and flash_cards stays null.
                    string radical = (pos >= 0) ? line.Substring(0, pos) : line;

                    // Flashcards

                    string flash_cards = null;
                    
                    if (pos >= 0)
                    {
                        // Everything after the sub-radical, including any further tabs, becomes
                        // the flash-card text.
                        line        = line.Substring(pos + 1);
                        flash_cards = line;
                    }
                    
                    // Adjust the index
                    
                    if (DictHsk.ContainsKey(word))
                    {
                        // A repeated word only updates the level of the existing entry; its
                        // counts, index, radical and flash cards stay those of the first line.
                        // Example: lines at level 3 and then level 1 leave level 1; lines at 1 and
                        // then 3 keep level 1.
                        HskWord existing_hw = DictHsk[word];

                        if (level < existing_hw.Level)
                        {
                            existing_hw.Level = level;
                        }
                    }
                    else
                    {
                        DictHsk[word] = new HskWord
                            (
                                level,
                                nb_swrit,
                                nb_traits,
                                index,
                                nb_guid,
                                radical,
                                flash_cards
                            );
                    }
                }
            }
        }

        public async System.Threading.Tasks.Task ShowViewHskAsync()
        {
            // The HSK view is built once, and each later call shows the same instance, so it keeps
            // its state between visits.
            if (m_viewHsk == null)
            {
                m_viewHsk = new HskView ();
            }

            await ViewController.SetMasterViewAsync(m_viewHsk);
        }

        HskView m_viewHsk;

        // Construction

        private void Application_Startup
            (
                object          sender,
                StartupEventArgs e
            )
        {
            // This handler is registered before anything else in startup, so later exceptions that
            // reach the dispatcher go to AppDispatcherUnhandledException.
            DispatcherUnhandledException += AppDispatcherUnhandledException;

            // Special handling on startup

            if (e.Args.Length >= 1)
            {
                string arg = e.Args[0];

                // An argument of the form /L followed by a language code, for example /Lfr, sets
                // the language. Any other argument, such as a file path, falls through to the
                // single-instance logic.
                if (arg.Length >= 2) // lang
                {
                    string sw = arg.Substring(0, 2);

                    if (sw == "/L")
                    {
                        // For /Lfr this gives fr; a bare /L stores an empty string.
                        string new_lang = arg.Substring(2);

                        Settings.Default.Lang = new_lang;
                        // This launch replaces the instance that is shutting down, which may still
                        // hold the mutex: it listens for later launches without the check, and its
                        // argument is not opened as a file. The value is persisted by
                        // Settings.Default.Save in Application_Exit.
                        singleInstance.ArgumentsReceived += SingleInstanceParameter;
                        singleInstance.ListenForArgumentsFromSuccessiveInstances();
                        return;
                    }
                }
            }

            // Only the first running process listens for arguments forwarded by later launches.
            if (singleInstance.IsFirstInstance)
            {
                singleInstance.ArgumentsReceived    += SingleInstanceParameter;
                singleInstance.ListenForArgumentsFromSuccessiveInstances();
                
                if (e.Args.Length >= 1)
                {
                    // The first process keeps its own argument in StartupFile instead of opening
                    // it here.
                    StartupFile = e.Args[0];
                }
            }
            else
            {
                // Process succeeding arguments

                if (e.Args.Length >= 1)
                {
                    // A later launch that has an argument forwards it to the first process, where
                    // SingleInstanceParameter receives it. It then exits with code 0 so that it
                    // opens no window of its own.
                    singleInstance.PassArgumentsToFirstInstance(e.Args[0]);

                    // Terminator for the second instance

                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Runs for each argument that a later launch forwards, both in the first process and in a
        /// process started with /L.
        /// </summary>
        private static void SingleInstanceParameter
            (
                object                  sender,
                SingleInstanceGenericEventArgs<string> e
            )
        {
            string param = e.Data;

            App app = Current as App;

            // A forwarded argument that arrives before Sync is assigned is dropped, not queued.
            if (app.Sync != null)
            {
                app.Sync.OnOpenFile(param);
            }
        }

        // Exception handling

        private void AppDispatcherUnhandledException
            (
                object                          sender,
                System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e
            )
        {
            // Marking the exception handled keeps the application running instead of letting it
            // terminate.
            e.Handled = true;

            // The returned task is not awaited. ShowErrorAsync runs synchronously through its
            // message box, and this handler returns at that method's first await.
            ShowErrorAsync(e.Exception);
        }

        // Dictionaries

        public List<IChineseDictionary> ListDictionaries;

        /// <summary>
        /// Set by UpdateDictionaries to the first entry of ListDictionaries.
        /// </summary>
        public IChineseDictionary B;

        // Propriétés

        public string SimplifiedChars;

        public FontFamily FontHanzi;

        public byte[] SearchChars;

        // For startup use
        
        public string StartupFile = null;

        /// <summary>
        /// SingleInstanceParameter passes forwarded file arguments on only while this field is set.
        /// </summary>
        public Synchronizer Sync = null;

        public string ForegroundB;
        
        public string ForegroundC;

        public IProgress<int> Progress;

        // Initialize the list of dictionaries

        public void InitDictionaries()
        {
            // Registration must come first, because UpdateDictionaries selects active back ends
            // only from ChineseDictionaries.
            InitKnownDictionaries();
            UpdateDictionaries();
        }

        private void InitKnownDictionaries()
        {
            ReadFileWieger();

            AddDictionary("cedict"  , new CEDICT  ());
            AddDictionary("cfdict"  , new CFDict  ());
            AddDictionary("handedict", new HanDeDict());
            AddDictionary("ddb"     , new DDB     ());
            AddDictionary("cjkve"   , new CJKVE   ());
            // CFacil is registered only when it is installed, so the cfacil key may be absent from
            // ChineseDictionaries.
            TryAddCFacil();
        }

        private void TryAddCFacil()
        {
            if (!CFacil.IsInstalled())
                return;

            CFacil cfacil = new CFacil();

            // The same object is also stored as Plugin on its wrapper, so that CheckUpdates can
            // start its version check.
            AddDictionary("cfacil", cfacil).Plugin = cfacil;
        }

        /// <summary>
        /// Registers a back end under key, replacing any earlier entry with that key. It opens the
        /// wrapper at once and returns it so callers can set further properties.
        /// </summary>
        ChineseDictionary AddDictionary
            (
                string key,
                IChineseDictionary dictionary
            )
        {
            var cd = new ChineseDictionary
                (
                    key,
                    dictionary
                );
            
            ChineseDictionaries[key] = cd;

            cd.Open();

            return cd;
        }

        /// <summary>
        /// Returns true only when at least one active dictionary was found and the filter setting
        /// is ALL_FOUND or FIRST_FOUND. An empty list or any other filter value, null included,
        /// makes UpdateDictionaries fall back to the defaults.
        /// </summary>
        private bool CheckActiveDictionaries()
        {
            string filter = Settings.Default.FilterDictionaries;

            if (ListDictionaries.Count == 0)
            {
                return false;
            }

            switch (filter)
            {
                case "ALL_FOUND"  : return true;
                case "FIRST_FOUND": return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Re-reads the active dictionaries from settings before refreshing the views, so the
        /// refreshed views see any settings change.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateAsync()
        {
            UpdateDictionaries();
            await ViewController.UpdateAsync();
        }

        private void UpdateDictionaries()
        {
            // Before Context exists nothing is selected, so an early call to InitDictionaries only
            // registers and opens the back ends.
            if (Context == null)
                return;
            
            // Semicolons become spaces, and Split with an empty separator array splits on white
            // space. So both "cedict;cfdict" and "cedict cfdict" give cedict and cfdict. An empty
            // piece from doubled separators simply fails the lookup below.
            string[] keys = Settings.Default
                .ActiveDictionaries
                .Replace(';', ' ')
                .Split(new char[] {});
            
            ListDictionaries = new List<IChineseDictionary>();

            // The order of keys in the setting becomes the order of ListDictionaries, which fixes
            // the first and second dictionary below.
            foreach (string key in keys)
            {
                if (ChineseDictionaries.ContainsKey(key))
                {
                    ChineseDictionary cd = ChineseDictionaries[key];

                    // A registered back end that failed to open is left out.
                    if (cd.IsOpened)
                    {
                        ListDictionaries.Add(cd.Dictionary);
                    }
                }
            }

            if (!CheckActiveDictionaries())
            {
                // Replaces both the active list and the filter with their setting defaults, then
                // rebuilds ListDictionaries from them.
                SetDefaultDictionaries();
            }

            if (Context != null)
            {
                // Number of active dictionaries

                Context.NumActiveDictionaries = ListDictionaries.Count;
            }

            // Index 0 is read without a count check, so at least one dictionary must be registered
            // and opened by this point.
            B = ListDictionaries[0];

            // Titles

            Context.FirstActiveDictionary  = ListDictionaries[0].Name;
            // The second title is null when only one dictionary is active.
            Context.SecondActiveDictionary = (ListDictionaries.Count >= 2)
                ? ListDictionaries[1].Name
                : null;

            foreach (IChineseDictionary cd in ListDictionaries)
            {
                // Each active back end gets the same speed mode and the current ModeVariants
                // value.
                cd.SetSpeed(Speeds.ParseAndLookup, ModeVariants);
            }
        }

        private void SetDefaultDictionaries()
        {
            // Set default options

            string default_value = Settings
                .Default
                .Properties["ActiveDictionaries"]
                .DefaultValue as string;

            // The defaults come from the settings schema, not from the user's stored values, so
            // this overwrites the user's choice.
            Settings.Default.ActiveDictionaries = default_value;

            // Set filter

            string default_filter = Settings
                .Default
                .Properties["FilterDictionaries"]
                .DefaultValue as string;

            Settings.Default.FilterDictionaries = default_filter;

            // Update

            string[] keys = default_value.Split(new char[]{});

            // Unlike in UpdateDictionaries, semicolons are not replaced here, so the default list
            // is split on white space only.
            ListDictionaries = new List<IChineseDictionary>();

            foreach (string key in keys)
            {
                if (ChineseDictionaries.ContainsKey(key))
                {
                    ChineseDictionary cd = ChineseDictionaries[key];

                    if (cd.IsOpened)
                    {
                        ListDictionaries.Add(cd.Dictionary);
                    }
                }
            }
        }

        public async System.Threading.Tasks.Task SetFilterDictionariesAsync
            (
                string filterDictionaries
            )
        {
            // UpdateAsync runs the selection again with the new filter. A filter other than
            // ALL_FOUND or FIRST_FOUND is reset to the default there.
            Settings.Default.FilterDictionaries = filterDictionaries;

            await UpdateAsync();
        }

        public void ReadFileWieger()
        {
            // Opens the indexed file set in the shared folder under GetDirData.
            WiegerReader = IndexedReader.Create
                (
                    GetDirData() + "\\shared",
                    "n",
                    "b",
                    true
                );

            // Walks every code point from U+3400 through U+9FA5 in order and reads one record for
            // each.
            for (int h = 0x3400; h <= 0x9FA5; h++)
            {
                // The % of a positive product keeps idRecord within 0..27778. The largest product,
                // 0x9FA5 * 12853 = 525,289,257, stays below int.MaxValue, so it never overflows.
                // The loop runs 27,558 times.
                int idRecord = h*12853%27779;

                // The result of each Read is not kept here.
                WiegerReader.Read(idRecord);
            }
        }

        /// <summary>
        /// Assigned by ReadFileWieger; it holds the reader that method opened.
        /// </summary>
        public IndexedReader WiegerReader;

        private void ReadFileKangxi()
        {
            using
            (
                StreamReader file = new StreamReader
                (
                    GetType()
                        .Assembly
                        .GetManifestResourceStream("SolriLix.data.kangxi.dat")
                )
            )
            {
                string line;

                while ((line = file.ReadLine()) != null)
                {
                    // Get the character

                    int pos = line.IndexOf('\t');

                    // Only the first character of the first field is used as the key. The whole
                    // remainder after the first tab is the definition.
                    char c = line.Substring(0, pos)[0];

                    // Get the definition

                    string def = line.Substring(pos + 1);
                    
                    // Because this is an indexer assignment, a repeated character keeps the last
                    // definition read.
                    DictKangxi[c] = def;
                }
            }
        }

        // Notifications
        //
        // FUNCTIONS : Add a notification, Check updates

        public List<NotificationEntry> ListNotifications = new List<NotificationEntry>();

        public void AddNotification(string title, string text, string url, string comments)
        {
            ListNotifications.Add
                (
                    new NotificationEntry
                    (
                        title,
                        text,
                        url,
                        comments
                    )
                );

            // Context must be set before any notification is added, because it is dereferenced
            // here on every addition.
            Context.NumNotifications = ListNotifications.Count;
        }

        /// <summary>
        /// Fetches the version document, sending a User-Agent that identifies the client, and turns
        /// the reply into notifications. Any failure, including having no network, ends the method
        /// quietly.
        /// </summary>
        private async System.Threading.Tasks.Task CheckAppUpdatesAsync
            (
                string name,
                string id
            )
        {
            try
            {
                using (HttpClientHandler handler = new HttpClientHandler())
                using (HttpClient client = new HttpClient(handler))
                {
                    Version appVersion = Assembly
                        .GetExecutingAssembly()
                        .GetName()
                        .Version;

                    // Example: assembly version 2.5.7 gives 2.05.07. The revision part is not
                    // sent.
                    string version = string.Format
                        (
                            "{0:D}.{1:D2}.{2:D2}",
                            appVersion.Major,
                            appVersion.Minor,
                            appVersion.Build
                        );

                    // The values gathered below form the User-Agent, for example "SolriLix/2.05.07
                    // (fr, c:ab12, w:6.1.7601.65536, d:cedict cfdict)".
                    string langStats = GetLangStats();

                    // Stays empty if the WMI lookup below fails for any reason.
                    string drive_hash = "";

                    // Drive hash

                    try
                    {
                        var drive_letter                       = "C";
                        var disk                    = new System.Management.ManagementObject
                            (
                                "win32_logicaldisk.deviceid=\"" + drive_letter + ":\""
                            );
                        disk.Get ();
                        var volume_serial                      = disk["VolumeSerialNumber"].ToString();
                        
                        // Keeps the last four characters of the volume serial, in lower case. A
                        // serial shorter than four characters throws, and drive_hash stays empty.
                        drive_hash = volume_serial.Substring(volume_serial.Length - 4).ToLower();
                    }
                    catch (Exception)
                    {
                    }

                    // System version

                    var osVersion  = Environment.OSVersion.Version;

                    // Get the active dictionaries

                    var activeDictionaries = Settings.Default.ActiveDictionaries.Replace(';', ' ');

                    // User-Agent

                    client.DefaultRequestHeaders.Add
                    (
                        "User-Agent",
                        name + "/" + version
                            + " (" + langStats + ", "
                            + "c" + ":" + drive_hash + ", "
                            + "w" + ":" + osVersion + ", "
                            + "d" + ":" + activeDictionaries
                            + ")"
                    );

                    // GetUrlVersion picks either the local test address or the public one; see
                    // GetUrl.
                    Uri uri = new Uri
                    (
                        GetUrlVersion(),
                        UriKind.RelativeOrAbsolute
                    );

                    var response = await client.GetAsync(uri);

                    // Any status other than 200 is treated as having no data.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        // Serveur updates unavailable
                        
                        return;
                    }

                    var allData = await response
                        .Content
                        .ReadAsStringAsync();

                    // Element(id) returns the root only when its name equals id, which
                    // CheckUpdates passes as solrilix. Otherwise doc is null, and both checks
                    // below fail inside their own try blocks.
                    var doc = XDocument
                        .Parse(allData)
                        .Element(id);

                    // The version notice is added before the server's other notifications, so it
                    // comes first in ListNotifications.
                    CheckAppVersion (doc);

                    CheckNotifications (doc);
                }
            }
            catch (Exception)
            {
                // continue
                
                return;
            }
        }

        /// <summary>
        /// Expects notification elements that contain item elements. Each item carries a title, a
        /// text element with a url attribute, and comments.
        /// </summary>
        private void CheckNotifications(XElement root)
        {
            try
            {
                var notifications 
                    =
                    from notification in root
                    .Elements("notification")
                    select
                        notification;

                // Extract all notifications
                
                foreach (var rnotification in notifications)
                {
                    var listNotifications 
                        =
                        from notification in rnotification.Elements("item")
                        select notification;
                    
                    foreach (var notification in listNotifications)
                    {
                        // Items without a lang attribute are shown for every language. Items that
                        // have one are kept only when it equals the current Lang setting.
                        var attr = notification.Attribute("lang");

                        if (attr != null)
                        {
                            if (attr.Value != Settings.Default.Lang)
                            {
                                // Langage différent : on passe.

                                continue;
                            }
                        }

                        string title    = notification.Element("title"   ).Value;
                        string text     = notification.Element("text"    ).Value;
                        // The link is read from the url attribute of the text element, not from an
                        // element of its own.
                        string url      = notification.Element("text"    ).Attribute("url").Value;
                        string comments = notification.Element("comments").Value;
                        
                        // An item that lacks any of these elements or the url attribute throws.
                        // The outer catch then ends the whole loop, so later items are not added
                        // while earlier ones stay.
                        AddNotification (title, text, url, comments);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        public string FormatDate(DateTime date)
        {
            // Gives the day without a leading zero, the current culture's month abbreviation and
            // the four-digit year.
            return date.ToString("d MMM yyyy");
        }

        public string FormatVersion(Version version)
        {
            // Build is -1 for a version built from two parts, so new Version("2.5") gives 2.05.
            // Version 2.5.0 also gives 2.05, while 2.5.7 gives 2.05.07.
            if (version.Build <= 0)
            {
                return string.Format
                    (
                        "{0:D}.{1:D2}",
                        version.Major,
                        version.Minor
                    );
            }
            else
            {
                return string.Format
                    (
                        "{0:D}.{1:D2}.{2:D2}",
                        version.Major,
                        version.Minor,
                        version.Build
                    );
            }
        }

        private void Application_Exit(
            object sender,
            ExitEventArgs e)
        {
            // Persists every setting changed during the session, then saves ratings and history.
            Settings.Default.Save();

            RatingsTools.Save();
            History.HistoryTools.Save();
        }

        public async System.Threading.Tasks.Task ShowViewAboutAsync()
        {
            // The about, credits and disclaimer views are created anew on every call, unlike the
            // cached views.
            await ViewController.SetMasterViewAsync
                (
                    About.AboutView.Create()
                );
        }

        public async System.Threading.Tasks.Task ShowViewCreditsAsync()
        {
            await ViewController.SetMasterViewAsync
                (
                    Credits.CreditsView.Create()
                );
        }

        public async System.Threading.Tasks.Task ShowViewDisclaimerAsync()
        {
            await ViewController.SetMasterViewAsync
                (
                    Disclaimer.DisclaimerView.Create()
                );
        }

        /// <summary>
        /// msg becomes the message box caption and is passed to the error view, while x.Message is
        /// the text of the box.
        /// </summary>
        public async System.Threading.Tasks.Task ShowErrorAsync
            (
                Exception x,
                string msg = null
            )
        {
            // Assumes that the main window exists and is a MainWindow.
            MainWindow main = Current.MainWindow as MainWindow;

            // Cacher l'animation de chargement
            
            main.HideLoader();

            // MessageBox.Show blocks until the user closes the box, so the error view appears only
            // after that.
            MessageBox.Show
                (
                    main,
                    x.Message,
                    msg,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );

            await ShowViewErrorAsync(x, msg);
        }

        private async System.Threading.Tasks.Task ShowViewErrorAsync
            (
                Exception x,
                string msg
            )
        {
            // The error view is reused, and SetError replaces the previous error on each call.
            if (m_viewError == null)
            {
                m_viewError = new ErrorView();
            }

            m_viewError.SetError(x, msg);

            await ViewController.SetMasterViewAsync(m_viewError);
        }

        ErrorView m_viewError;

        public async System.Threading.Tasks.Task ShowViewHistoryAsync()
        {
            if (m_historyView == null)
            {
                m_historyView = new History.HistoryView();
            }

            await ViewController.SetMasterViewAsync
                (
                    m_historyView
                );
        }

        History.HistoryView m_historyView = null;

        public async System.Threading.Tasks.Task ShowViewHomeAsync()
        {
            // The home view's language is fixed when the view is first created, so a later change
            // of Lang does not replace it during this run. Any language other than fr gets the
            // English view.
            if (m_viewHome == null)
            {
                // Récupérer la langue à utiliser
                
                if (Settings.Default.Lang == "fr")
                {
                    m_viewHome = new Home.fr.HomeView();
                }
                else
                {
                    m_viewHome = new Home.en.HomeView();
                }
            }

            await ViewController.SetMasterViewAsync
                (
                    m_viewHome
                );
        }

        Home.HomeViewBase m_viewHome;

        // Fonctions

        public async System.Threading.Tasks.Task ParseTextAsync(string text)
        {
            await ShowTabTextByTextAsync(text);
        }

        public async System.Threading.Tasks.Task ParseFileAsync(string path)
        {
            await ShowTabTextByPathAsync(path);
        }

        private async System.Threading.Tasks.Task ShowTabTextByTextAsync(string text)
        {
            // Showing the reader view first points FrameTabs at its tab control, which the
            // insertions below use.
            await ShowViewTextsAsync();

            // Pasted text always gets a new tab, because its key comes from a fresh document index
            // and so never matches an open tab.
            int doc_index    = TabModels.GetNextDocIndex();
            var tm           = new ParseModel (ParseModel.GetKey(doc_index), doc_index);
            // The model and the tab item go in at the same index, so TabModels.Items and
            // FrameTabs.Items stay parallel. The path-based methods later use a model's index to
            // find its tab.
            var index        = TabModels.GetInsertionIndex(tm);

            TabModels      .Items.Insert(index, tm);

            // Content
            var tabItem      = new ParseTabItem();

            tabItem.DataContext
                = tm;

            (Current.MainWindow as MainWindow).FrameTabs.Items.Insert(index, tabItem);
            // Refreshes the IsTab flag now that a tab exists.
            CheckTabs();

            tabItem.IsSelected
                = true;

            // The text is parsed before UpdateAsync refreshes the tab.
            tabItem.ParseText(text);
            await tabItem.UpdateAsync();
        }

        public async System.Threading.Tasks.Task ShowTabTextByPathAsync(string path)
        {
            await ShowViewTextsAsync();
            
            ParseTabItem tabItem;
            // A document index is requested even when an open tab is reused below.
            int    doc_index = TabModels.GetNextDocIndex();
            var    key       = ParseModel.GetKey(path);
            // The key comes from the path, so a file that already has a tab is found by its index
            // and that tab is reused.
            int    index     = TabModels.IndexOf(key);
            
            if (index >= 0)
            {
                // Return the model
                
                tabItem        = (Current.MainWindow as MainWindow).FrameTabs.Items[index] as ParseTabItem;
            }
            else
            {
                var tm         = new ParseModel (key, doc_index);

                index          = TabModels.GetInsertionIndex(tm);
                TabModels      .Items.Insert(index, tm);
                
                tabItem        = new ParseTabItem();
                tabItem.DataContext = tm;
                (Current.MainWindow as MainWindow).FrameTabs.Items.Insert(index, tabItem);
                CheckTabs();
            }

            // ParseFile runs for reused tabs as well as new ones.
            tabItem.ParseFile(path);
            tabItem.IsSelected = true;
            
            await tabItem.UpdateAsync();
        }

        /// <summary>
        /// Opens a tracks file (.yin) in a track editor tab, under the key and with the icon that
        /// XdText.SetMedia gives its model; a file that is already open gets its tab back.
        /// </summary>
        public async System.Threading.Tasks.Task ShowTabTracksByPathAsync(string path)
        {
            await ShowViewTextsAsync();

            // The key is built from the EditTracks view type and the path, so a second request for
            // the same file finds the existing model.
            var key   = TabModels.GetKey(ViewTypes.EditTracks, path);
            int index = TabModels.IndexOf(key);

            if (index < 0)
            {
                var tm = new Media.EditTracksModel(key, TabModels.GetNextDocIndex(), "/Shared/Images/icons/media_pale_16.png", path);

                index  = TabModels.GetInsertionIndex(tm);
                // The model and the tab go in at the same index, which keeps the two lists
                // parallel for the selection below.
                TabModels.Items.Insert(index, tm);
                (Current.MainWindow as MainWindow).FrameTabs.Items.Insert(index, new Media.EditTracksTabItem { DataContext = tm });
                CheckTabs();
            }

            ((Current.MainWindow as MainWindow).FrameTabs.Items[index] as TabItem).IsSelected = true;
        }

        public async System.Threading.Tasks.Task ShowMainTextAsync()
        {
            // Returns quietly when no tab control is set or when the selected tab is not a text
            // tab.
            var tab = (Current.MainWindow as MainWindow).FrameTabs;

            if (tab == null)
                return;

            var tabItem = tab.SelectedItem as ParseTabItem;

            if (tabItem == null)
                return; // Error
            
            await ShowViewTextsAsync();

            var view = tabItem.Content as ParseView;

            // T is stored as the opening mode after the switch; ShowMainListAsync stores L the
            // same way.
            await view.ShowMainTextAsync();

            // Remember mode
            
            Settings.Default.OpeningMode = "T";
        }

        public async System.Threading.Tasks.Task ShowMainListAsync()
        {
            var tab       = (Current.MainWindow as MainWindow).FrameTabs;

            if (tab == null)
                return;

            var tabItem = tab.SelectedItem as ParseTabItem;

            if (tabItem == null)
                return; // Error
            
            await ShowViewTextsAsync();

            var view = tabItem.Content as ParseView;

            await view.ShowMainListAsync();

            // Remember mode
            
            Settings.Default.OpeningMode = "L";
        }

        public void CheckTabs()
        {
            // IsTab is true while at least one tab is open.
            Context.IsTab = (Current.MainWindow as MainWindow).FrameTabs.Items.Count > 0;
        }

        public async System.Threading.Tasks.Task ShowViewRatingsAsync()
        {
            if (m_viewRatings == null)
            {
                m_viewRatings = new RatingsView();
            }

            await ViewController.SetMasterViewAsync(m_viewRatings);
        }

        RatingsView m_viewRatings = null;

        public async System.Threading.Tasks.Task ShowViewTextsAsync()
        {
            if (m_readerView == null)
            {
                // The reader view is created once, but its tab control is assigned to FrameTabs on
                // every call, and the tab-opening methods rely on that.
                m_readerView = new ReaderView();
            }

            (Current.MainWindow as MainWindow).FrameTabs = m_readerView.TabControl;

            await ViewController.SetMasterViewAsync(m_readerView);
        }

        ReaderView m_readerView = null;

        public async System.Threading.Tasks.Task ShowViewSearchAsync(string w = null)
        {
            if (m_viewSearch == null)
            {
                m_viewSearch = new SearchView();

                // Build the text to search
                
                string search_text = Settings.Default.SearchText;

                // The saved search text is used only on the first call, when the view is created
                // and no word is given. Later calls without a word show the view without
                // searching.
                if (w == null && !string.IsNullOrEmpty(search_text))
                {
                    w = Settings.Default.SearchText;
                }
            }

            await ViewController.SetMasterViewAsync(m_viewSearch);
            
            if (!string.IsNullOrEmpty(w))
            {
                await m_viewSearch.SearchAsync(w);
            }
        }

        SearchView m_viewSearch;

        public async System.Threading.Tasks.Task ShowViewSeriesAsync
            (
                string query,
                bool   addToHistory
            )
        {
            if (m_viewSeries == null)
            {
                m_viewSeries = FrameSeries.Create ();
            }

            await ViewController.SetMasterViewAsync(m_viewSeries);

            // A null query only brings the series view forward.
            if (query != null)
            {
                await m_viewSeries.ShowSeriesAsync(query, addToHistory);
            }
        }

        FrameSeries m_viewSeries;

        /// <summary>
        /// Fills the colour and weight placeholders of an HTML template for the current scheme.
        /// Each Replace leaves the text unchanged when its placeholder is absent.
        /// </summary>
        public string CheckColorScheme(string html)
        {
            if (IsDarkMode())
            {
                html = html.Replace("%BACKGROUND_COLOR%"       ,                                 "#222222" );
                html = html.Replace("%LABEL_COLOR%"            ,                                 "#D4D4D4" );
                html = html.Replace("%LINK_COLOR%"             ,                                 "#479EFC" );
                html = html.Replace("%ITEM_HEADER_COLOR%"      ,                                 "lightsteelblue" );
                html = html.Replace("%BACKGROUND_ITEM_HEADER_BACKGROUND%"
                    ,                                 "#333333" );
                html = html.Replace("%CHINESE_COLOR%"          ,                                 "#D4D4D4" );
                html = html.Replace("%PINYIN_COLOR%"           ,                                 "#A0A0A0" );
                html = html.Replace("%SELECTION_COLOR%"        ,                                 "lightgoldenrodyellow" );
                html = html.Replace("%BACKGROUND_POPUP_COLOR%" ,                                 "#2A2A2A" );
                html = html.Replace("%SEPARATOR_COLOR%"        ,                                 "gray" );
                html = html.Replace("%BACKGROUND_SELECTION_COLOR%",                              "blue" );
                html = html.Replace("%ALT_SELECTION_COLOR%"    ,                                 "gold" );
                html = html.Replace("%BODY_FONT_WEIGHT%"       ,                                 "300" );
            }
            else
            {
                html = html.Replace("%BACKGROUND_COLOR%"       ,                                 "white" );
                html = html.Replace("%LABEL_COLOR%"            ,                                 "black" );
                html = html.Replace("%LINK_COLOR%"             ,                                 "#015DD5" );
                html = html.Replace("%ITEM_HEADER_COLOR%"      ,                                 "dodgerblue" );
                html = html.Replace("%BACKGROUND_ITEM_HEADER_BACKGROUND%"
                    ,                                 "ghostwhite" );
                html = html.Replace("%CHINESE_COLOR%"          ,                                 "#005DD5" );
                html = html.Replace("%PINYIN_COLOR%"           ,                                 "gray" );
                html = html.Replace("%SELECTION_COLOR%"        ,                                 "royalblue" );
                html = html.Replace("%BACKGROUND_POPUP_COLOR%" ,                                 "white" );
                html = html.Replace("%SEPARATOR_COLOR%"        ,                                 "#D0F0FF" );
                html = html.Replace("%BACKGROUND_SELECTION_COLOR%",                              "yellow" );
                html = html.Replace("%ALT_SELECTION_COLOR%"    ,                                 "dodgerblue" );
                html = html.Replace("%BODY_FONT_WEIGHT%"       ,                                 "400" );

                // Drops the first three characters of the setting's text and prefixes #; for
                // example, #FF1E90FF becomes #1E90FF.
                var foregroundB = "#" + Settings.Default.ForegroundB.ToString().Substring(3);
                var foregroundC = "#" + Settings.Default.ForegroundC.ToString().Substring(3);
                
                // Only the light scheme fills the %FOREGROUND_B% and %FOREGROUND_C% placeholders.
                html = html.Replace("%FOREGROUND_B%"       ,                                 foregroundB );
                html = html.Replace("%FOREGROUND_C%"       ,                                 foregroundC );
            }

            return html;
        }

        public bool IsDarkMode()
        {
            return false;
        }

        /// <summary>
        /// Debug and Release use the test URL. Otherwise the real URL is returned unless the
        /// registry marker below matches, in which case the result depends on the install
        /// directory.
        /// </summary>
        private string GetUrl
            (
                string urlTest  ,
                string urlReal  ,
                string publisher,
                string appName
            )
        {
            // Test

            switch (VersionType)
            {
                case VersionTypes.Debug:
                case VersionTypes.Release:
                    return urlTest;
            }

            // Check if true install
            
            bool certify = false;
            
            // Check root

            Microsoft.Win32.RegistryKey key_parent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey
                (
                    @"Software\SolriLix"
                );
            
            if (key_parent != null)
            {
                object test = key_parent.GetValue
                    (
                        "hc465eb"
                    );

                key_parent.Close();

                // The marker counts only when the value exists and equals the fixed number.
                certify = (test != null) && ((int) test == 0x0E2DB6);
            }

            if (!certify)
            {
                // Without the marker, the real URL is returned no matter where the program runs.
                return urlReal;
            }

            // Check the install directory

            string path = System.IO.Path
                .GetDirectoryName(Assembly.GetEntryAssembly().Location);
            
            // Check if an install already exists

            string install_dir = null;

            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey
                (
                    @"Software\" + publisher + @"\" + appName
                );
            
            if (key != null)
            {
                install_dir = key.GetValue("InstallDir") as string;

                key.Close();
            }

            // With the marker present, the real URL is returned only when InstallDir equals the
            // executable's folder. A missing publisher key or InstallDir leaves install_dir null,
            // and the test URL is returned.
            return (path == install_dir) ? urlReal : urlTest;
        }

        // Navigation

        public async System.Threading.Tasks.Task ShowWordAsync
            (
                string traditional,
                string simplified,
                bool addToHistory = true
            )
        {
            await (Current.MainWindow as MainWindow)
                .ShowWordAsync(traditional, simplified, addToHistory);
        }

        public async System.Threading.Tasks.Task GoBackAsync()
        {
            // A null item means there is nothing further back, and nothing changes.
            var item = History.HistoryTools.GoBack();

            if (item == null)
                return;

            // Passing false keeps the move back or forward from adding a new history entry.
            await ShowWordAsync(item.Traditional, item.Simplified, false);
        }

        public async System.Threading.Tasks.Task GoForwardAsync()
        {
            var item = History.HistoryTools.GoForward();

            if (item == null)
                return;

            await ShowWordAsync(item.Traditional, item.Simplified, false);
        }

        // Chemins d'accès

        public string AppData
        {
            // FR: Attention ! Ce dossier DOIT correspondre avec les données installées !
            
            get
            {
                // Gives %APPDATA%\SolriLix\SolriLix for the current user.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                    + @"\"
                    + @"SolriLix"
                    + @"\"
                    + @"SolriLix";
            }
        }

        // Startup

        public void InitIndex()
        {
            Assembly assembly = GetType().Assembly;

            // Charset

            using(StreamReader file = new StreamReader(assembly.GetManifestResourceStream("SolriLix.data.s.dat")))
            {
                // The whole simplified-character table is kept as one string.
                SimplifiedChars = file.ReadToEnd();
            }

            // Files

            ReadFileHsk();
            // Both embedded tables are read before the history, icon, ratings and Howell services
            // start below.
            ReadFileKangxi();

            // Historiques

            History.HistoryTools.Startup();

            // Service d'obtention de l'URL des icônes des sites web
            
            ExtractIcon.Startup();

            // Lire le fichier des synonymes traditionels

            using(StreamReader file = new StreamReader(assembly.GetManifestResourceStream("SolriLix.data.t.dat")))
            {
                string line;

                while ((line = file.ReadLine()) != null)
                {
                    // The first character of each line is the key and the rest of the line is the
                    // value. A repeated first character keeps the last line, and an empty line
                    // throws on line[0].
                    TraditionalCharacters[line[0]] = line.Substring(1);
                }
            }

            RatingsTools.Startup();

            Series.HowellTools.Startup();
        }

        public void CompleteInitialization()
        {
            CheckUpdates();
        }

        // Etiquette de version

        public static VersionTypes VersionType = GetVersionType();

        private static VersionTypes GetVersionType()
        {
            // An attached debugger gives Release, which GetUrl and GetDirData treat like Debug;
            // otherwise the result is Install.
            return Debugger.IsAttached
                ? VersionTypes.Release
                : VersionTypes.Install;
        }

        private void CheckUpdates()
        {
            // This call is not awaited, and the method catches its own exceptions, so startup
            // continues once the method reaches its first await.
            CheckAppUpdatesAsync("SolriLix", "solrilix");

            // Mettre à jour cfacil

            if (ChineseDictionaries.ContainsKey("cfacil"))
            {
                // The cfacil entry exists only when CFacil was installed at registration. Its
                // version check is also started without waiting.
                ChineseDictionaries["cfacil"].Plugin.CheckVersionAsync();
            }
        }

        private void CheckAppVersion(XElement root)
        {
            try
            {
                // A missing version element or id attribute throws, and the catch below absorbs
                // it, so no notice is added.
                var version = root.Element("version");

                // Current version

                var cur_version = Assembly.GetExecutingAssembly().GetName().Version;
                
                // Get version from xml

                var new_version   = new Version(version.Attribute("id").Value);
                bool check_update = false;

                if (new_version.Major > cur_version.Major)
                {
                    check_update = true;
                }
                else
                {
                    if (new_version.Major == cur_version.Major)
                    {
                        if (new_version.Minor > cur_version.Minor)
                        {
                            check_update = true;
                        }
                        else if (new_version.Minor == cur_version.Minor)
                        {
                            if (new_version.Build > cur_version.Build)
                            {
                                check_update = true;
                            }
                        }
                    }
                }
                
                if (!check_update)
                {
                    // No  update
                    
                    return;
                }

                // Features

                StringBuilder sb = new StringBuilder ();

                var features
                    = from x in version.Elements("features")
                      select x;

                foreach (var feature in features)
                {
                    var attr = feature.Attribute("lang");

                    // Features without a lang attribute are always included, and those with one
                    // only for the current language. Their texts are joined with no separator.
                    if (attr != null) // Langue précisée
                    {
                        if (attr.Value != Settings.Default.Lang)
                        {
                            // Langue différente : on passe
                            
                            continue;
                        }
                    } // Pas de langue précisée

                    sb.Append(feature.Value);
                }

                // Indiquer la mise à jour
                
                AddNotification
                    (
                        Settings.Default.AppName,
                        string.Format
                            (
                                FindResource("s_Version_Available") as string,
                                FormatVersion(new_version)
                            ),
                        GetUrlUpdates(),
                        sb.ToString()
                    );
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private string GetUrlVersion()
        {
            var key       = "SolriLix";
            var urlTest   = @"http://localhost/solrilix/windows/version.php";
            var urlReal   = @"https://www.hanzi-updates.example/windows/version.php";
            // The publisher and the application name are both SolriLix for the InstallDir lookup
            // in GetUrl.
            var urlResult = GetUrl(urlTest, urlReal, key, key);

            return urlResult;
        }

        private string GetUrlUpdates()
        {
            string key       = "SolriLix";
            string urlTest   = @"http://localhost/solrilix/windows/";
            string urlReal   = @"https://www.hanzi-updates.example/windows/";
            string urlResult = GetUrl(urlTest, urlReal, key, key);

            return urlResult;
        }

        /// <summary>
        /// Debug and Release keep data in the Documents folder, in the folder named by
        /// DirSolriLixDebug. An installed copy uses the machine-wide application data folder and
        /// DirSolriLixInstall.
        /// </summary>
        public static string GetDirData()
        {
            // Check root

            switch (VersionType)
            {
                case VersionTypes.Debug:
                case VersionTypes.Release:
                    // DEBUG

                    return Environment.GetFolderPath (Environment.SpecialFolder.Personal)
                                               + @"\" + Settings.Default.DirSolriLixDebug;

                default:
                    // INSTALLATION
                    
                    return Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData)
                                               + @"\" + Settings.Default.DirSolriLixInstall;
            }
        }

        public string GetLangStats()
        {
            // The language field in the User-Agent is just the current Lang setting.
            return Settings.Default.Lang;
        }

        // Report Pages

        public async System.Threading.Tasks.Task ShowViewReportAsync()
        {
            // The report, scores and tests views are each created once and then reused.
            if (m_viewReport == null)
            {
                m_viewReport = new ReportView ();
            }

            await ViewController.SetMasterViewAsync(m_viewReport);
        }

        ReportView m_viewReport;

        public async System.Threading.Tasks.Task ShowViewScoresAsync()
        {
            if (m_viewScores == null)
            {
                m_viewScores = new ScoresView ();
            }

            await ViewController.SetMasterViewAsync(m_viewScores);
        }

        ScoresView m_viewScores;

        public async System.Threading.Tasks.Task ShowViewTestsAsync()
        {
            if (m_viewTests == null)
            {
                m_viewTests = TestsView.Create ();
            }

            await ViewController.SetMasterViewAsync(m_viewTests);
        }

        TestsView m_viewTests;
    }
}
