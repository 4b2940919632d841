/*
 * Creates one shared set of WPF routed UI commands, once, in the static constructor, and exposes
 * each through a read-only static property so that XAML and code-behind refer to the same
 * instances. The commands fall into popup, script view and conversion, rating, column toggle,
 * track and export groups. Only the rating and track commands carry default key gestures. The
 * class defines no handlers: whichever element registers a CommandBinding for a command decides
 * what it does and when it is enabled.
 */
using System.Windows.Input;

namespace SolriLix
{
	//
	// Commands available in the XAML code
	//
	public class AppCommands
	{
		/// <summary>
		/// Only the static constructor assigns these fields, so each property always returns the
		/// same instance. That identity matters because a CommandBinding matches a command by its
		/// instance, not by its name.
		/// </summary>
		static RoutedUICommand popupLarge;
		static RoutedUICommand popupSmall;
		static RoutedUICommand popupFixed;
		static RoutedUICommand popupHover;

		static RoutedUICommand viewSimplified;
		static RoutedUICommand viewTraditional;
		static RoutedUICommand convertToSimplified;
		static RoutedUICommand convertToTraditional;

		static RoutedUICommand setRating0;
		static RoutedUICommand setRating1;
		static RoutedUICommand setRating2;
		static RoutedUICommand setRating3;
		static RoutedUICommand toggleColumnHskWord;
		static RoutedUICommand toggleColumnHskChars;
		static RoutedUICommand toggleColumnHskOld;
		static RoutedUICommand toggleColumnRating;

		static RoutedUICommand addTrack;
		static RoutedUICommand addTrackSilence;
		static RoutedUICommand addTrackEnd;
		static RoutedUICommand addTrackInText;

		static RoutedUICommand exportSeparateWords;

		//
		// Construction
		//
		static AppCommands()
		{
			// Define the commands
			popupLarge = new RoutedUICommand("PopupLarge", "PopupLarge", typeof(AppCommands), null);
			// Each command uses the same string for its name and its text. A null gesture
			// collection means no default key, so these commands run only from an element bound to
			// them or from code.
			popupSmall = new RoutedUICommand("PopupSmall", "PopupSmall", typeof(AppCommands), null);
			popupFixed = new RoutedUICommand("PopupFixed", "PopupFixed", typeof(AppCommands), null);
			popupHover = new RoutedUICommand("PopupHover", "PopupHover", typeof(AppCommands), null);

			viewSimplified = new RoutedUICommand("ViewSimplified", "ViewSimplified", typeof(AppCommands), null);
			viewTraditional = new RoutedUICommand("ViewTraditional", "ViewTraditional", typeof(AppCommands), null);
			convertToSimplified = new RoutedUICommand("ConvertToSimplified", "ConvertToSimplified", typeof(AppCommands), null);
			convertToTraditional = new RoutedUICommand("ConvertToTraditional", "ConvertToTraditional", typeof(AppCommands), null);

			// One variable is reused, but a new InputGestureCollection is built for each command
			// so that gestures added for one command never land in another's list.
			InputGestureCollection inputs;

			// The rating keys run down the function row: F6 goes with SetRating3, F7 with
			// SetRating2, F8 with SetRating1 and Ctrl+F8 with SetRating0. The third KeyGesture
			// argument is only the display string shown next to menu items.
			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F8, ModifierKeys.Control, "Ctrl+F8"));
			setRating0 = new RoutedUICommand("SetRating0", "SetRating0", typeof(AppCommands), inputs);

			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F8, ModifierKeys.None, "F8"));
			setRating1 = new RoutedUICommand("SetRating1", "SetRating1", typeof(AppCommands), inputs);

			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F7, ModifierKeys.None, "F7"));
			setRating2 = new RoutedUICommand("SetRating2", "SetRating2", typeof(AppCommands), inputs);

			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F6, ModifierKeys.None, "F6"));
			setRating3 = new RoutedUICommand("SetRating3", "SetRating3", typeof(AppCommands), inputs);

			toggleColumnHskWord = new RoutedUICommand("ToggleColumnHskWord", "ToggleColumnHskWord", typeof(AppCommands), null);
			toggleColumnHskChars = new RoutedUICommand("ToggleColumnHskChars", "ToggleColumnHskChars", typeof(AppCommands), null);
			toggleColumnHskOld = new RoutedUICommand("ToggleColumnHskOld", "ToggleColumnHskOld", typeof(AppCommands), null);
			toggleColumnRating = new RoutedUICommand("ToggleColumnRating", "ToggleColumnRating", typeof(AppCommands), null);

			// F6, F7 and F8 are also the rating keys, and F5 is added here. Which command a key
			// press triggers depends on which of them have command bindings along the focused
			// element's route.
			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F6, ModifierKeys.None, "F6"));
			addTrack = new RoutedUICommand("AddTrack", "AddTrack", typeof(AppCommands), inputs);

			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F7, ModifierKeys.None, "F7"));
			addTrackSilence = new RoutedUICommand("AddTrackSilence", "AddTrackSilence", typeof(AppCommands), inputs);

			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F8, ModifierKeys.None, "F8"));
			addTrackEnd = new RoutedUICommand("AddTrackEnd", "AddTrackEnd", typeof(AppCommands), inputs);

			inputs = new InputGestureCollection();
			inputs.Add(new KeyGesture(Key.F5, ModifierKeys.None, "F5"));
			addTrackInText = new RoutedUICommand("AddTrackInText", "AddTrackInText", typeof(AppCommands), inputs);

			// This is the only command whose text ("Export") differs from its name, so a menu item
			// without its own header shows "Export".
			exportSeparateWords = new RoutedUICommand("Export", "ExportSeparateWords", typeof(AppCommands), null);
		}

		/// <summary>
		/// These are getter-only accessors, so callers cannot swap a command after bindings have
		/// been made against it.
		/// </summary>
		public static RoutedUICommand PopupLarge { get { return popupLarge; } }
		public static RoutedUICommand PopupSmall { get { return popupSmall; } }
		public static RoutedUICommand PopupFixed { get { return popupFixed; } }
		public static RoutedUICommand PopupHover { get { return popupHover; } }

		public static RoutedUICommand ViewSimplified { get { return viewSimplified; } }
		public static RoutedUICommand ViewTraditional { get { return viewTraditional; } }
		public static RoutedUICommand ConvertToSimplified { get { return convertToSimplified; } }
		public static RoutedUICommand ConvertToTraditional { get { return convertToTraditional; } }

		public static RoutedUICommand SetRating0 { get { return setRating0; } }
		public static RoutedUICommand SetRating1 { get { return setRating1; } }
		public static RoutedUICommand SetRating2 { get { return setRating2; } }
		public static RoutedUICommand SetRating3 { get { return setRating3; } }

		public static RoutedUICommand ToggleColumnHskWord { get { return toggleColumnHskWord; } }
		public static RoutedUICommand ToggleColumnHskChars { get { return toggleColumnHskChars; } }
		public static RoutedUICommand ToggleColumnHskOld { get { return toggleColumnHskOld; } }
		public static RoutedUICommand ToggleColumnRating { get { return toggleColumnRating; } }

		public static RoutedUICommand AddTrack { get { return addTrack; } }
		public static RoutedUICommand AddTrackSilence { get { return addTrackSilence; } }
		public static RoutedUICommand AddTrackEnd { get { return addTrackEnd; } }
		public static RoutedUICommand AddTrackInText { get { return addTrackInText; } }

		public static RoutedUICommand ExportSeparateWords { get { return exportSeparateWords; } }
	}
}
