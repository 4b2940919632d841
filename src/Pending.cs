// Placeholders: the declarations of the types not yet written, so that all of src compiles.
// Each section is the issue that writes its types; each member throws until then.
using SolriLix.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

// Issue 3

namespace SolriLix
{
    public class AppContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public Visibility LoaderVisibility { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsAppInited { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsTab { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int NumActiveDictionaries { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string FirstActiveDictionary { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string SecondActiveDictionary { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int NumNotifications { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsActiveRefText { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsHover { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public class SingleInstance
    {
        public SingleInstance(Guid identifier) { }
        public bool IsFirstInstance => throw new NotImplementedException();
        public event EventHandler<SingleInstanceGenericEventArgs<string>> ArgumentsReceived;
        public void ListenForArgumentsFromSuccessiveInstances() => throw new NotImplementedException();
        public void PassArgumentsToFirstInstance(string argument) => throw new NotImplementedException();
    }

    public class ListTabModels
    {
        public System.Collections.ObjectModel.ObservableCollection<TabModel> Items => throw new NotImplementedException();
        public int GetNextDocIndex() => throw new NotImplementedException();
        public int GetInsertionIndex(TabModel model) => throw new NotImplementedException();
        public int IndexOf(string key) => throw new NotImplementedException();
        public string GetKey(ViewTypes type, string path) => throw new NotImplementedException();
        public string GetKey(ViewTypes type, int docIndex) => throw new NotImplementedException();
    }

    public class ChineseDictionary
    {
        public ChineseDictionary(string key, IChineseDictionary x) => throw new NotImplementedException();
        public bool Open() => throw new NotImplementedException();
        public bool IsOpened => throw new NotImplementedException();
        public IChineseDictionary X => throw new NotImplementedException();
        public Dictionaries.IChineseDictionaryPlugin P { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }
}

namespace SolriLix.Hsk
{
    public class HskWord
    {
        public HskWord(int level, int nbSwrit, int nbTraits, int index, int nbGuid, string radical, string flashCards) => throw new NotImplementedException();
        public int Level { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int LevelOld => throw new NotImplementedException();
    }
}

namespace SolriLix.Home
{
    public class HomeViewBase : UserControl
    {
    }
}

namespace SolriLix.Home.en
{
    public class HomeView : HomeViewBase
    {
        public HomeView() => throw new NotImplementedException();
    }
}

namespace SolriLix.Home.fr
{
    public class HomeView : HomeViewBase
    {
        public HomeView() => throw new NotImplementedException();
    }
}

namespace SolriLix.Error
{
    public class ErrorView : UserControl
    {
        public ErrorView() => throw new NotImplementedException();
    }
}

// Issue 4

namespace SolriLix.Dictionaries
{
    internal class BasicDict : BaseDict, IChineseDictionary, ITestDictionary
    {
        protected string m_id;
        protected string m_name;
        protected string m_shortName;
        protected string m_description;
        protected bool m_isPureTraditionalLookup;

        public virtual string GetCredits() => throw new NotImplementedException();
        protected virtual string EnhanceXml(int id, string xml) => throw new NotImplementedException();

        public bool Open() => throw new NotImplementedException();
        public void SetSpeed(Speeds speed, string mode) => throw new NotImplementedException();
        public Speeds GetSpeed() => throw new NotImplementedException();
        public string ID => throw new NotImplementedException();
        public string Name => throw new NotImplementedException();
        public string ShortName => throw new NotImplementedException();
        public string Publisher => throw new NotImplementedException();
        public string Description => throw new NotImplementedException();
        public string Version => throw new NotImplementedException();
        public DateTime Date => throw new NotImplementedException();
        public int NumEntries => throw new NotImplementedException();
        public string Logo => throw new NotImplementedException();
        public string UrlPublisher => throw new NotImplementedException();
        public string UrlCredits => throw new NotImplementedException();
        public string UrlUpdates => throw new NotImplementedException();
        public string UrlSupport => throw new NotImplementedException();
        public string Tags => throw new NotImplementedException();
        public string LabelTags => throw new NotImplementedException();
        public string LabelListItems => throw new NotImplementedException();
        public string GetSubItems(string tag) => throw new NotImplementedException();
        public void OpenIndex() => throw new NotImplementedException();
        public int ReadIndex(string needle, string sSearch, Searches options) => throw new NotImplementedException();
        public void CloseIndex() => throw new NotImplementedException();
        public bool GetIndexEntry(int idEntry, IIndexEntry e) => throw new NotImplementedException();
        public string GetTraditionalWord(int idTraditional, string w) => throw new NotImplementedException();
        public string GetSimplifiedWord(int idSimplified, string w) => throw new NotImplementedException();
        public int GetMaxLength(int c) => throw new NotImplementedException();
        public bool IsPureTraditionalLookup => throw new NotImplementedException();
        public string GetExtrasTraditional(int id) => throw new NotImplementedException();
        public string GetExtrasSimplified(int id) => throw new NotImplementedException();
        public void OpenHsk(int level, bool isTraditional) => throw new NotImplementedException();
        public string ReadHsk() => throw new NotImplementedException();
        public void CloseHsk() => throw new NotImplementedException();
        public HashSet<string> GetListHsk(int level, bool isTraditional) => throw new NotImplementedException();
    }
}

namespace SolriLix.Dictionaries.NsCFDict
{
    public class Credits : UserControl
    {
    }
}

namespace SolriLix.Dictionaries.NsCJKVE
{
    public class Credits : UserControl
    {
    }
}

namespace SolriLix.Dictionaries.NsDDB
{
    public class Credits : UserControl
    {
    }
}

namespace SolriLix.Dictionaries.NsHanDeDict
{
    public class Credits : UserControl
    {
    }
}

// Issue 5

namespace SolriLix.Lists
{
    public class ListEntry : IndexEntry
    {
        public int RankActiveDictionary { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Length { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public class ListContext
    {
        public bool IsValidData() => throw new NotImplementedException();
        public bool IsValidFilter() => throw new NotImplementedException();
        public void Update() => throw new NotImplementedException();
    }

    public class TagEntry : INotifyPropertyChanged
    {
        public TagEntry(string id, string desc) => throw new NotImplementedException();
        public event PropertyChangedEventHandler PropertyChanged;
        public string ID => throw new NotImplementedException();
        public bool IsChecked { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public static class SmartDataGrid
    {
        public static RoutedUICommand ToggleColumnHskWordCommand => throw new NotImplementedException();
        public static RoutedUICommand ToggleColumnHskCharsCommand => throw new NotImplementedException();
        public static RoutedUICommand ToggleColumnHskOldCommand => throw new NotImplementedException();
        public static RoutedUICommand ToggleColumnRatingCommand => throw new NotImplementedException();
        public static RoutedUICommand SetRating0Command => throw new NotImplementedException();
        public static RoutedUICommand SetRating1Command => throw new NotImplementedException();
        public static RoutedUICommand SetRating2Command => throw new NotImplementedException();
        public static RoutedUICommand SetRating3Command => throw new NotImplementedException();
        public static void SetContextMenu(DataGrid grid) => throw new NotImplementedException();
        public static void SetInitialRanks(DataGrid grid, string column, ListSortDirection direction) => throw new NotImplementedException();
        public static void SetFilter(DataGrid grid) => throw new NotImplementedException();
        public static void UpdateRatings(DataGrid grid) => throw new NotImplementedException();
        public static Task SelectFirstItemAsync(DataGrid grid) => throw new NotImplementedException();
        public static Task MouseUpAsync(DataGrid grid) => throw new NotImplementedException();
        public static void SelectionChanged(DataGrid grid) => throw new NotImplementedException();
        public static void Sort(DataGrid grid, MouseButtonEventArgs e) => throw new NotImplementedException();
        public static void ContextMenuOpening(DataGrid grid) => throw new NotImplementedException();
        public static void ContextMenuClosing() => throw new NotImplementedException();
        public static Task SetRatingAsync(DataGrid grid, int rating) => throw new NotImplementedException();
        public static void CopyCommand_Executed(DataGrid grid) => throw new NotImplementedException();
        public static bool CanUndoRating() => throw new NotImplementedException();
        public static bool CanRedoRating() => throw new NotImplementedException();
        public static Task UndoRatingAsync() => throw new NotImplementedException();
        public static Task RedoRatingAsync() => throw new NotImplementedException();
    }
}

namespace SolriLix.Stats
{
    public class NoDiacritics
    {
        public string ToString(string s) => throw new NotImplementedException();
    }
}

namespace SolriLix.ScoresLists
{
    public static class SmartListView
    {
        public static Task SelectionChanged(ListView list) => throw new NotImplementedException();
    }
}

namespace SolriLix.Ratings
{
    public class RatingsItem
    {
        public int S { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int N { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public DateTime T { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public static class RatingsTools
    {
        public static void Startup() => throw new NotImplementedException();
        public static void Save() => throw new NotImplementedException();
        public static Task SetScoreAsync(string word, int score) => throw new NotImplementedException();
        public static Task SetRatingAsync(string word, int rating, bool flag) => throw new NotImplementedException();
        public static void ClearUndo() => throw new NotImplementedException();
    }

    public class RatingsView : UserControl
    {
        public RatingsView() => throw new NotImplementedException();
    }
}

namespace SolriLix.Scores
{
    public class ScoresView : UserControl
    {
        public ScoresView() => throw new NotImplementedException();
    }
}

namespace SolriLix.History
{
    public class HistoryItem
    {
        public string Chinese => throw new NotImplementedException();
        public DateTime TimeStamp => throw new NotImplementedException();
        public string Traditional => throw new NotImplementedException();
        public string Simplified => throw new NotImplementedException();
    }

    public class HistoryEntry : Lists.ListEntry
    {
        public HistoryEntry(int rankActiveDictionary, DateTime timeStamp, int period) => throw new NotImplementedException();
    }

    public static class HistoryTools
    {
        public static void Startup() => throw new NotImplementedException();
        public static void Save() => throw new NotImplementedException();
        public static void AddWord(string t, string s) => throw new NotImplementedException();
        public static List<HistoryItem> GetSortedWords() => throw new NotImplementedException();
        public static int GetGroupingPeriod(int daysAgo) => throw new NotImplementedException();
        public static HistoryItem GoBack() => throw new NotImplementedException();
        public static HistoryItem GoForward() => throw new NotImplementedException();
    }
}

// Issue 6

namespace SolriLix.TabItems
{
    public class BaseTabItem : TabItem
    {
        public virtual bool Closing() => throw new NotImplementedException();
        public void Close() => throw new NotImplementedException();
    }

    public class CloseableTabItem : BaseTabItem
    {
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent("CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseableTabItem));
    }
}

namespace SolriLix.Parse
{
    public class ParseView : UserControl, IUpdate
    {
        public void ParseText(string text) => throw new NotImplementedException();
        public void ParseFile(string path) => throw new NotImplementedException();
        public bool Closing() => throw new NotImplementedException();
        public Task UpdateAsync() => throw new NotImplementedException();
        public Task ShowMainTextAsync() => throw new NotImplementedException();
        public Task ShowMainListAsync() => throw new NotImplementedException();
    }

    public class DlgProperties : Window
    {
        public TextBlock FullPath => throw new NotImplementedException();
        public TextBlock Size => throw new NotImplementedException();
    }
}

namespace SolriLix.Media
{
    public class MediaBoard : UserControl
    {
        public enum Modes { Reader, Active }
        public IMediaFrame Frame { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public MediaElement Player => throw new NotImplementedException();
        public List<MediaTrack> Tracks => throw new NotImplementedException();
        public int NumTracks => throw new NotImplementedException();
        public double WidthRuler => throw new NotImplementedException();
        public double Duration => throw new NotImplementedException();
        public double GetHeight() => throw new NotImplementedException();
        public void UpdateAxis() => throw new NotImplementedException();
        public void SetMediaFile(string path) => throw new NotImplementedException();
        public void Update(string path, Modes mode) => throw new NotImplementedException();
        public void SetMode(Modes mode) => throw new NotImplementedException();
        public void AddTrack(int pos, bool isEnd, bool isSilence) => throw new NotImplementedException();
        public void ShowTracks() => throw new NotImplementedException();
        public void Play() => throw new NotImplementedException();
        public void Play(MediaTrack track) => throw new NotImplementedException();
        public void PlayByPosition(int position) => throw new NotImplementedException();
        public void PlayByTrack(int rank) => throw new NotImplementedException();
        public void PausePlayer() => throw new NotImplementedException();
        public void TogglePlayer() => throw new NotImplementedException();
        public void MoveBackward() => throw new NotImplementedException();
        public void MoveForward() => throw new NotImplementedException();
        public void MoveToFirstTrack() => throw new NotImplementedException();
        public void MoveToPreviousTrack() => throw new NotImplementedException();
        public void MoveToNextTrack() => throw new NotImplementedException();
        public void MoveToLastTrack() => throw new NotImplementedException();
        public bool IsInEditBoard(MouseEventArgs e) => throw new NotImplementedException();
        public void Marker_Changed(TrackMarker marker) => throw new NotImplementedException();
        public void DeleteTrack(MediaTrack track) => throw new NotImplementedException();
        public void ResetTracks() => throw new NotImplementedException();
    }

    public class EditTracksModel : TabModel
    {
        public EditTracksModel(string key, int docIndex, string icon, string pathTracks) => throw new NotImplementedException();
        public string FullPath { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string PathMedia { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Xml.XdTracks DTB => throw new NotImplementedException();
        public bool IsMediaChanged { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsMediaInited { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public void Save() => throw new NotImplementedException();
        public void SaveAs(string path) => throw new NotImplementedException();
    }
}

// Issue 7

// Issue 8

namespace SolriLix.Hsk
{
    public class HskView : UserControl
    {
        public HskView() => throw new NotImplementedException();
    }
}

namespace SolriLix.About
{
    public class AboutView : UserControl
    {
        public static AboutView Create() => throw new NotImplementedException();
    }
}

namespace SolriLix.Credits
{
    public class CreditsView : UserControl
    {
        public static CreditsView Create() => throw new NotImplementedException();
    }
}

namespace SolriLix.Disclaimer
{
    public class DisclaimerView : UserControl
    {
        public static DisclaimerView Create() => throw new NotImplementedException();
    }
}

namespace SolriLix.Options
{
    public class DlgDictionaries : Window
    {
        public DlgDictionaries() => throw new NotImplementedException();
    }
}

namespace SolriLix.FontChooser
{
    public class FontChooser : Window
    {
        public FontChooser() => throw new NotImplementedException();
        public void SetPropertiesFromObject(TextBlock o) => throw new NotImplementedException();
        public void ApplyPropertiesToObject(TextBlock o) => throw new NotImplementedException();
    }
}
