/*
 * Base class for the parse views: it holds the ParseModel and supplies command handlers that
 * derived views wire to their commands. The two conversion handlers rebuild the raw text one
 * character at a time, using the application's simplified table or its traditional dictionary.
 * Each then sets the opening mode setting to "T" and passes the new text to App.ParseTextAsync,
 * which parses it again. Their CanExecute handlers enable a conversion only when at least one
 * character would actually change. ExportSeparateWords writes the raw text to a file, putting a
 * space after the longest word found at each position in ParseModel.PosInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace SolriLix.Parse
{
    public class MainBaseView :
      UserControl
    {
        private App App = Application.Current as App;

        public ParseModel ParseModel;
        /// <summary>
        /// Read and cleared by derived views: MainListView rebinds its grids whenever this is true,
        /// then sets it back to false.
        /// </summary>
        public bool IsNewScan;

        public MainBaseView()
        {
        }

        public MainBaseView(ParseModel ParseModel)
        {
            this.ParseModel = ParseModel;
        }

        /// <summary>
        /// Returning true lets the view close; a derived view can override this to refuse.
        /// </summary>
        public virtual bool Closing()
        {
            return true;
        }

        // ** Commands

        protected void PropertiesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The dialog reads file details from disk, so text that has no FullPath leaves the
            // command disabled.
            e.CanExecute = ParseModel.FullPath != null;
        }

        protected void PropertiesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DlgProperties Dialog = new DlgProperties
            {
                Owner = App.MainWindow
            };
            string FullPath = ParseModel.FullPath;
            Dialog.Title = "Propriétés de : " + Path.GetFileNameWithoutExtension(FullPath);
            Dialog.FullPath.Text = FullPath;
            // File size in bytes, read from disk when the dialog opens.
            Dialog.Size.Text = new FileInfo(FullPath).Length.ToString();

            Dialog.ShowDialog();
        }

        // ** Converters

        protected async void ConvertToSimplifiedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string RawText = ParseModel.RawText;
            for (int index = 0; index < RawText.Length; ++index)
            {
                char c = RawText[index];
                // SimplifiedChars is indexed by the character's offset from 13312, so character
                // 13312 + 5 maps to SimplifiedChars[5]. Characters below 13312 or past the end of
                // the table are copied unchanged.
                if (c >= 13312 && c - 13312 < App.SimplifiedChars.Length)
                    stringBuilder.Append(App.SimplifiedChars[c - 13312]);
                else
                    stringBuilder.Append(c);
            }
            Properties.Settings.Default.OpeningMode = "T";
            await App.ParseTextAsync(stringBuilder.ToString());
        }

        protected async void ConvertToTraditionalCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string RawText = ParseModel.RawText;
            for (int index = 0; index < RawText.Length; ++index)
            {
                char key = RawText[index];
                if (App.TraditionalCharacters.ContainsKey(key))
                {
                    string value = App.TraditionalCharacters[key];

                    // A single-character value replaces the character directly; a value of two or
                    // more characters is wrapped whole in 〔〕 brackets.
                    if (value.Length > 1)
                        stringBuilder.Append("〔" + value + "〕");
                    else
                        stringBuilder.Append(value);
                }
                else
                    stringBuilder.Append(key);
            }
            Properties.Settings.Default.OpeningMode = "T";
            await App.ParseTextAsync(stringBuilder.ToString());
        }

        protected void ConvertToSimplifiedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string rawText = ParseModel.RawText;
            if (rawText == null)
            {
                e.CanExecute = false;
            }
            else
            {
                foreach (char c in rawText)
                {
                    // The command is enabled as soon as one character maps to a different
                    // character; a table entry equal to the character itself does not count.
                    if (c >= 13312 && c - 13312 < App.SimplifiedChars.Length && App.SimplifiedChars[c - 13312] != c)
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
                e.CanExecute = false;
            }
        }

        protected void ConvertToTraditionalCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string rawText = ParseModel.RawText;
            if (rawText == null)
            {
                e.CanExecute = false;
            }
            else
            {
                foreach (char c in rawText)
                {
                    if (App.TraditionalCharacters.ContainsKey(c))
                    {
                        string traditionalCharacter = App.TraditionalCharacters[c];
                        // The command is enabled only if some character in the mapped value
                        // differs from the source character, so an entry that maps a character to
                        // itself alone does not enable it.
                        foreach (char ch in traditionalCharacter)
                        {
                            if (ch != c)
                            {
                                e.CanExecute = true;
                                return;
                            }
                        }
                    }
                }
                e.CanExecute = false;
            }
        }

        protected void ExportSeparateWords()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = SolriLix.Properties.Settings.Default.AppName;
            saveFileDialog.Filter = FindResource("s_Text files")?.ToString() + " (.txt)|*.txt|" + FindResource("s_All files")?.ToString() + " (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            // Cancelling the dialog returns without building or writing anything.
            if (!saveFileDialog.ShowDialog().GetValueOrDefault())
                return;
            string rawText = ParseModel.RawText;
            // wordStart and wordLength track the word written last; their sum is the first
            // raw-text index not yet copied.
            int wordStart = 0;
            int wordLength = 0;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (KeyValuePair<int, string> posInfo in ParseModel.PosInfo)
            {
                int key = posInfo.Key;
                // Keys that fall inside the word just written are skipped, so shorter words nested
                // in a longer one are not split out. Text between the end of the previous word and
                // this key is copied as it is.
                if (key >= wordStart + wordLength)
                {
                    if (key > wordStart + wordLength)
                        stringBuilder.Append(rawText.Substring(wordStart + wordLength, key - wordStart - wordLength));
                    wordStart = key;
                    string entries = posInfo.Value;
                    // An empty separator array makes Split break the entries on whitespace.
                    char[] whitespace = new char[0];
                    wordLength = 0;
                    foreach (string entry in entries.Split(whitespace))
                    {
                        // Each entry is comma-separated; the second field is the start position
                        // and the third is the length.
                        string[] fields = entry.Split(',');
                        int.Parse(fields[0]);
                        int position = int.Parse(fields[1]);
                        int length = int.Parse(fields[2]);
                        // Of all entries starting at this key, the longest one is kept. Example:
                        // at key 4, the entries "a,4,1" and "b,4,2" give wordLength 2, so
                        // characters 4 and 5 are written followed by a space.
                        if (position == key && length > wordLength)
                            wordLength = length;
                    }
                    stringBuilder.Append(rawText.Substring(key, wordLength));
                    stringBuilder.Append(" ");
                }
            }

            // Any text after the last word is appended unchanged.
            if (rawText.Length > wordStart + wordLength)
                stringBuilder.Append(rawText.Substring(wordStart + wordLength, rawText.Length - wordStart - wordLength));
            File.WriteAllText(saveFileDialog.FileName, stringBuilder.ToString());
        }
    }
}
