/*
 * A WPF tab for editing the track list of one media file. When the DataContext is set, the tab
 * takes an EditTracksModel, reads the media path and link from DocTracks, and loads the media into
 * mediaBoard, with this tab as the board's Frame. Media_Opened then puts the stored tracks on the
 * board the first time the media opens. Media_TracksChanged, the media picker and the link dialog
 * set Model.IsMediaChanged. Closing, Save and the two save commands all write through
 * SaveAs(path), which clears that flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolriLix;
using SolriLix.Parse;
using SolriLix.Properties;
using SolriLix.TabItems;
using SolriLix.Ratings;
using SolriLix.Xml;
using Microsoft.Win32;
namespace SolriLix.Media
{
    public partial class EditTracksTabItem : CloseableTabItem, IMediaFrame
    {
        #region Fields
        App App = Application.Current as App;
        /// <summary>
        /// Set in DataContextChanged, and every method after the constructor reads it, so the
        /// DataContext must be an EditTracksModel before any of them run.
        /// </summary>
        EditTracksModel Model;

        #endregion

        #region Methods

        public EditTracksTabItem()
        {
            InitializeComponent();
        }

        private void CloseableTabItem_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // With an `as` cast, any other DataContext leaves Model null, and the next line then
            // throws.
            Model = e.NewValue as EditTracksModel;

            // A null FullPath is a track file that has not been saved yet, so there is no media or
            // link to read, only a title to set.
            if (Model.FullPath != null)
            {
                mediaBoard.IsEnabled = true;
                mediaBoard.Opacity = 1.0;

                // GetMedia returns the media path and gives the stored link through Url.
                Model.PathMedia = Model.DocTracks.GetMedia(Model.FullPath, out string Url);
                // The text shows the media path relative to the track file, and the tooltip shows
                // the full path.
                TbPathMedia.Text = Links.GetRelativePath(Model.FullPath, Model.PathMedia);
                TbPathMedia.ToolTip = Model.PathMedia;

                TbSelectUrl.Visibility = Visibility.Visible;
                RunUrl.Text = Url;
                Model.Title = GetTabName();
            }
            else
            {
                Model.Title = GetTabName();
            }

            // The board gets this tab as its frame before it is loaded with the media, in active
            // mode.
            mediaBoard.Frame = this;
            mediaBoard.Update(Model.PathMedia, MediaBoard.Modes.Active);
        }

        public override bool Closing()
        {
            // Returning true lets the tab close. The tab is selected first so the user sees which
            // file the question is about. Yes returns the result of Save, so cancelling the save
            // dialog keeps the tab open. Cancel, or any other answer, returns false.
            if (!Model.IsMediaChanged) return true;
            IsSelected = true;
            switch (MessageBox.Show("Voulez-vous enregistrer les modifications apportées à " + GetFullName() + " ?", Settings.Default.AppName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes: return Save();
                case MessageBoxResult.No: return true;
                case MessageBoxResult.Cancel: default: return false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            mediaBoard.UpdateAxis();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void Media_Opened()
        {
            // The flag makes the stored tracks load once per media. MediaFile_Click clears it, so
            // a newly chosen media gets the tracks again.
            if (Model.IsMediaInited) return;
            Model.IsMediaInited = true;

            // Only items with a position of zero or more, or end markers, are placed. If none are
            // placed, one track at 0 is added so the board always has a starting track.
            foreach (Item item in Model.DocTracks.GetTracks())
                if (item.Position >= 0 || item.IsEnd)
                    mediaBoard.AddTrack(item.Position, item.IsEnd, item.IsSilence);
            if (mediaBoard.Tracks.Count == 0)
                mediaBoard.AddTrack(0, false, false);

            // For example, a duration of 1 h 2 min 5 s shows as "01:02:05".
            TbDuration.Text = mediaBoard.Player.NaturalDuration.TimeSpan.ToString("hh\\:mm\\:ss");
            mediaBoard.ShowTracks();
        }

        public void Media_TracksChanged()
        {
            Model.IsMediaChanged = true;
        }

        /// <summary>
        /// Save and Save As are always enabled.
        /// </summary>
        private void SaveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Model.FullPath != null)
                SaveAs(Model.FullPath);
            else
                SaveAs();
        }

        private void SaveAsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SaveAsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAs();
        }

        public bool Save()
        {
            if (Model.FullPath != null)
                return SaveAs(Model.FullPath);
            else
                return SaveAs();
        }

        /// <summary>
        /// Opens a dialog that suggests the media's name without its extension: "chanson.mp3"
        /// proposes "chanson" with the .yin filter. It returns false only when the dialog is
        /// cancelled.
        /// </summary>
        private bool SaveAs()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = Settings.Default.AppName;
            dlg.Filter = "Pistes audio ou vidéo (*.yin)|*.yin";
            dlg.FileName = Path.GetFileNameWithoutExtension(Model.PathMedia);
            dlg.FilterIndex = 0;

            if (dlg.ShowDialog() != true) return false;

            SaveAs(dlg.FileName);

            return true;
        }

        /// <summary>
        /// Writes the media path, the link and the board's current tracks into DocTracks, then saves
        /// the model to path and clears the unsaved flag.
        /// </summary>
        protected virtual bool SaveAs(string path)
        {
            string pathOld = Model.FullPath;
            Model.FullPath = path;
            Model.DocTracks.SetMedia(Model.FullPath, Model.PathMedia, RunUrl.Text);
            // The board holds the file's tracks only once its media has opened; until then the
            // saved tracks are kept.
            if (mediaBoard.Duration > 0)
                Model.DocTracks.SetTracks(mediaBoard.Tracks);
            Model.SaveAs(path);
            Model.IsMediaChanged = false;

            // The key and the title follow the file only when it changed.
            if (path == pathOld) return true;

            // Changement du fichier
            Model.Key = App.TabModels.GetKey(ViewTypes.EditTracks, Model.FullPath);
            Model.Title = GetTabName();

            return true;
        }

        protected void PropertiesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected void PropertiesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Only existing files can be picked. When the current media file still exists, the dialog
        /// opens on it, in its folder.
        /// </summary>
        private void MediaFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Settings.Default.AppName;
            dlg.Filter = "Fichiers audio ou vidéo|*.mp3;*.wma;*.wav;*.wmv;*.mpeg;*.mpg;*.avi" +
                "|Fichiers audio|*.mp3;*.wma;*.wav" +
                "|Fichiers vidéo|*.wmv;*.mpeg;*.mpg;*.avi" +
                "|MP3 (*.mp3)|*.mp3" +
                "|WMA (*.wma)|*.wma" +
                "|WAV (*.wav)|*.wav" +
                "|WMV|*.wmv" +
                "|Tous les fichiers (*.*)|*.*";
            dlg.FilterIndex = 0;
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            if (Model.PathMedia != null
                && File.Exists(Model.PathMedia))
            {
                dlg.FileName = Path.GetFileName(Model.PathMedia);
                dlg.InitialDirectory = Path.GetDirectoryName(Model.PathMedia);
            }

            if (dlg.ShowDialog() != true) return;

            Model.IsMediaChanged = true;
            Model.PathMedia = dlg.FileName;
            // Here only the file name is shown, while a loaded file shows the path relative to the
            // track file.
            TbPathMedia.Text = Path.GetFileName(Model.PathMedia);
            TbPathMedia.ToolTip = Model.PathMedia;
            TbSelectUrl.Visibility = Visibility.Visible;
            mediaBoard.IsEnabled = true;
            mediaBoard.Opacity = 1.0;
            mediaBoard.Update(Model.PathMedia, MediaBoard.Modes.Active);

            // Cleared before SetMediaFile so that Media_Opened places the tracks again for the new
            // media.
            Model.IsMediaInited = false;
            mediaBoard.SetMediaFile(Model.PathMedia);
        }

        /// <summary>
        /// RunUrl holds the link that SaveAs writes. Only an OK in DlgUrl replaces it and marks the
        /// tab unsaved.
        /// </summary>
        private void Url_Click(object sender, RoutedEventArgs e)
        {
            DlgUrl dlg = new DlgUrl(RunUrl.Text);
            dlg.Owner = App.MainWindow;
            if (dlg.ShowDialog() != true) return;

            Model.IsMediaChanged = true;
            RunUrl.Text = dlg.Url;
        }

        private void TryUrl_Click(object sender, RoutedEventArgs e)
        {
            // The link text is opened with the shell when it is a web address.
            if (Links.IsWebAddress(RunUrl.Text))
            {
                Process.Start(new ProcessStartInfo(RunUrl.Text) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Gives the file name without its extension, cut to 10 characters plus "...". For example,
        /// "MaChansonPreferee" gives "MaChansonP...". A file with no path gives the s_NewMediaFile
        /// resource.
        /// </summary>
        private string GetTabName()
        {
            if (Model.FullPath != null)
            {
                int nMaxTabNameLength = 10;
                string s = Path.GetFileNameWithoutExtension(Model.FullPath);
                if (s.Length > nMaxTabNameLength)
                    s = s.Substring(0, nMaxTabNameLength) + "...";
                return s;
            }
            else
                return FindResource("s_NewMediaFile") as string;
        }

        /// <summary>
        /// Same as GetTabName but not shortened; the close prompt uses it.
        /// </summary>
        private string GetFullName()
        {
            if (Model.FullPath != null)
                return Path.GetFileNameWithoutExtension(Model.FullPath);
            else
                return FindResource("s_NewMediaFile") as string;
        }

        private string GetDefaultName()
        {
            return FindResource("s_NewMediaFile") as string;
        }
        #endregion
    }
}
