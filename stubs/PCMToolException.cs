// Stand-in for the host framework's tool exception.

namespace DRAVEVIO.PCM.Utility.Exceptions
{
	using System;

	/// <summary>
	/// The exception a tool reports to the host.
	/// </summary>
	public class PCMToolException : Exception
	{
		/// <summary>
		/// An exception with a message.
		/// </summary>
		public PCMToolException(string message) : base(message)
		{
		}

		/// <summary>
		/// An exception that wraps another, with its message.
		/// </summary>
		public PCMToolException(Exception innerException) : base(innerException.Message, innerException)
		{
		}
	}
}
