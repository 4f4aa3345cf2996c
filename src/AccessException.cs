using System;

namespace TORLATIX.Office
{
    /// <summary>
    /// class that extends Exception and adds a Number property
    /// Instead of a gaggle of specific exception types, we create one.
    /// </summary>
    public class AccessException : Exception
    {
        /// <summary>
        /// Defaults to 1 so an exception built only from a message still carries a non-zero number;
        /// callers may overwrite it through Number.
        /// </summary>
        private int m_Number = 1;

        /// <summary>Constructor with message</summary>
        /// <param name="message">The message to incorporate in the exception</param>
        public AccessException(string message)
            : base(message)
        {
        }

        /// <summary>Constructor with message and the exception that caused it</summary>
        /// <param name="message">The message to incorporate in the exception</param>
        /// <param name="innerException">The exception that caused this one</param>
        public AccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Provides the exception number</summary>
        public int Number
        {
            get { return m_Number; }
            set { m_Number = value; }
        }
    }
}
