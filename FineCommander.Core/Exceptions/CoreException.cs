/*
 * Exception type for the core library, built from a message, a message and inner exception, or an
 * inner exception alone.
 */
using System;

namespace FineCommander.Core.Exceptions
{
	public class CoreException : Exception
	{
		public CoreException(string message)
			: base(message)
		{
		}

		public CoreException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Reuses the inner message, so a null inner exception throws here.
		/// </summary>
		public CoreException(Exception innerException)
			: base(innerException.Message, innerException)
		{
		}
	}
}
