/*
 * Side panel that lists a parse model's document links, accepts dropped files, and collapses or
 * expands with animations. The model comes from the DataContext. SetParseView must be called
 * before the minimize, maximize and show buttons are used, because they call into m_parseView.
 * UpdateLinks rebuilds one LinkButton per document returned by DocText. New links are not created
 * here: clicks and file drops raise the bubbling NewLink and NewLinks routed events for an
 * ancestor to handle.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Specialized;

namespace SolriLix.Parse
{
    public partial class ToolPanelView : UserControl
    {
        App App = Application.Current as App;
        ParseModel ParseModel;
        ParseView m_parseView;

        public ToolPanelView()
        {
            InitializeComponent();
        }

        public void SetParseView(ParseView parseView)
        {
            m_parseView = parseView;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becomes null when the new context is not a ParseModel, which makes UpdateLinks
            // return early.
            ParseModel = e.NewValue as ParseModel;
        }

        /// <summary>
        /// Walks DocText with the document handle as a cursor: starting from null, each
        /// GetNextDocument call updates it and fills path and url, until the call returns false.
        /// Stored paths are made absolute against the model's FullPath before each button is
        /// created.
        /// </summary>
        public void UpdateLinks()
        {
            if (ParseModel == null)
                return;
            if (ParseModel.DocText == null)
                return;
            // Clearing first keeps repeated calls from adding the same buttons twice.
            textLinks.Children.Clear();
            string path = null;
            string url = null;
            object document = null;
            while (ParseModel.DocText.GetNextDocument(ref document, out path, out url))
            {
                path = ParseModel.DocText.GetAbsolutePath(ParseModel.FullPath, path);
                var link = LinkButton.Create(ParseModel, document, path, url);
                textLinks.Children.Add(link);
            }
        }

        /// <summary>
        /// Only file drops are accepted, and they show a link cursor. Setting Handled stops further
        /// drag handling of the event.
        /// </summary>
        private void NewLink_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The animation objects are created once and reused, so Maximize_Click can read the width
        /// that Minimize_Click started from.
        /// </summary>
        DoubleAnimation m_widthAnimation;
        ThicknessAnimation m_marginAnimation;
        /// <summary>
        /// Margin before collapsing, restored by Maximize_Click.
        /// </summary>
        Thickness m_margin;
        ColorAnimation m_backgroundAnimation;

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            if (m_widthAnimation == null)
                m_widthAnimation = new DoubleAnimation();
            if (m_marginAnimation == null)
                m_marginAnimation = new ThicknessAnimation();
            if (m_backgroundAnimation == null)
                m_backgroundAnimation = new ColorAnimation();
            // All three animations run for half a second.
            m_marginAnimation.Duration = m_widthAnimation.Duration = m_backgroundAnimation.Duration = TimeSpan.FromSeconds(0.5);

            m_widthAnimation.From = ClientArea.ActualWidth;
            m_widthAnimation.To = 0;
            ClientArea.BeginAnimation(FrameworkElement.WidthProperty, m_widthAnimation);

            m_margin = ClientArea.Margin;
            m_marginAnimation.From = ClientArea.Margin;
            m_marginAnimation.To = new Thickness(0.0);
            ClientArea.BeginAnimation(FrameworkElement.MarginProperty, m_marginAnimation);

            m_backgroundAnimation.From = Colors.LemonChiffon;
            m_backgroundAnimation.To = Colors.Transparent;
            // A new SolidColorBrush is not frozen, so its Color can be animated, here fading from
            // LemonChiffon to Transparent.
            PanelArea.Background = new SolidColorBrush(Colors.LemonChiffon);
            PanelArea.Background.BeginAnimation(SolidColorBrush.ColorProperty, m_backgroundAnimation);

            // Focus goes back to the parse view, so keyboard input continues there after the panel
            // button is clicked.
            m_parseView.Focus();
        }

        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            // Width is held at 0 by the running animation, so the expanded width is the one
            // Minimize_Click started from.
            m_widthAnimation.To = m_widthAnimation.From;
            m_widthAnimation.From = 0;
            ClientArea.BeginAnimation(FrameworkElement.WidthProperty, m_widthAnimation);

            m_marginAnimation.From = new Thickness(0.0);
            m_marginAnimation.To = m_margin;
            ClientArea.BeginAnimation(FrameworkElement.MarginProperty, m_marginAnimation);

            m_backgroundAnimation.From = Colors.Transparent;
            m_backgroundAnimation.To = Colors.LemonChiffon;
            PanelArea.Background = new SolidColorBrush(Colors.Transparent);
            PanelArea.Background.BeginAnimation(SolidColorBrush.ColorProperty, m_backgroundAnimation);

            m_parseView.Focus();
        }

        /// <summary>
        /// Raised with no data by NewLink_Click and bubbles up to ancestors.
        /// </summary>
        public static readonly RoutedEvent NewLinkEvent = EventManager.RegisterRoutedEvent(
            "NewLink", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToolPanelView));

        public event RoutedEventHandler NewLink
        {
            add { AddHandler(NewLinkEvent, value); }
            remove { RemoveHandler(NewLinkEvent, value); }
        }

        private void NewLink_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ToolPanelView.NewLinkEvent));
        }

        // Nouveau événement avec des arguments de type : NewLinksEventArgs
        private static readonly RoutedEvent NewLinksEvent = EventManager.RegisterRoutedEvent(
            "NewLinks", RoutingStrategy.Bubble, typeof(NewLinksEventHandler), typeof(ToolPanelView));

        // Accesseurs du nouvel événement NewLinks
        public event RoutedEventHandler NewLinks
        {
            add { AddHandler(NewLinksEvent, value); }
            remove { RemoveHandler(NewLinksEvent, value); }
        }

        public delegate void NewLinksEventHandler(object sender, NewLinksEventArgs e);   // Le délégué du nouvel événement

        private void NewLink_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // GetFileDropList gives the dropped paths, and NewLinksEventArgs carries them with
                // this panel as the source.
                StringCollection FileNames = (e.Data as DataObject).GetFileDropList();
                RaiseEvent(new NewLinksEventArgs(ToolPanelView.NewLinksEvent, this, FileNames));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Stores "L" as the opening mode, then switches the parse view to the main list. The
        /// default parameters let code call it without an event.
        /// </summary>
        public virtual async void ShowMainList_Click(object sender = null, RoutedEventArgs e = null)
        {
            Properties.Settings.Default.OpeningMode = "L";
            await m_parseView.ShowMainListAsync();
        }

        /// <summary>
        /// Same pattern as ShowMainList_Click, with mode "T" and the main text view.
        /// </summary>
        public virtual async void ShowRefText_Click(object sender = null, RoutedEventArgs e = null)
        {
            Properties.Settings.Default.OpeningMode = "T";
            await m_parseView.ShowMainTextAsync();
        }
    }
}
