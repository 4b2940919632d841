/*
 * A dialog for choosing two foreground colors, previewed as the Foreground brushes of NewB and
 * NewC before they are saved. Each pick button opens a ColorDialog that starts on the saved color
 * and on the custom colors kept in settings, and then saves the custom palette back. Apply writes
 * both preview brushes to settings and their string form to App. It then flips ColorsChanged, so
 * the setting changes on every Apply. Ok runs Apply before it closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Text;
using System.Windows.Interop;

namespace SolriLix
{
    public partial class DlgColors
    {
        private App App = System.Windows.Application.Current as App;

        public DlgColors()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Applying first means the saved settings and App match the previews before
            // DialogResult closes the window.
            Apply_Click(sender, e);
            DialogResult = true;
        }

        private void Defaults_Click(object sender, RoutedEventArgs e)
        {
            NewB.Foreground = GetDefaultBrush("ForegroundB");
            NewC.Foreground = GetDefaultBrush("ForegroundC");
        }

        private static SolidColorBrush GetDefaultBrush(string propertyName)
        {
            // Reads the setting's string default, skips its first three characters and parses the
            // rest as hex RGB.
            var color = Convert.ToUInt32((Properties.Settings.Default.Properties[propertyName].DefaultValue as string).Substring(3), 16);
            // For example, a remainder of 102030 parses to 0x102030, so r = 0x10, g = 0x20 and b =
            // 0x30.
            byte r = (byte)(color / (256u * 256u));
            byte g = (byte)((color % (256u * 256u)) / 256u);
            byte b = (byte)(color % 256u);
            return new SolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, b));
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ForegroundB = NewB.Foreground as SolidColorBrush;
            Properties.Settings.Default.ForegroundC = NewC.Foreground as SolidColorBrush;
            App.ForegroundB = Properties.Settings.Default.ForegroundB.ToString();
            App.ForegroundC = Properties.Settings.Default.ForegroundC.ToString();
            // Toggling rather than setting true makes the value differ after every Apply, even
            // when the colors were already changed once.
            Properties.Settings.Default.ColorsChanged = !Properties.Settings.Default.ColorsChanged;
        }

        private void ForegroundB_Click(object sender, RoutedEventArgs e)
        {
            var colorDialog = GetColorDialog(Properties.Settings.Default.ForegroundB.Color);
            // On cancel, the preview and the saved custom colors are left unchanged.
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;             // Cancelled

            NewB.Foreground = GetBrush(colorDialog);
            SaveCustomColors(colorDialog);
        }

        private void ForegroundC_Click(object sender, RoutedEventArgs e)
        {
            var colorDialog = GetColorDialog(Properties.Settings.Default.ForegroundC.Color);
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;             // Cancelled

            NewC.Foreground = GetBrush(colorDialog);
            SaveCustomColors(colorDialog);
        }

        #endregion Event Handlers

        #region Private Methods

        private static ColorDialog GetColorDialog(System.Windows.Media.Color color)
        {
            var colorDialog = new ColorDialog();
            colorDialog.AllowFullOpen = true;
            colorDialog.FullOpen = true;
            // Alpha is set to 0 here, and only the RGB channels seed the picker.
            colorDialog.Color = System.Drawing.Color.FromArgb(0, color.R, color.G, color.B);
            try
            {
                if (Properties.Settings.Default.CustomColors.Length > 0)
                {
                    // A split on an empty separator array splits on whitespace, which matches the
                    // spaces written by SaveCustomColors.
                    var values = Properties.Settings.Default.CustomColors.Split(new char[] { });
                    var customColors = new int[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        // A bad number throws; the catch below then leaves the dialog with its own
                        // custom colors.
                        customColors[i] = int.Parse(values[i]);
                    }
                    colorDialog.CustomColors = customColors;
                }
            }
            catch
            {
                // NA
            }
            return colorDialog;
        }

        private static SolidColorBrush GetBrush(ColorDialog colorDialog)
        {
            // All four channels, alpha included, come from the dialog's color.
            return new SolidColorBrush(new System.Windows.Media.Color { A = colorDialog.Color.A, B = colorDialog.Color.B, G = colorDialog.Color.G, R = colorDialog.Color.R });
        }

        private static void SaveCustomColors(ColorDialog colorDialog)
        {
            var customColors = colorDialog.CustomColors;
            var sb = new StringBuilder();
            // Writes the values space-separated, so [1, 2, 3] becomes "1 2 3", with no trailing
            // space.
            for (int i = 0; i < customColors.Length; i++)
            {
                sb.Append(customColors[i]);
                if (i < customColors.Length - 1)
                    sb.Append(" ");
            }
            Properties.Settings.Default.CustomColors = sb.ToString();
        }

        #endregion Private Methods
    }
}
