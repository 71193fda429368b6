/*
 * Collects log messages from any thread and shows them, colored and time-stamped, in a WinForms
 * RichTextBox. Every write goes through WriteMsgInternal, which records the message in two history
 * rings and raises OnMessage under logBufferLock. Once SetRTFBox subscribes LogBoxWriter, raised
 * messages are queued in messageBuffer, seeded with the history, and FlushMessageBuffer later
 * drains that queue into the box through HandleMessageFlush. CaptureScope holds both locks to read
 * back the text queued while it is open. Whenever both locks are held, logBufferLock is taken
 * before messageBuffer.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JetBrains.Annotations;
using Shared;

namespace System
{
    public static class Logger
    {
        #region Event

        public delegate void OnLogMessageDelegate(LogMessage msg);
        /// <summary>
        /// Backing delegate of OnMessage; it is null until a handler is added, which is why
        /// WriteMsgInternal invokes it with ?.
        /// </summary>
        private static OnLogMessageDelegate OnLogMessage;

        /// <summary>
        /// The accessors update the backing delegate without a lock: each builds a new combined
        /// delegate from a snapshot and publishes it only if no other thread replaced the field
        /// meanwhile.
        /// </summary>
        public static event OnLogMessageDelegate OnMessage
        {
            add
            {
                var current = OnLogMessage;
                OnLogMessageDelegate before, after;
                do
                {
                    before = current;
                    after = (OnLogMessageDelegate) Delegate.Combine(before, value);
                    // CompareExchange returns the value it found; if that is not the snapshot,
                    // another thread changed the field, so the loop retries with the newer
                    // delegate instead of overwriting that change.
                    current = Interlocked.CompareExchange(ref OnLogMessage, after, before);
                } while (current != before);
            }
            remove
            {
                var current = OnLogMessage;
                OnLogMessageDelegate before, after;
                do
                {
                    before = current;
                    // Removing a handler that is not subscribed yields the same delegate, so the
                    // exchange succeeds on the first pass.
                    after = (OnLogMessageDelegate) Delegate.Remove(before, value);
                    current = Interlocked.CompareExchange(ref OnLogMessage, after, before);
                } while (current != before);
            }
        }

        #endregion

        #region Exposed

        /// <summary>
        ///     The Red / Ex. Color (Used for Exceptions)
        /// </summary>
        public static Color ColorException = Color.FromArgb(226, 0, 0).B(0.15);

        /// <summary>
        ///     The OrangeRed / Error Color
        /// </summary>
        public static Color ColorError = Color.OrangeRed.B(0.1);

        /// <summary>
        ///     The Warning Color
        /// </summary>
        public static Color ColorWarning = Color.FromArgb(255, 192, 0).B(0.2);

        /// <summary>
        ///     The Info Color
        /// </summary>
        public static Color ColorInfo = Color.DimGray;

        /// <summary>
        ///     The Debug Color
        /// </summary>
        public static Color ColorDebug = Color.DimGray.W(0.5);

        /// <summary>
        ///     Display milliseconds in logs
        /// </summary>
        public static bool DisplayMilliseconds = false;

        #endregion

        #region Vars

        /// <summary>
        /// Messages history kept for exceptions
        /// </summary>
        private static RingBuffer<LogMessage> exceptionHistory = new RingBuffer<LogMessage>(10);

        /// <summary>
        /// Access to message buffers and exception history is locked using this object
        /// </summary>
        private static readonly object logBufferLock = new object();

        /// <summary>
        /// History of the latest messages
        /// </summary>
        private static RingBuffer<LogMessage> messageHistory = new RingBuffer<LogMessage>(1000);

        /// <summary>
        /// Buffer holding the messages until they are printed on the Log
        /// </summary>
        private static readonly List<LogMessage> messageBuffer = new List<LogMessage>();

        #endregion

        #region Static
        /// <summary>
        /// Returns exceptionHistory as an array: the latest messages of every level, up to its
        /// capacity of 10, not only exception entries.
        /// </summary>
        internal static LogMessage[] GetRecentMessages()
        {
            return exceptionHistory.ToArray();
        }

        #region Logging functions


        /// <summary>
        ///     Prints a Error / Critical message.
        /// </summary>
        /// <param name="format">Format of the message. Pass just a single string to pass the parameter as is.</param>
        [StringFormatMethod("format")]
        public static void Error(string format, params object[] args)
        {
            // With no args the text is used as is, so braces in it need no escaping; with args it
            // goes through string.Format, which throws on a malformed pattern. The same rule holds
            // for the other formatting methods.
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(ColorError, format, false, LogLevel.Error, true);
        }

        /// <summary>
        ///     Prints a warning message.
        /// </summary>
        /// <param name="format">Format of the message. Pass just a single string to pass the parameter as is.</param>
        [StringFormatMethod("format")]
        public static void Warning(string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(ColorWarning, format, false, LogLevel.Warning, true);
        }

        /// <summary>
        ///     Prints a Information message.
        /// </summary>
        /// <param name="format">Format of the message. Pass just a single string to pass the parameter as is.</param>
        [StringFormatMethod("format")]
        public static void Info(string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(ColorInfo, format, false, LogLevel.Info, true);
        }

        /// <summary>
        /// Uses ColorInfo whatever the level; a level containing Debug still gets the "Debug: "
        /// prefix, and FileOnly keeps the message out of the box.
        /// </summary>
        [StringFormatMethod("format")]
        public static void Info(LogLevel logLevel, string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(ColorInfo, format, false, logLevel, true);
        }

        /// <summary>
        ///     Prints Developer debug message.
        /// </summary>
        /// <param name="format">Format of the message. Pass just a single string to pass the parameter as is.</param>
        [StringFormatMethod("format")]
        public static void DebugDev(string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            // WriteMsgInternal adds its own prefix too, so DebugDev("x") is stored as "Debug: Dev
            // Debug: x" plus a newline.
            WriteMsgInternal(ColorDebug, "Dev Debug: " + format, false, LogLevel.Debug, true);
        }

        /// <summary>
        ///     Prints a Debug message.
        /// </summary>
        /// <param name="format">Format of the message. Pass just a single string to pass the parameter as is.</param>
        [StringFormatMethod("format")]
        public static void Debug(string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(ColorDebug, format, false, LogLevel.Debug, true);
        }

        /// <summary>
        /// The Debug bit is always OR-ed in, so the given level only adds flags; GuiOnly gives
        /// Debug | GuiOnly.
        /// </summary>
        [StringFormatMethod("format")]
        public static void Debug(LogLevel logLevel, string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(ColorDebug, format, false, LogLevel.Debug | logLevel, true);
        }

        /// <summary>
        /// Debug level, with a caller-chosen color in place of ColorDebug.
        /// </summary>
        [StringFormatMethod("format")]
        public static void DebugWrite(Color color, string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            WriteMsgInternal(color, format, false, LogLevel.Debug, true);
        }

        [StringFormatMethod("format")]
        public static void DebugUI(string format, params object[] args)
        {
            if (args.Length > 0) format = string.Format(format, args);
            // GuiOnly is passed by the default filter of FlushMessageBuffer, so these messages
            // appear in the box.
            WriteMsgInternal(ColorDebug, "GUI Debug: " + format, false, LogLevel.Debug | LogLevel.GuiOnly, true);
        }


        /// <summary>
        ///     Logs an exception together with its inner exceptions.
        /// </summary>
        /// <param name="infoText">Information sent by the source exception caller</param>
        /// <param name="ex">Exception</param>
        public static void Exception(string infoText, Exception ex)
        {
            // With no exception object, the current call stack is logged instead, so the call site
            // is still recorded.
            if (ex == null)
            {
                WriteMsgInternal(ColorException,
                    "[Exception] " + Environment.NewLine + new StackTrace(),false,LogLevel.Info,true);
                return;
            }

            // Walks the InnerException chain outermost first; occurence grows by " Inner" per
            // level to mark the depth.
            var log = string.Empty;
            var occurence = string.Empty;
            var curEx = ex;
            while (curEx != null)
            {
                var sTrace = TrimStackTrace(curEx.StackTrace);
                // Each level reads newline, "[trace]", infoText, ":", depth marker, message; with
                // infoText "Load", the outer entry is "[trace] Load:boom" and the first inner one
                // "[trace] Load: Innerbad".
                log += string.Format("{0}[{3}] {1}:{4}{2}", Environment.NewLine, infoText, curEx.Message, sTrace,
                    occurence);

                // "[+ 0]" closes the last exception of the chain; "[+ 1] Type: " means an inner
                // exception follows.
                if (curEx.InnerException == null)
                    log += "[+ 0]" + Environment.NewLine;
                else
                {
                    log += "[+ 1] Type: " + Environment.NewLine;
                    occurence += " Inner";
                }
                curEx = curEx.InnerException;
            }

            // The whole chain is one message at Info level in ColorException, so level filters
            // treat it like Info.
            WriteMsgInternal(ColorException, log,false,LogLevel.Info,true);
        }
        #endregion       
        

        /// <summary>
        ///     Prints the given text with requested color.
        /// </summary>
        /// <param name="color">Color of the text to be printed.</param>
        /// <param name="text">Text to be printed.</param>
        public static void Write(Color color, string text, LogLevel logLevel = LogLevel.Info, bool newLine = true)
        {
            WriteMsgInternal(color, text, false, logLevel, newLine);
        }

        /// <summary>
        /// Calls are removed by the compiler unless DEBUG is defined where they are compiled, so
        /// their arguments are not even evaluated otherwise.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void WriteDebugOnly(Color color, string text, LogLevel logLevel, bool newLine)
        {
            WriteMsgInternal(color, text, false, logLevel, newLine);
        }

        /// <summary>
        ///     Prints the given text with requested color.
        /// </summary>
        /// <param name="color">Color of the text to be printed.</param>
        /// <param name="text">Text to be printed. (String Format)</param>
        /// <param name="args">Format Arguments for the text</param>
        [StringFormatMethod("text")]
        public static void Write(Color color, string text, params object[] args)
        {
            if (args.Length > 0) text = string.Format(text, args);
            WriteMsgInternal(color, text, false, LogLevel.Info, true);
        }
        /// <summary>
        /// Takes a plain array instead of params, so a caller can pass on an args array it
        /// received; an empty array leaves the text unformatted.
        /// </summary>
        [StringFormatMethod("text")]
        internal static void WriteFormatted(Color color, string text, object[] args)
        {
            if (args.Length > 0) text = string.Format(text, args);
            WriteMsgInternal(color, text, false, LogLevel.Info, true);
        }
        /// <summary>
        /// Holds logBufferLock and the messageBuffer monitor from construction until Dispose. Other
        /// threads' messages wait in WriteMsgInternal until then. Dispose must run on the thread
        /// that created the scope, because Monitor.Exit requires the owning thread.
        /// </summary>
        internal sealed class CaptureScope: IDisposable
        {
            /// <summary>
            /// When set, Dispose writes one more newline into the captured region.
            /// </summary>
            private bool insertSOL;
            /// <summary>
            /// Index in messageBuffer where the capture starts; only messages added after
            /// construction are returned.
            /// </summary>
            private int savedPoint;
            public CaptureScope(bool insertSOL = false)
            {
                this.insertSOL = insertSOL;
                // Locks are taken before Count is read, so no message from another thread lands
                // between the snapshot and the capture; Monitor is reentrant, so this thread can
                // keep logging inside the scope.
                Logger.LogBufferEnter();
                this.savedPoint = Logger.messageBuffer.Count;
            }
            /// <summary>
            /// Messages reach messageBuffer only through LogBoxWriter, so nothing is captured
            /// before SetRTFBox has run. Info("a") yields "a" and two newlines: one from
            /// WriteMsgInternal and one added here. A flush on this thread clears the buffer, after
            /// which start exceeds Count and the result is empty.
            /// </summary>
            internal string GetCapturedText()
            {
                var sb = new StringBuilder();
                int start = savedPoint;
                while (start < Logger.messageBuffer.Count)
                {
                    sb.Append(messageBuffer[start].Message);
                    if (!messageBuffer[start].IsInline)
                    {
                        sb.Append(Environment.NewLine);
                    }
                    start++;
                }
                return sb.ToString();
            }

            public void Dispose()
            {
                if (insertSOL)
                {
                    // The newline takes the last buffered message's level, Info if there is none, and
                    // is written before the lock is released, so it lands inside the capture.
                    WriteInline(ColorInfo, Environment.NewLine,
                        Logger.messageBuffer.Count > 0 ? Logger.messageBuffer.Last().LogLevel : LogLevel.Info);
                }
                // Releases in reverse order of LogBufferEnter.
                Logger.LogBufferExit();
            }
        }
        #region Privates
        /// <summary>
        /// Inline text gets no newline and is appended as is, continuing the current line in the
        /// box.
        /// </summary>
        internal static void WriteInline(Color color, string text, LogLevel logLevel)
        {
            WriteMsgInternal(color, text, true, logLevel, false);
        }
        /// <summary>
        /// Common Handler for all messages
        /// </summary>
        private static void WriteMsgInternal(Color color, string text, bool isInline, LogLevel logLevel, bool newLine)
        {
            // The newline goes on before the prefix is added, and HandleMessageFlush later trims
            // it again for non-inline messages.
            if (newLine)
            {
                text += Environment.NewLine;
            }
            // Any level with the Debug bit is prefixed, including DebugUI and Debug(LogLevel, ...)
            // messages.
            if ((logLevel & LogLevel.Debug) != 0)
            {
                text = "Debug: " + text;
            }
            var msg = new LogMessage(text, color, isInline, logLevel);
            // lockTaken lets finally release the lock only if it was acquired.
            var lockTaken = false;
            try
            {
                Monitor.Enter(logBufferLock, ref lockTaken);
                exceptionHistory.Add(msg);
                messageHistory.Add(msg);
                // Handlers run on the logging thread with logBufferLock held: one that logs again
                // re-enters the lock on the same thread, and other loggers wait until all handlers
                // return.
                OnLogMessage?.Invoke(msg);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(logBufferLock);
                }
            }
        }

        /// <summary>
        /// Target box, set by SetRTFBox; only FlushMessageBuffer and HandleMessageFlush touch it,
        /// so they must run on the box's UI thread.
        /// </summary>
        private static RichTextBox RTFLog;
        private static bool LastInline;
        /// <summary>
        /// Stays true until HandleMessageFlush writes its first message, so the box does not begin
        /// with an empty line.
        /// </summary>
        private static bool isFirst = true;
        /// <summary>
        /// Created once, so the same delegate instance is subscribed on each SetRTFBox call.
        /// </summary>
        private static OnLogMessageDelegate LogBoxHandler;
        public static void SetRTFBox(RichTextBox LogBox)
        {
            RTFLog = LogBox;

            if (LogBoxHandler == null)
            {
                LogBoxHandler = LogBoxWriter;
            }
            // Holding both locks means no message is logged between subscribing and copying
            // history: an earlier one is in messageHistory, a later one arrives through
            // LogBoxWriter, and none appears twice.
            lock (logBufferLock)
            lock (messageBuffer)
            {
                OnMessage += LogBoxHandler;
                // Replays up to the last 1000 messages logged before the box was set, shown at the
                // next flush.
                foreach (var msg in messageHistory)
                {
                    messageBuffer.Add(msg);
                }
            }

            ServiceGateway.Start();
        }

        /// <summary>
        /// A message is shown only if its level shares a bit with allowedLogFilter and lacks
        /// FileOnly.
        /// </summary>
        public static void FlushMessageBuffer(LogLevel allowedLogFilter = LogLevel.Debug
                                                                          | LogLevel.Info
                                                                          | LogLevel.Warning
                                                                          | LogLevel.Error
                                                                          | LogLevel.GuiOnly)
        {
            // Count is read without the lock; a message added right after waits for the next
            // flush. The buffer only fills once SetRTFBox has set RTFLog.
            if (messageBuffer.Count == 0) return;

            // save current selection
            int SelectionStart = RTFLog.SelectionStart;
            // Selection and scroll offset are saved because HandleMessageFlush moves the selection
            // to the end for every append.
            int SelectionLength = RTFLog.SelectionLength;
            Point topLeft = RTFLog.AutoScrollOffset;

            // read new messages
            lock (messageBuffer)
            {
                // The lock keeps LogBoxWriter from adding during the loop, so Clear cannot drop a
                // message that was never shown.
                for (var i = 0; i < messageBuffer.Count; i++)
                {
                    var msg = messageBuffer[i];
                    if (msg == null) continue;

                    // FileOnly overrides the filter: such messages never reach the box, though
                    // LastInline still follows them.
                    if ((LogLevel.FileOnly & msg.LogLevel) == 0)
                    {
                        if ((msg.LogLevel & allowedLogFilter) != 0)
                        {
                            HandleMessageFlush(msg);
                        }
                    }
                    LastInline = msg.IsInline;
                }
                messageBuffer.Clear();
            }
            // Only an actual user selection is restored; with none, the caret stays after the new
            // text.
            if (SelectionLength > 0)
            {
                // restore scroll position

                RTFLog.SelectionStart = SelectionStart;
                RTFLog.SelectionLength = SelectionLength;
                RTFLog.AutoScrollOffset = topLeft;
            }
        }

        /// <summary>
        /// Non-inline messages start a new line with a gray timestamp; inline ones continue the
        /// current line in their own color.
        /// </summary>
        private static void HandleMessageFlush(LogMessage msg)
        {
            if (msg.ShowInUI == false) return;

            // Each append goes at the end with an empty selection, so the SelectionColor set next
            // applies only to the appended text.
            RTFLog.Select(RTFLog.TextLength, 0); // set to end

            if (msg.IsInline == false)
            {
                // The break is written before each entry rather than after, so the box never ends
                // with an empty line.
                if (isFirst == false)
                {
                    RTFLog.AppendText(Environment.NewLine);
                }
                RTFLog.SelectionColor = Color.DimGray;
                RTFLog.AppendText(DisplayMilliseconds ? msg.DateTimeFormattedWithMs : msg.DateTimeFormatted);

                RTFLog.SelectionColor = msg.Color;

                // The trailing CR/LF added by WriteMsgInternal is dropped; the next entry supplies
                // the break.
                var trimmedText = msg.Message.TrimEnd('\r', '\n');
                RTFLog.AppendText(trimmedText);
            }
            else
            {
                RTFLog.SelectionColor = msg.Color;
                RTFLog.AppendText(msg.Message);
            }
            isFirst = false;
        }

        internal static string TrimStackTrace(string text)
        {
            if (text == null) return null;
            if (text.Count(c => c == '\n') > 20)
            {
                int cut = -1, cnt = 0, index = 0;
                while (index < text.Length)
                {
                    if (text[index] == '\n') cnt++;
                    if (cnt >= 20) { cut = index; break; }
                    index++;
                }
                text = text.Substring(0, cut);
            }
            return text;
        }

        /// <summary>
        /// Same lock order as SetRTFBox and WriteMsgInternal calling LogBoxWriter; taking them the
        /// other way round could deadlock against those paths.
        /// </summary>
        private static void LogBufferEnter()
        {
            Monitor.Enter(logBufferLock);
            Monitor.Enter(messageBuffer);
        }

        private static void LogBufferExit()
        {
            Monitor.Exit(messageBuffer);
            Monitor.Exit(logBufferLock);
        }
        /// <summary>
        /// Runs inside WriteMsgInternal with logBufferLock held and only queues the message; the
        /// box is not touched, so logging works from any thread.
        /// </summary>
        private static void LogBoxWriter(LogMessage line)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(messageBuffer, ref lockTaken);
                messageBuffer.Add(line);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(messageBuffer);
                }
            }

        }

        #endregion

        #region Nested type: LogMessage

        /// <summary>
        /// Fixed after construction: the setters are private and only the constructor calls them,
        /// stamping local DateTime.Now.
        /// </summary>
        public class LogMessage
        {
            private string LogMsg;
            private DateTime Time;
            private Color color;
            private bool inline;
            private LogLevel logLevel;

            internal LogMessage(string text, Color color, bool inline, LogLevel logLevel)
            {
                SetIsInline(inline);
                SetMessage(text);
                SetTimestamp(DateTime.Now);
                SetColor(color);
                SetLogLevel(logLevel);
            }

            public string Message
            {
                get { return LogMsg; }
            }
            private void SetMessage(string msg)
            {
                LogMsg = msg;
            }

            public DateTime Timestamp
            {
                get { return Time; }
            }
            private void SetTimestamp(DateTime value)
            {
                Time = value;
            }

            public Color Color
            {
                get { return color; }
            }
            private void SetColor(Color value)
            {
                color = value;
            }

            public bool IsInline
            {
                get { return inline; }
            }
            private void SetIsInline(bool value)
            {
                inline = value;
            }

            public LogLevel LogLevel
            {
                get { return logLevel; }
            }
            private void SetLogLevel(LogLevel value)
            {
                logLevel = value;
            }
 
            /// <summary>
            /// Always true, so HandleMessageFlush never returns early on this check.
            /// </summary>
            public bool ShowInUI
            {
                get { return true; }
            }

            /// <summary>
            /// 24-hour, zero-padded time ending in colon and space, e.g. "09:05:03.007: ";
            /// DateTimeFormatted drops the milliseconds.
            /// </summary>
            public string DateTimeFormattedWithMs
            {
                get
                {
                    return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}: ", Timestamp.Hour, Timestamp.Minute, Timestamp.Second,
                        Timestamp.Millisecond);
                }
            }

            public string DateTimeFormatted
            {
                get
                {
                    return string.Format("{0:D2}:{1:D2}:{2:D2}: ", Timestamp.Hour, Timestamp.Minute,
                        Timestamp.Second);
                }
            }
        }

        #endregion
        #endregion
    }
}
