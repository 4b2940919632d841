/*
 * An attached bool that drives a DataGridColumn's Visibility, so markup can show or hide a column
 * through a true/false value; true maps to Visible and false to Collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolriLix
{
    public class VisibilityAttachedProperty
    {
        /// <summary>
        /// Defaults to true, so the change handler runs only once a value differs, such as false,
        /// leaving untouched columns as they are.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.RegisterAttached("Visibility", typeof(bool), typeof(VisibilityAttachedProperty), new PropertyMetadata(true, OnVisibilityChanged));

        public static bool GetVisibility(DependencyObject obj)
        {
            return (bool)obj.GetValue(VisibilityProperty);
        }

        public static void SetVisibility(DependencyObject obj, bool value)
        {
            obj.SetValue(VisibilityProperty, value);
        }

        private static void OnVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // False collapses the column rather than hiding it, so it takes no width.
            if ((bool)e.NewValue)
                (d as DataGridColumn).Visibility = Visibility.Visible;
            else
                (d as DataGridColumn).Visibility = Visibility.Collapsed;
        }
    }
}
