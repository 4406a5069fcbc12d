using System;

namespace EvriDor
{
	/// <summary>
	/// An error of the framework whose message is shown to the user.
	/// </summary>
	public class MIVATIXException : Exception
	{
		public MIVATIXException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Thrown when an action needs the server and the network can't be reached.
	/// </summary>
	public class MIVATIXNetworkRequiredException : MIVATIXException
	{
		public MIVATIXNetworkRequiredException(string message) : base(message)
		{
		}
	}
}
