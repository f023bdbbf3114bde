/*
 * Event arguments that add no members to EventArgs, carrying no data.
 */
using System;

namespace ObtaNo.IO
{
	public class ConnectionChangedEventArgs : EventArgs
	{
	}
}
