using System;
using System.Runtime.Serialization;

namespace RalviDor.SoundSystem
{
    /// <summary>Exception thrown by the sound system.</summary>
    [Serializable]
    public class SoundException : Exception
    {
        /// <summary>
        /// Defaults to 255 whenever a constructor other than the error code one is used.
        /// </summary>
        public int ErrorCode { get; } = byte.MaxValue;

        /// <summary>Initializes a new instance of the Exception class with the specified
        /// error code.</summary>
        public SoundException(int errorCode)
        {
            // This constructor passes no message, so the base class supplies its default message.
            this.ErrorCode = errorCode;
        }

        /// <summary>Initializes a new instance of the Exception class.</summary>
        public SoundException() : base() { }

        /// <summary>Initializes a new instance of the Exception class with a specified
        /// error message.</summary>
        /// <param name="message">The message that describes the error.</param>
        public SoundException(string message) : base(message) { }

        /// <summary>Initializes a new instance of the Exception class with a specified
        /// error message and a reference to the inner exception that is the cause of this
        /// exception.</summary>
        public SoundException(string message, Exception inner) : base(message, inner) { }

        /// <summary>Initializes a new instance of the Exception class with serialized data.
        /// </summary>
        protected SoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
