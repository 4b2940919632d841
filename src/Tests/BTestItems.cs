using System;
using System.Windows;

namespace SolriLix.Tests {

	public class BChoice {
		public BChoice(string Text, int Choice, int CorrectChoice) {
			this.Text = Text;
			this.Choice = Choice;
			this.CorrectChoice = CorrectChoice;
		}
		public string Text { get; set; }
		public int Choice { get; set; }
		public int CorrectChoice { get; set; }
	}

	public class ConverterBChoice : System.Windows.Data.IValueConverter {

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// The integer is shifted by a fixed code-point offset to produce a single marker
			// character for each choice.
			return ((char)(10101 + (int)value)).ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return DependencyProperty.UnsetValue;
		}
	}

	public class ConverterBVisibilityReview : System.Windows.Data.IValueConverter {

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			int boxKind = (int)value;
			var isUnknown = parameter as String == "Unknown";
			var isReview = parameter as String == "Review";
			// Kinds below 6 are shown only when no parameter is given. Kind 6 needs "Unknown" and
			// kind 7 needs "Review"; every other combination is collapsed.
			if (boxKind < 6 && parameter == null) {
				return Visibility.Visible;
			} else if (boxKind == 6 && isUnknown) {
				return Visibility.Visible;
			} else if (boxKind == 7 && isReview) {
				return Visibility.Visible;
			} else {
				return Visibility.Collapsed;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return DependencyProperty.UnsetValue;
		}
	}

	public class BEntry : TestEntry {
		public BEntry(string Chinese) : base(Chinese, null, null) { }
		public string Dummy1 { get; set; }
		public string Dummy2 { get; set; }
		public string Dummy3 { get; set; }
		public string Dummy4 { get; set; }
		public int correctChoice;
	}
}
