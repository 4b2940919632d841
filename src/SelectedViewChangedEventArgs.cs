/*
 * Carries the key of a newly selected view to event handlers.
 */
using System;

namespace SolriLix
{
	public class SelectedViewChangedEventArgs : EventArgs
	{
		public string NewKey;
		public SelectedViewChangedEventArgs(string NewKey)
		{
			this.NewKey = NewKey;
		}
	}
}
