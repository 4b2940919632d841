/*
 * Shows a parsed document's text as one paragraph of per-character inlines mixed with media track
 * markers, and links it to a media player and a word list. ParseText builds the paragraph and a
 * table that maps each UTF-16 position of the raw text to a document offset; SetSelection and
 * HighLightSelection use that table to colour the current word and underline an alternate range.
 * Caret moves, clicks and hovering pass the character under the caret or pointer to the local list
 * view, which sits either in a grid row or in a floating popup, depending on hover mode.
 * UpdateMedia finds the media and tracks files, asking the user when they are missing, and
 * Media_Opened loads the tracks into the media board once. Keyboard shortcuts drive playback and
 * track navigation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using SolriLix.Media;
using SolriLix.Xml;

namespace SolriLix.Parse {

	public partial class MainTextView : MainBaseView, IMediaFrame {

		private bool m_isHover;
		/// <summary>
		/// Set when UpdateText runs before the control is loaded, so that UserControl_Loaded
		/// applies the initial selection later.
		/// </summary>
		private bool m_setInitialSelection;
		private LocalListView m_localListView;
		private string m_pathTracks;
		private string m_pathMedia;
		private bool m_isMediaInited;
		/// <summary>
		/// Track source for Media_Opened: either a separate tracks file loaded by GetDataTracks, or
		/// the document itself.
		/// </summary>
		private XdTracks m_dataTracks;
		private App App = Application.Current as App;
		private PopupWindow m_popupWindow = (Application.Current.MainWindow as MainWindow).m_popupWindow;
		/// <summary>
		/// True only while the mouse handler assigns the caret, so selection handling during that
		/// assignment treats the change as a mouse click and not as keyboard movement.
		/// </summary>
		private bool m_isMouseSelection = false;
		/// <summary>
		/// Rank of the first ranked track marker found by ParseText; UpdateTextTracks numbers the
		/// markers starting from it.
		/// </summary>
		private int m_firstTrack = 1;
		/// <summary>
		/// Current highlighted range and alternate underlined range, as start index and length in
		/// raw-text positions; SetSelection reads them to undo the previous styling before storing
		/// new ones.
		/// </summary>
		private int m_start;
		private int m_length;
		private int m_startAlt;
		private int m_lengthAlt;
		private Hanzi m_hanzi;
		/// <summary>
		/// One-shot 250 ms delay: each non-mouse caret move restarts it, so the local word lookup
		/// runs only once the caret has stayed put.
		/// </summary>
		private DispatcherTimer m_timer = new DispatcherTimer();
		/// <summary>
		/// Indexed by UTF-16 position in ParseModel.RawText; each entry holds the document offsets
		/// of the start and end of the inline that holds that character.
		/// </summary>
		private int[] m_offsetStarts;
		private int[] m_offsetEnds;

		public MainTextView(ParseModel ParseModel) : base(ParseModel) {
			InitializeComponent();
			// When the current application is not an App, construction stops after the XAML is
			// initialized and no state is set up.
			if (App == null) {
				return;
			}
			m_timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
			this.IsVisibleChanged += TextView_IsVisibleChanged;

			m_localListView = new LocalListView();
			MainTextGrid.Children.Add(m_localListView);
			Grid.SetRow(m_localListView, 2);

			mediaBoard.Frame = this;
			Document.PagePadding = new Thickness(0, 20, 10, 100);  // left, top, right, bottom

			m_dataTracks = ParseModel.DocText;
			SetHoverMode(false);
		}

		private void TextView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if ((bool)e.NewValue) {
				// Focus is queued at ContextIdle so that it runs after the newly visible view has
				// been laid out.
				this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() => DocumentView.Document.Focus()));
			}
			App.Context.IsActiveRefText = (bool)e.NewValue;
		}

		private async void UserControl_Loaded(object sender, RoutedEventArgs e) {
			m_popupWindow.Visibility = IsVisible && m_isHover ? Visibility.Visible : Visibility.Hidden;
			// Removing the handler before adding it keeps Timer_Tick attached only once if Loaded
			// is raised more than once.
			m_timer.Tick -= Timer_Tick;
			m_timer.Tick += Timer_Tick;
			if (m_setInitialSelection) {
				await SetInitialSelectionAsync();
				m_setInitialSelection = false;
			}
			TrySetPopup();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
			m_popupWindow.Visibility = Visibility.Hidden;
			m_timer.Tick -= Timer_Tick;
		}

		//   Interface
		public void Update() {
			// The text is rebuilt only after a new scan; the list view is refreshed on every call.
			if (IsNewScan) {
				UpdateText();
			}
			m_localListView.Update(this, m_hanzi);
		}

		private void UpdateText() {
			ParseText();
			if (IsLoaded) {
				SetInitialSelectionAsync();
			} else {
				m_setInitialSelection = true;
			}
			UpdateMedia();
			IsNewScan = false;
		}

		//   Interface
		public override bool Closing() {
			// Stops playback and returns true so that closing goes ahead.
			mediaBoard.Player.Stop();
			return true;
		}

		//   Interface
		public void CloseView() {
			(Parent as TabControl).Items.Remove(this);
			App.TabModels.Items.Remove(DataContext as TabModel);
		}

		public void ParseText() {
			// The stored ranges refer to the old inlines, so they are cleared before the document
			// is rebuilt.
			m_start = m_length = m_startAlt = m_lengthAlt = 0;
			Document.Blocks.Clear();
			Paragraph paragraph = new Paragraph();
			bool isNotFirst = false;
			int offset = 0;
			int position = 0;
			List<Item> items = ParseModel.DocText.GetTextItems();
			int singleTracks = 0;
			// Counts text items before the first text item marked as the end; items without text
			// do not count. When exactly one is found, the second loop inserts no track markers.
			foreach (Item item in items) {
				if (item.Text != null) {
					if (item.IsEnd) {
						break;
					} else {
						++singleTracks;
					}
				}
			}

			foreach (Item item in items) {
				if (item.Text != null) {
					string xText = item.Text;
					for (int i = 0; i < xText.Length; ++i) {
						string text = xText.Substring(i, 1);
						char c = text[0];
						// A high surrogate (0xD800 to 0xDBFF) starts a two-unit character, so both
						// units go into one inline and i skips the low surrogate. The inline still
						// records the position of the first unit.
						if (0xD800 <= c && c <= 0xDBFF) {
							text = xText.Substring(i, 2);
							Hanzi hanzi = new Hanzi(text, offset + i);
							hanzi.MouseEnter += OnMouseEnter;
							paragraph.Inlines.Add(hanzi);
							++i;
						} else {
							Hanzi hanzi = new Hanzi(text, offset + i);
							hanzi.MouseEnter += OnMouseEnter;
							paragraph.Inlines.Add(hanzi);
						}
					}
					offset += xText.Length;
				} else if (singleTracks != 1) {
					if (item.IsEnd) {
						break;
					} if (item.Rank > 0) {
						position = item.Rank;
						if (!isNotFirst) {
							m_firstTrack = item.Rank;
							isNotFirst = true;
						}
					} else {
						++position;
					}
					if (!item.IsSilence) {
						TrackViewer track = new TrackViewer(this, position, item.Position);
						track.DataContext = DocumentView;
						paragraph.Inlines.Add(track);
					}
				}
			}
			Document.Blocks.Add(paragraph);
			UpdateTextTracks();

			m_offsetStarts = new int[ParseModel.RawText.Length];
			m_offsetEnds = new int[ParseModel.RawText.Length];
			TextPointer ds = Document.ContentStart.DocumentStart;
			paragraph = Document.Blocks.FirstBlock as Paragraph;
			Inline line = paragraph.Inlines.FirstInline;
			int j = 0;
			// Walks the Run inlines in order, skipping track markers. A two-unit Run fills two
			// table slots with the same offsets, so slot j stays aligned with raw-text position j.
			while (line != null) {
				if (line is Run) {
					Run run = line as Run;
					m_offsetStarts[j] = ds.GetOffsetToPosition(run.ElementStart);
					m_offsetEnds[j] = ds.GetOffsetToPosition(run.ElementEnd);
					++j;
					if (run.Text.Length == 2) {
						m_offsetStarts[j] = ds.GetOffsetToPosition(run.ElementStart);
						m_offsetEnds[j] = ds.GetOffsetToPosition(run.ElementEnd);
						++j;
					}
				}
				line = line.NextInline;
			}
		}

		private void UpdateMedia() {
			string url;
			// GetMedia returns the media path and passes back the optional web address and tracks
			// path.
			m_pathMedia = ParseModel.DocText.GetMedia(ParseModel.FullPath, out url, out m_pathTracks);
			if ((m_pathTracks == null) && (m_pathMedia == null)) {
				return;
			}
			if (m_pathTracks != null && !File.Exists(m_pathTracks)) {
				m_pathTracks = GetMissingTracks(m_pathTracks);
				if (m_pathTracks == null) {
					SetMissingMedia();
					return;
				}
				// The media path and tracks path are read again, because GetMissingTracks has just
				// stored the new tracks location in the document.
				m_pathMedia = ParseModel.DocText.GetMedia(ParseModel.FullPath, out url, out m_pathTracks);
			}
			if (m_pathMedia != null && !File.Exists(m_pathMedia)) {
				m_pathMedia = GetMissingMedia(m_pathMedia, url);
				if (m_pathMedia == null) {
					SetMissingMedia();
					return;
				}
				// The new media path is saved in the document before playback is set up.
				ParseModel.DocText.SetMedia(ParseModel.FullPath, m_pathMedia, url, true);
                UpdateTextTracks();
            }
			// Both files are present at this point, so the "no media" overlay is hidden and the
			// tracks are loaded before the media file is handed to the board.
			gridNoMedia.Visibility = Visibility.Hidden;
			GetDataTracks();
			mediaBoard.SetMediaFile(m_pathMedia);
			mediaBoard.Update(m_pathMedia, MediaBoard.Modes.Reader);
		}

		private void SetMissingMedia() {
			gridNoMedia.Visibility = Visibility.Visible;
			mediaBoard.Update(null, MediaBoard.Modes.Reader);
			UpdateGrid();
		}

		private void gridNoMedia_Click(object sender, RoutedEventArgs e) {
			// Clicking the "no media" overlay runs the whole lookup again, including the prompts.
			UpdateMedia();
		}

		private string GetMissingTracks(string pathTracks) {
			// The path is made relative to the document only for the message; the dialog result is
			// stored as chosen.
			pathTracks = ParseModel.DocText.GetRelativePath(ParseModel.FullPath, pathTracks);
			if (MessageBox.Show("Le fichier de pistes '" + pathTracks + "' est absent ou a été déplacé.\n" +
				"Voulez-vous le rechercher ?", Properties.Settings.Default.AppName,
				MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) {
				return null;
			}
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = Properties.Settings.Default.AppName;
			ofd.Filter = "Fichiers de pistes (*.yin)|*.yin";
			ofd.FilterIndex = 0;
			ofd.CheckFileExists = true;
			ofd.CheckPathExists = true;
			if (ofd.ShowDialog() != true) {
				return null;
			}
			pathTracks = ofd.FileName;
			ParseModel.DocText.SetPathTracks(ParseModel.FullPath, pathTracks);
			// The model is saved at once so that the new tracks location persists.
			ParseModel.Save();
			return pathTracks;
		}

		private string GetMissingMedia(string pathMedia, string url) {
			if (url != null) {
				DlgMissingDocument dlg = new DlgMissingDocument();
				dlg.Owner = Application.Current.MainWindow;
				dlg.Comment.Text = "Le fichier '" + Links.GetRelativePath(ParseModel.FullPath, m_pathMedia) + "' est absent ou a été déplacé.\n\n"
					+ "Vous pouvez le rechercher sur cet ordinateur ou bien sur Internet à l'adresse :\n"
					+ url;
				if (dlg.ShowDialog() != true) {
					return null;
				}
				// The Internet choice only opens the address in the shell and returns null, so the
				// media stays missing until the overlay is clicked again.
				switch (dlg.searchMode) {
					case DlgMissingDocument.SearchModes.Computer:
						return GetMediaFile(pathMedia);
					case DlgMissingDocument.SearchModes.Internet:
						if (Links.IsWebAddress(url)) {
							Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
						}
						return null;
					default:
						return null;
				}
			} else {
				MessageBox.Show("Le fichier média est absent ou a été déplacé.", Properties.Settings.Default.AppName,
					MessageBoxButton.OK, MessageBoxImage.Warning);
				return GetMediaFile(pathMedia);
			}
		}

		private string GetMediaFile(string pathMedia) {
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = Properties.Settings.Default.AppName;
			ofd.Filter = "Fichiers audio ou vidéo|*.mp3;*.wma;*.wav;*.wmv;*.mpeg;*.mpg;*.avi|Fichiers audio|*.mp3;*.wma;*.wav|Fichiers vidéo|*.wmv;*.mpeg;*.mpg;*.avi"
				+ "|MP3 (*.mp3)|*.mp3|WMA (*.wma)|*.wma|WAV (*.wav)|*.wav|WMV|*.wmv|Tous les fichiers (*.*)|*.*";
			ofd.FilterIndex = 0;
			ofd.CheckFileExists = true;
			ofd.CheckPathExists = true;
			// The dialog opens in the document's folder, with the old file name already filled in.
			ofd.InitialDirectory = Path.GetDirectoryName(ParseModel.FullPath);
			ofd.FileName = Path.GetFileName(pathMedia);
			if (ofd.ShowDialog() != true) {
				return null;
			}
			return ofd.FileName;
		}

		private async Task SetInitialSelectionAsync() {
			// An initial selection is applied only when no character has been selected yet.
			if (m_hanzi == null) {
				await SelectFirstWordAsync();
			}
		}

		//   Interface
		public void SelectHanzi(string w) {
			TextPointer ds = Document.ContentStart;
			String txt = "";
			Queue<TextPointer> queue = new Queue<TextPointer>();
			// Keeps a sliding window of the last w.Length characters and their pointers. When the
			// window equals w, the oldest pointer marks where the match starts. For example, with
			// w = "ab", after 'a' and 'b' the queue holds both pointers and the one at 'a' is
			// returned. With no match, ds ends as null, so the caret stays and only focus changes.
			while (ds != null) {
				Hanzi textRun = ds.Parent as Hanzi;
				if (textRun == null) {
					ds = ds.GetNextInsertionPosition(LogicalDirection.Forward);
					continue;
				}
				txt += textRun.Text;
				if (txt.Length > w.Length) {
					txt = txt.Substring(txt.Length - w.Length);
				}
				queue.Enqueue(ds);
				if (queue.Count > w.Length) {
					queue.Dequeue();
				}
				if (txt == w) {
					ds = queue.Dequeue();
					break;
				}
				ds = ds.GetNextInsertionPosition(LogicalDirection.Forward);
			}
			if (ds != null) {
				DocumentView.CaretPosition = ds;
				FrameworkContentElement fc = ds.Parent as FrameworkContentElement;
				if (fc != null) {
					fc.BringIntoView();
				}
			}
			DocumentView.Focus();
		}

		public async Task SelectFirstWordAsync() {
			// Finds the lowest raw-text position whose PosInfo entry has a non-empty
			// whitespace-separated token. Empty tokens produced by Split are skipped.
			for (int currentPosition = 0; currentPosition < ParseModel.RawText.Length; ++currentPosition) {
				if (ParseModel.PosInfo.ContainsKey(currentPosition)) {
					string[] infos = ParseModel.PosInfo[currentPosition].Split();
					foreach (string tagAll in infos) {
						if (tagAll.Length > 0) {
							TextPointer ds = Document.ContentStart.GetPositionAtOffset(m_offsetStarts[currentPosition]);
							DocumentView.CaretPosition = ds;
							// The stored offset is the inline's element start; stepping one
							// insertion position forward lands inside the inline, so Parent gives
							// the character.
							ds = ds.GetNextInsertionPosition(LogicalDirection.Forward);
							Hanzi hanzi = ds.Parent as Hanzi;
							await SetFixedSelAsync(hanzi);
							DocumentView.Focus();
							return;
						}
					}
				}
			}
		}

		private void Viewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

			Point pt = e.GetPosition(DocumentView);
			TextPointer ds = DocumentView.GetPositionFromPoint(pt, false);
			if (ds == null) {
				return;
			}
			Hanzi hanzi = ds.Parent as Hanzi;
			if (hanzi == null) {
				return;
			}
			// Clicking again on the character that is already selected, while in fixed mode,
			// switches to hover mode. Any other click leaves hover mode and moves the caret.
			if (!m_isHover && m_hanzi != null && hanzi.Position == m_hanzi.Position) {
				SetHoverMode(true);
				SetHoverSel(hanzi);
			} else {
				if (m_isHover) {
					SetHoverMode(false);
				}
				m_isMouseSelection = true;
				DocumentView.CaretPosition = ds;
				m_isMouseSelection = false;
			}
			DocumentView.Focus();
			// Marking the event handled stops the viewer's own click handling from moving the
			// caret again.
			e.Handled = true;
		}

		private void SetHoverMode(bool isHover) {
			m_isHover = isHover;
			TrySetPopup();
		}

		private void TrySetPopup() {
			if (!IsVisible) {
				return;
			}
			App.Context.IsHover = m_isHover;

			m_popupWindow.MovePopup(DocumentView, DocumentView.CaretPosition);

			(m_localListView.Parent as Grid).Children.Remove(m_localListView);
			if (m_isHover) {
				m_popupWindow.PopupGrid.Children.Add(m_localListView);
				Grid.SetColumn(m_localListView, 0);
				Grid.SetRow(m_localListView, 0);
				m_popupWindow.Visibility = Visibility.Visible;
			} else {
				MainTextGrid.Children.Add(m_localListView);
				Grid.SetColumn(m_localListView, 0);
				Grid.SetRow(m_localListView, 2);
				m_popupWindow.Visibility = Visibility.Hidden;
			}
		}

		private void OnMouseEnter(object sender, MouseEventArgs e) {
			// Pointer movement updates the word list only in hover mode.
			if (!m_isHover) {
				return;
			}
			Hanzi hanzi = e.OriginalSource as Hanzi;
			SetHoverSel(hanzi);
		}

		private async void Timer_Tick(object sender, EventArgs e) {
			// Stopping first makes the timer fire once for each restart.
			m_timer.Stop();
			await SelectLocalWordAsync();
		}

		private async Task SelectLocalWordAsync() {
			await m_localListView.SelectLocalWordAsync();
		}

		private async Task SetFixedSelAsync(Hanzi hanzi) {
			if(!IsLoaded || hanzi == null) {
				return;
			}
			m_localListView.Update(this, hanzi);
			// A click looks up the local word at once; keyboard moves leave the lookup to the
			// timer.
			if (m_isMouseSelection) {
				await SelectLocalWordAsync();
			}
		}

		private void SetHoverSel(Hanzi hanzi) {
			m_localListView.Update(this, hanzi);
			// The popup is anchored at the first insertion position inside the hovered character.
			TextPointer ds = hanzi.ContentStart.GetInsertionPosition(LogicalDirection.Forward);
			m_popupWindow.MovePopup(DocumentView, ds);
		}

		//   Interface
		public void SetSelection(int start, int length, int startAlt, int lengthAlt, Hanzi hanzi, bool isValid) {
			TextPointer ds = Document.ContentStart.DocumentStart;
			TextPointer pStart = null;
			TextPointer pEnd = null;
			TextRange textRange = null;
			// The previous primary range returns to black with no background, and the previous
			// alternate range loses its underline, before the new ranges are stored.
			if (m_length > 0) {
				pStart = ds.GetPositionAtOffset(m_offsetStarts[m_start]);
				// The range runs from the start of the first character to the end of the last one.
				// For example, start 4 and length 2 span table slots 4 and 5.
				pEnd = ds.GetPositionAtOffset(m_offsetEnds[m_start + m_length - 1]);
				textRange = new TextRange(pStart, pEnd);
				textRange.ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Black);
				textRange.ApplyPropertyValue(TextElement.BackgroundProperty, null);
			}
			if (m_lengthAlt > 0) {
				pStart = ds.GetPositionAtOffset(m_offsetStarts[m_startAlt]);
				pEnd = ds.GetPositionAtOffset(m_offsetEnds[m_startAlt + m_lengthAlt - 1]);
				textRange = new TextRange(pStart, pEnd);
				textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
			}
			m_start = start;
			m_length = length;
			m_startAlt = startAlt;
			m_lengthAlt = lengthAlt;
			m_hanzi = hanzi;
			HighLightSelection(ds, ref pStart, ref pEnd, ref textRange, isValid);
			if (m_isHover) {
				// In hover mode the popup is shown only for a valid selection.
				m_popupWindow.Visibility = isValid ? Visibility.Visible : Visibility.Hidden;
			}
		}

		private void HighLightSelection(TextPointer ds, ref TextPointer pStart, ref TextPointer pEnd, ref TextRange range, bool isValid) {
			// A valid selection is dark blue on yellow and an invalid one is dim grey on light
			// grey; the alternate range is underlined in both cases.
			SolidColorBrush foreground = isValid ? Brushes.DarkBlue : Brushes.DimGray;
			SolidColorBrush background = isValid ? Brushes.Yellow : Brushes.Gainsboro;
			if (m_length > 0) {
				pStart = ds.GetPositionAtOffset(m_offsetStarts[m_start]);
				pEnd = ds.GetPositionAtOffset(m_offsetEnds[m_start + m_length - 1]);
				range = new TextRange(pStart, pEnd);
				range.ApplyPropertyValue(TextElement.ForegroundProperty, foreground);
				range.ApplyPropertyValue(TextElement.BackgroundProperty, background);
			}
			if (m_lengthAlt > 0) {
				pStart = ds.GetPositionAtOffset(m_offsetStarts[m_startAlt]);
				pEnd = ds.GetPositionAtOffset(m_offsetEnds[m_startAlt + m_lengthAlt - 1]);
				range = new TextRange(pStart, pEnd);
				range.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
			}
		}

		private void PopupFixedCommand_Executed(object sender, RoutedEventArgs e) {
			SetHoverMode(false);
		}

		private void PopupHoverCommand_Executed(object sender, RoutedEventArgs e) {
			SetHoverMode(true);
		}

		//   Interface
		public void PlayByPosition(int position) {
			// These playback calls go straight to the media board.
			mediaBoard.PlayByPosition(position);
		}

		//   Interface
		public void PlayByTrack(int rank) {
			mediaBoard.PlayByTrack(rank);
		}

		//   Interface
		public void PausePlayer() {
			mediaBoard.PausePlayer();
		}

		//   Interface
		public void Media_Opened() {
			// Tracks are added to the board only the first time media opens for this view.
			if (m_isMediaInited) {
				return;
			}
			m_isMediaInited = true;
			UpdateGrid();
			mediaBoard.SetMode(MediaBoard.Modes.Reader);
            foreach (Item item in m_dataTracks.GetTracks()) {
                // Items with a negative position are skipped unless they mark the end.
                if(item.Position < 0 && !item.IsEnd) {
                    continue;
                }
                mediaBoard.AddTrack(item.Position, item.IsEnd, item.IsSilence);
            }
			mediaBoard.ShowTracks();
			UpdateTextTracks();
			mediaBoard.MoveToFirstTrack();
			mediaBoard.Play();
		}

		private void UpdateTextTracks() {
			// Numbers the markers in document order, starting from m_firstTrack, and enables only
			// those whose number fits the board's track count. For example, with a first track of
			// 3 and 5 tracks, markers 3 to 5 are enabled and the next is disabled.
			int position = m_firstTrack - 1;
			foreach (Block block in Document.Blocks) {
				foreach (Inline inline in (block as Paragraph).Inlines) {
					if (inline is TrackViewer) {
						TrackViewer tv = inline as TrackViewer;
						++position;
						tv.IsEnabled = position <= mediaBoard.Tracks.Count;
					}
				}
			}
		}

		private void UpdateGrid() {
			RowMediaBoard.Height = new GridLength(mediaBoard.GetHeight());
			if (mediaBoard.Player.HasVideo) {
				// The splitter gets 8 pixels only when the media has video; otherwise its row
				// collapses.
				RowSplitter.Height = new GridLength(8);
			} else {
				RowSplitter.Height = new GridLength(0);
			}
		}

		//   Interface
		public void Media_TracksChanged() {
		}

		private void GetDataTracks() {
			if (m_pathTracks != null) {
				m_dataTracks = new XdTracks();
				m_dataTracks.Xml.Load(m_pathTracks);
			} else {
				m_dataTracks = ParseModel.DocText;
			}
		}

		private async void Viewer_SelectionChanged(object sender, RoutedEventArgs e) {
			// Mouse-driven changes cancel any pending delayed lookup. Other changes restart the
			// 250 ms delay, so three quick arrow presses give a single lookup.
			if (m_isMouseSelection) {
				m_timer.Stop();
			} else {
				m_timer.Stop();
				m_timer.Start();
			}

			Hanzi hanzi = DocumentView.CaretPosition.Parent as Hanzi;
			if (hanzi == null) {
				return;
			}
			await SetFixedSelAsync(hanzi);
		}

		private async void Viewer_PreviewKeyDown(object sender, KeyEventArgs e) {
			/* Keys:
			 * Key.X: Home
			 * Key.C: previous
			 * Key.V: next
			 * Key.B: End
			 * Key.D: BackWard
			 * Key.F: Forward
			 * Ctrl+L: Bascule List
			 */

			if(e.Key == Key.L && Keyboard.Modifiers == ModifierKeys.Control) {
				// Ctrl+L switches the selected tab's view to its main list.
				await ((Application.Current.MainWindow as MainWindow).FrameTabs.SelectedContent as ParseView).ShowMainListAsync();
				return;
			}
			if (Keyboard.Modifiers != ModifierKeys.None) {
				return;
			}
			// Seek keys are handled before the auto-repeat check, so holding D or F keeps seeking.
			switch (e.Key) {
				case Key.D:
					mediaBoard.MoveBackward();
					return;
				case Key.F:
					mediaBoard.MoveForward();
					return;
			}
			if (e.IsRepeat) {
				return;
			}

			if (e.Key == Key.Space) {
				mediaBoard.TogglePlayer();
				return;
			}
			// Track navigation keys do nothing when the media has a single track.
			if (mediaBoard.NumTracks == 1) {
				return;
			}
			switch (e.Key) {
				case Key.X:
					mediaBoard.MoveToFirstTrack();
					break;
				case Key.C:
					mediaBoard.MoveToPreviousTrack();
					break;
				case Key.V:
					mediaBoard.MoveToNextTrack();
					break;
				case Key.B:
					mediaBoard.MoveToLastTrack();
					break;
			}
		}

		private void ExportSeparateWordsCommand_Executed(object sender, RoutedEventArgs e) {
			// Forwards the command to the inherited ExportSeparateWords.
			ExportSeparateWords();
		}
	}
}
