/*
 * Event data carrying either a native pointer or a text message: each constructor sets one and
 * clears the other, the pointer to IntPtr.Zero or the text to an empty string, so handlers can
 * tell which was supplied.
 */
using System;
using System.Runtime.InteropServices;

namespace GALMENIX
{
	// Define a class to hold custom event info

	[StructLayout		(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MyEventArgs : EventArgs
	{        
		private IntPtr messagePointer ;
		private string messageText ;

		// Constructor.
		internal MyEventArgs (IntPtr messageData)
		{
			msg = messageData ;
			msgString = "" ;
		}

		internal MyEventArgs (string messageData)
		{
			msg = IntPtr.Zero ;
			msgString = messageData ;
		}
        
		// Properties.
		internal virtual IntPtr msg 
		{
			get
			{
				return (messagePointer) ;
			}
			set
			{
				messagePointer = value ;
			}
		}

		internal virtual string msgString 
		{
			get
			{
				return (messageText) ;
			}
			set
			{
				messageText = value ;
			}
		}
	}
}
