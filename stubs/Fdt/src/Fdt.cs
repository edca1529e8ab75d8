// Stand-in for the FDT 2.0 common types of namespace Fdt (lists, progress, application ids), written from the product's calls.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fdt
{
    /// <summary>
    /// The FDT application ids of user interface functions.
    /// </summary>
    public enum ApplicationId
    {
        /// <summary>Offline parameterization.</summary>
        OfflineParameterize,

        /// <summary>Online parameterization.</summary>
        OnlineParameterize
    }

    /// <summary>
    /// The ordered, serialisable list used for all FDT collections.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public class FdtList<T> : List<T>
    {
        /// <summary>
        /// Initializes an empty list.
        /// </summary>
        public FdtList()
        {
        }

        /// <summary>
        /// Initializes a list holding the given items in their order.
        /// </summary>
        /// <param name="items">The items.</param>
        public FdtList(params T[] items)
            : base(items ?? new T[0])
        {
        }
    }

    /// <summary>
    /// Thrown when an FDT operation fails.
    /// </summary>
    [Serializable]
    public class FdtOperationFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance with a message.
        /// </summary>
        /// <param name="message">The message.</param>
        public FdtOperationFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance with a message and the causing exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The causing exception.</param>
        public FdtOperationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Progress of an operation.
    /// </summary>
    [DataContract]
    public class ProgressInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="percentComplete">Progress in percent.</param>
        public ProgressInfo(int percentComplete)
        {
            PercentComplete = percentComplete;
        }

        /// <summary>Gets or sets the progress in percent.</summary>
        [DataMember]
        public int PercentComplete { get; set; }

        /// <summary>Gets or sets a progress message.</summary>
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// Progress of an operation that carries partial data.
    /// </summary>
    /// <typeparam name="T">Type of the partial data.</typeparam>
    [DataContract]
    public class ProgressInfo<T> : ProgressInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="percentComplete">Progress in percent.</param>
        public ProgressInfo(int percentComplete)
            : base(percentComplete)
        {
        }

        /// <summary>
        /// Initializes a new instance with partial data.
        /// </summary>
        /// <param name="percentComplete">Progress in percent.</param>
        /// <param name="data">The partial data.</param>
        public ProgressInfo(int percentComplete, T data)
            : base(percentComplete)
        {
            Data = data;
        }

        /// <summary>Gets or sets the partial data.</summary>
        [DataMember]
        public T Data { get; set; }
    }

    /// <summary>
    /// Reports progress of an operation.
    /// </summary>
    /// <param name="progressInfo">The progress.</param>
    /// <param name="asyncState">The caller state.</param>
    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);

    /// <summary>
    /// Reports progress of an operation with partial data.
    /// </summary>
    /// <typeparam name="T">Type of the partial data.</typeparam>
    /// <param name="progressInfo">The progress.</param>
    /// <param name="asyncState">The caller state.</param>
    public delegate void ProgressCallback<T>(ProgressInfo<T> progressInfo, object asyncState);
}
