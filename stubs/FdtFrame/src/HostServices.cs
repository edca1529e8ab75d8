// Stand-in for the FDT frame's host services to a DTM: frame UI (message boxes), logger (to stderr) and the sink of the DTM's UI function events.
using System;
using System.Collections.Generic;

using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Infrastructure;

namespace FdtFrame
{
    /// <summary>
    /// The frame application and its UI: a console frame cannot show a message box, so it prints
    /// the box to stderr and answers with the box's default.
    /// </summary>
    public sealed class ConsoleFrameApplication : IFrameApplication, IFrameUi
    {
        /// <inheritdoc />
        public IFrameUi FrameUi
        {
            get { return this; }
        }

        /// <inheritdoc />
        public TResult ShowMessageBox<TButton, TImage, TResult>(string text, string caption, TButton button, TImage image, TResult defaultResult)
        {
            Console.Error.WriteLine("[message box] " + caption + ": " + text + " (" + button + ", " + image + ") -> " + defaultResult);
            return defaultResult;
        }
    }

    /// <summary>
    /// The frame's logger: prints to stderr and keeps the entries.
    /// </summary>
    public sealed class ConsoleLogger : IDtmLogger
    {
        private readonly object _sync = new object();
        private readonly List<string> _entries = new List<string>();

        /// <summary>Gets or sets whether entries are printed to stderr.</summary>
        public bool Print { get; set; } = true;

        /// <summary>Gets a copy of the entries logged so far.</summary>
        public IList<string> Entries
        {
            get
            {
                lock (_sync)
                {
                    return _entries.ToArray();
                }
            }
        }

        /// <summary>Gets the last error entry, or null.</summary>
        public string LastError { get; private set; }

        /// <inheritdoc />
        public void LogError(object sender, Exception exception, string message)
        {
            Add("error", sender, message + (exception == null ? string.Empty : " " + Describe(exception)));
        }

        /// <inheritdoc />
        public void LogError(object sender, string message)
        {
            Add("error", sender, message);
        }

        /// <inheritdoc />
        public void LogWarning(object sender, Exception exception, string message)
        {
            Add("warning", sender, message + (exception == null ? string.Empty : " (" + exception.Message + ")"));
        }

        /// <summary>
        /// Describes an exception with its inner exceptions on one line.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The text.</returns>
        public static string Describe(Exception exception)
        {
            string text = string.Empty;
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                text += (text.Length == 0 ? string.Empty : " <- ") + e.GetType().Name + ": " + e.Message;
            }

            return text;
        }

        private void Add(string level, object sender, string message)
        {
            string entry = level + ": " + (sender == null ? string.Empty : sender.GetType().Name + ": ") + message;
            lock (_sync)
            {
                _entries.Add(entry);
                if (level == "error")
                {
                    LastError = entry;
                }
            }

            if (Print)
            {
                Console.Error.WriteLine("[log] " + entry.TrimEnd());
            }
        }
    }

    /// <summary>
    /// Receives the events a DTM sends to its open UI functions; a console frame has none open,
    /// so it keeps and prints them.
    /// </summary>
    public sealed class UiFunctionEventSink : IDtmFunctions
    {
        private readonly object _sync = new object();
        private readonly List<DtmEventMessage> _events = new List<DtmEventMessage>();

        /// <summary>Gets a copy of the events received so far.</summary>
        public IList<DtmEventMessage> Events
        {
            get
            {
                lock (_sync)
                {
                    return _events.ToArray();
                }
            }
        }

        /// <inheritdoc />
        public void SendUiFunctionEvent(DtmEventMessage message)
        {
            lock (_sync)
            {
                _events.Add(message);
            }

            Console.Error.WriteLine("[event] " + (message == null ? "null" : message.GetType().Name));
        }
    }
}
