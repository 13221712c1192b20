/*
 * Credit-card exception types: CreditCardException derives from Exception, and
 * CreditCardAuthenticationException derives from it. Each type has the usual four constructors,
 * including the protected serialization constructor that goes with [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace FrameworkBO.Util.CreditCard
{
	[Serializable]
	public class CreditCardException : Exception
	{
		
		/// <summary>
		/// Without arguments, it passes a fixed placeholder message to the base class.
		/// </summary>
		public CreditCardException() : base("Developer: The method or operation is not implemented.") {}

		public CreditCardException(string message) : base(message) {}
	
		public CreditCardException(string message, Exception innerException) : base(message, innerException) {}

		protected CreditCardException(SerializationInfo info, StreamingContext context) : base(info, context) {}

	}

	[Serializable]
	public class CreditCardAuthenticationException : CreditCardException
	{
		
		public CreditCardAuthenticationException() : base("Developer: The method or operation is not implemented.") {}

		public CreditCardAuthenticationException(string message) : base(message) {}
	
		public CreditCardAuthenticationException(string message, Exception innerException) : base(message, innerException) {}

		protected CreditCardAuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) {}

	}
}
