/*
 * Event data holding a Cancel flag that is false unless set; a handler can set it to ask that the
 * action stop.
 */
using System;

namespace Telerik.Security.WebControls
{
	public class ActionCancelEventArgs : EventArgs
	{
		private bool _cancel;

		public ActionCancelEventArgs() : this(false) { }
		public ActionCancelEventArgs(bool cancel)
		{
			_cancel = cancel;
		}

		public bool Cancel
		{
			get
			{
				return _cancel;
			}
			set
			{
				_cancel = value;
			}
		}
	}
}
