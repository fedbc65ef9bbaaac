/*
 * Exception type that expression functions can throw so that Evaluate passes its message to the
 * caller unwrapped.
 */
using System;

namespace DormeTo.Coletor.Helpers
{
	public class ExpressionException : Exception
	{
		#region Constructors

		public ExpressionException() { }

		public ExpressionException(string message) : base(message) { }

		public ExpressionException(string message, Exception innerException) : base(message, innerException) { }
		#endregion
	}
}
