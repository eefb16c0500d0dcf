// Stand-in for the application core (LANDEFEN.Kernel.V12Interfaces); not part of the product.
using System;
using System.Windows.Forms;

namespace LANDEFEN.Kernel.V12Interfaces
{
	public delegate void MessageEventHandler(object sender, MessageEventArgs e);

	/// <summary>A window message handed to listeners; Results tells the filter to swallow it.</summary>
	public class MessageEventArgs : EventArgs
	{
		public Message Message;
		public bool Results;

		public MessageEventArgs(Message message)
		{
			Message = message;
		}
	}

	/// <summary>Thrown when a file of the installation is missing.</summary>
	public class AppReinstallException : Exception
	{
		public AppReinstallException() { }

		public AppReinstallException(string message) : base(message) { }
	}
}
