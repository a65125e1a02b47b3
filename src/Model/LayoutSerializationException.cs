using System;
using System.Runtime.Serialization;

namespace ElleLix.Visualization.Layout.Model
{
	/// <summary>
	/// Represents errors that occur while loading or saving layouts
	/// </summary>
	[Serializable]
	public class LayoutSerializationException : Exception
	{
		#region constructors

		/// <summary>
		/// Construct an instance of LayoutSerializationException
		/// </summary>
		public LayoutSerializationException()
		{
		}

		/// <summary>
		/// Construct an instance of LayoutSerializationException
		/// </summary>
		/// <param name="message">Message describing the error</param>
		public LayoutSerializationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Construct an instance of LayoutSerializationException
		/// </summary>
		/// <param name="message">Message describing the error</param>
		/// <param name="innerException">The exception that is the cause of the Exception</param>
		public LayoutSerializationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Construct an instance of LayoutSerializationException
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown</param>
		/// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		protected LayoutSerializationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion
	}
}
