// Stand-in for the DTM framework's bus-mapping exceptions (SydaRio.DtmManager.Communication.BusMapping.Exceptions), written from their callers.
using System;

namespace SydaRio.DtmManager.Communication.BusMapping.Exceptions
{
    /// <summary>
    /// A failure of a bus-mapping job.
    /// </summary>
    [Serializable]
    public class BusMappingException : Exception
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="message">The message.</param>
        public BusMappingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The cause.</param>
        public BusMappingException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A failure while creating transaction requests.
    /// </summary>
    [Serializable]
    public class TransactionRequestCreationException : BusMappingException
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="message">The message.</param>
        public TransactionRequestCreationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The cause.</param>
        public TransactionRequestCreationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A failure while mapping transaction responses.
    /// </summary>
    [Serializable]
    public class TransactionResponseMappingException : BusMappingException
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The cause.</param>
        public TransactionResponseMappingException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
