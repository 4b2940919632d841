/*
 * Pairs a dispatcher timer with an arbitrary payload; Publisher groups three string fields.
 */
using System.Windows.Threading;

namespace SolriLix
{
	public class AppTimer
	{
		public object Data;
		public DispatcherTimer Timer = new DispatcherTimer();
	}

	public class Publisher
	{
		public string Pid1;
		public string Pid2;
		public string Prefix;
	}
}
