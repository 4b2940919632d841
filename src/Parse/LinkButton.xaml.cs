/*
 * Shows one document link of a parse model as an icon and text, and picks the icon by whether the
 * stored path is an existing file, an existing folder or neither. Create builds the control and
 * refreshes it. Clicking opens the target through the shell; when the target is missing, it offers
 * to pick a new file or to open the stored web address. Path and address edits are written back
 * through ParseModel.DocText using the document handle, and Update then redraws the icon. When the
 * context menu opens, Open and Edit are enabled according to what exists on disk.
 */
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Net.Http;
using System.Windows.Documents;

namespace SolriLix.Parse
{
    public partial class LinkButton : UserControl
    {
        App App = Application.Current as App;

        ParseModel ParseModel;
        /// <summary>
        /// Handle that identifies this link to DocText and RemoveDocument; it is only passed along,
        /// never inspected here.
        /// </summary>
        object m_document;
        /// <summary>
        /// Absolute path, as built by ToolPanelView.UpdateLinks; replaced when the user picks
        /// another file.
        /// </summary>
        string m_path;
        string m_url;

        /// <summary>
        /// Private so callers go through Create, which also runs Update; otherwise the icon,
        /// NotFound marker and tooltip would not be set.
        /// </summary>
        LinkButton(ParseModel ParseModel, object document, string path, string url)
        {
            InitializeComponent();
            this.ParseModel = ParseModel;
            m_document = document;
            m_path = path;
            m_url = url;
        }

        public static LinkButton Create(ParseModel Model, object document, string path, string url)
        {
            var linkButton = new LinkButton(Model, document, path, url);
            linkButton.Update();
            return linkButton;
        }

        /// <summary>
        /// Checks for a file first, then a folder. For a missing path the icon is looked up from
        /// the extension alone, so a missing report.pdf still gets the icon for ".pdf", and the
        /// NotFound marker is shown.
        /// </summary>
        private void Update()
        {
            if (File.Exists(m_path))
            {
                image.Source = ExtractIcon.GetFileIcon(m_path, false);
                NotFound.Visibility = Visibility.Collapsed;
            }
            else if(Directory.Exists(m_path))
            {
                image.Source = ExtractIcon.GetFolderIcon(false);
                NotFound.Visibility = Visibility.Collapsed;
            }
            else
            {
                image.Source = ExtractIcon.GetFileIconByType(Path.GetExtension(m_path), false);
                NotFound.Visibility = Visibility.Visible;
            }
            textBlock.ToolTip = m_path;
        }

        /// <summary>
        /// Three cases. An existing target opens through the shell. A missing target with a
        /// non-empty address asks the user through DlgMissingDocument. A missing target with no
        /// address goes straight to the file picker.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(m_path) || Directory.Exists(m_path))
            {
                Process.Start(new ProcessStartInfo(m_path) { UseShellExecute = true });
            }
            else if (m_url != null && m_url.Length > 0)
            {
                var dlg = new DlgMissingDocument();
                dlg.Owner = Application.Current.MainWindow;
                dlg.Comment.Text = "Le fichier '" + Links.GetRelativePath(ParseModel.FullPath, m_path) + "' est absent ou a été déplacé.\n\nVous pouvez le rechercher sur cet ordinateur ou bien sur Internet à l'adresse :\n" + m_url;
                if (dlg.ShowDialog() == true)
                {
                    switch (dlg.searchMode)
                    {
                        case DlgMissingDocument.SearchModes.Computer:
                            TryUpdateLink();
                            break;
                        case DlgMissingDocument.SearchModes.Internet:
                            // In Internet mode the address opens only if Links.IsWebAddress
                            // accepts it; otherwise the choice does nothing.
                            if (Links.IsWebAddress(m_url))
                            {
                                OpenLink(m_url);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                TryUpdateLink();
            }
        }

        /// <summary>
        /// Pre-fills only the old file name so the user can look for it elsewhere. On confirmation
        /// the new path goes into the document before Update redraws the icon.
        /// </summary>
        private void TryUpdateLink()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = SolriLix.Properties.Settings.Default.AppName;
            openFileDialog.Filter = "Tous les fichiers (*.*)|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.FileName = Path.GetFileName(m_path);
            if (openFileDialog.ShowDialog() == true)
            {
                m_path = openFileDialog.FileName;
                ParseModel.DocText.SetDocumentPath(ParseModel.FullPath, m_document, m_path);
                Update();
            }
        }

        /// <summary>
        /// Cancelling the address dialog leaves m_url and the stored document unchanged.
        /// </summary>
        private void Url_Click(object sender, RoutedEventArgs e)
        {
            var url_box = new DlgUrl(m_url);
            url_box.Owner = App.MainWindow;
            var result = url_box.ShowDialog();
            if (result == true)
            {
                m_url = url_box.Url;
                ParseModel.DocText.SetDocumentUrl(ParseModel.FullPath, m_document, m_url);
                Update();
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            if (Directory.Exists(m_path) || System.IO.File.Exists(m_path))
            {
                OpenLink(m_path);
            }
        }

        /// <summary>
        /// Also used for web addresses: with UseShellExecute the shell picks the handler for a
        /// file, a folder or a URL.
        /// </summary>
        void OpenLink(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Unlike TryUpdateLink, it starts in the current file's folder when that file exists, and
        /// gives no initial name when the file is missing.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = SolriLix.Properties.Settings.Default.AppName;
            openFileDialog.Filter = "Tous les fichiers (*.*)|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            if (System.IO.File.Exists(m_path))
            {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(m_path);
                openFileDialog.FileName = m_path;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                m_path = openFileDialog.FileName;
                ParseModel.DocText.SetDocumentPath(ParseModel.FullPath, m_document, m_path);
                Update();
            }
        }

        /// <summary>
        /// Only removes the document from the model; this control itself is not taken out of the
        /// panel here.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            ParseModel.RemoveDocument(m_document);
        }

        /// <summary>
        /// Open is offered for files and folders, and Edit for files and missing paths. The bold
        /// item marks the action that suits the current state.
        /// </summary>
        private void textBlock_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (File.Exists(m_path))
            {
                Open.IsEnabled = true;
                Open.FontWeight = FontWeights.Bold;
                Edit.IsEnabled = true;
                Edit.FontWeight = FontWeights.Normal;
            }
            else if (Directory.Exists(m_path))
            {
                Open.IsEnabled = true;
                Open.FontWeight = FontWeights.Bold;
                Edit.IsEnabled = false;
                Edit.FontWeight = FontWeights.Normal;
            }
            else
            {
                Open.IsEnabled = false;
                Open.FontWeight = FontWeights.Normal;
                Edit.IsEnabled = true;
                Edit.FontWeight = FontWeights.Bold;
            }
        }
    }
}
