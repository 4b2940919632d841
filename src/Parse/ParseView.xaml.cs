using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SolriLix.Contracts;

namespace SolriLix.Parse
{
    /// <summary>
    /// Content of a reader tab: the links panel beside the main text or the main list of the
    /// tab's ParseModel, which comes from the DataContext.
    /// </summary>
    public partial class ParseView : UserControl, IUpdate
    {
        private ParseModel ParseModel;
        private MainTextView m_mainTextView;
        private MainListView m_mainListView;

        public ParseView()
        {
            InitializeComponent();
            ToolPanel.SetParseView(this);
            ToolPanel.NewLink += ToolPanel_NewLink;
            ToolPanel.NewLinks += ToolPanel_NewLinks;
        }

        public void ParseText(string text)
        {
            GetModel().SetParsedText(text);
            Scan();
        }

        public void ParseFile(string path)
        {
            GetModel().SetParsedFile(path);
            Scan();
        }

        private ParseModel GetModel()
        {
            if (ParseModel == null)
            {
                ParseModel = DataContext as ParseModel;
                ParseModel.LinksChanged += ParseModel_LinksChanged;
            }
            return ParseModel;
        }

        /// <summary>
        /// Each scan gets new views, so the text, its media and the lists are all built again; the
        /// player of the previous text view is stopped first.
        /// </summary>
        private void Scan()
        {
            ParseModel.ScanText();
            m_mainTextView?.Closing();
            m_mainTextView = new MainTextView(ParseModel) { IsNewScan = true };
            m_mainListView = new MainListView(ParseModel) { IsNewScan = true };
            ToolPanel.UpdateLinks();
        }

        public bool Closing()
        {
            return m_mainTextView.Closing();
        }

        /// <summary>
        /// Shows the view that the last chosen opening mode names: "L" the list, otherwise the text.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (Properties.Settings.Default.OpeningMode == "L")
                await ShowMainListAsync();
            else
                await ShowMainTextAsync();
        }

        public Task ShowMainTextAsync()
        {
            MainArea.Content = m_mainTextView;
            m_mainTextView.Update();
            return Task.CompletedTask;
        }

        public async Task ShowMainListAsync()
        {
            MainArea.Content = m_mainListView;
            await m_mainListView.UpdateAsync();
        }

        /// <summary>
        /// Gives the keyboard to the text, or to the words list of the main list.
        /// </summary>
        public new void Focus()
        {
            if (MainArea.Content == m_mainTextView)
                m_mainTextView.DocumentView.Focus();
            else
                m_mainListView.DataGridLeft.Focus();
        }

        // ** Links

        private void ParseModel_LinksChanged(object sender, EventArgs e)
        {
            ToolPanel.UpdateLinks();
        }

        /// <summary>
        /// Links are stored relative to the text file, so a text that was never saved takes none.
        /// </summary>
        private void ToolPanel_NewLink(object sender, RoutedEventArgs e)
        {
            if (ParseModel.FullPath == null)
                return;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = Properties.Settings.Default.AppName;
            openFileDialog.Filter = "Tous les fichiers (*.*)|*.*";
            openFileDialog.CheckFileExists = true;
            if (openFileDialog.ShowDialog() != true)
                return;
            ParseModel.DocText.AddDocument(ParseModel.FullPath, openFileDialog.FileName);
            ParseModel.RaiseLinksChangedEvent();
        }

        private void ToolPanel_NewLinks(object sender, RoutedEventArgs e)
        {
            if (ParseModel.FullPath == null)
                return;
            foreach (string file in (e as NewLinksEventArgs).Files)
            {
                ParseModel.DocText.AddDocument(ParseModel.FullPath, file);
            }
            ParseModel.RaiseLinksChangedEvent();
        }
    }
}
