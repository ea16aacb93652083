namespace Sytavan.Debug
{
    using System;

    using Sytavan.Bridge;

    using UnityEngine;

    /// <summary>
    /// Static logger that writes to the Unity console, filtered by MinLogLevel and split into
    /// chunks.
    /// </summary>
    public static class DLog
    {
        /// <summary>
        /// An enumeration which allow only the specified values for the DLog.LogLevel type.
        /// </summary>
        public sealed class LogLevel
        {
            /// <summary>
            /// Value sets the order: a message is shown only when its value is at least the
            /// minimum's value; Off at 4 is higher than every level that is logged.
            /// </summary>
            public static readonly LogLevel LowLevel = new LogLevel("LOWL", 0);
            public static readonly LogLevel Verbose = new LogLevel("VERB", 1);
            public static readonly LogLevel Warn = new LogLevel("WARN", 2);
            public static readonly LogLevel Error = new LogLevel("ERRR", 3);
            public static readonly LogLevel Off = new LogLevel("OFF", 4);

            private LogLevel(string name, int value)
            {
                this.Name = name;
                this.Value = value;
            }

            public string Name { get; private set; }

            public int Value { get; private set; }

            #region Public Instance Methods

            public override string ToString()
            {
                return this.Name;
            }

            #endregion
        }

        #region Fields, Constants, and Static Values

        private const string LogFormatString = "{0} [OBX:{1}] {2}\n";

        /// <summary>
        /// <para> - LowLevelding: logs every bluetooth message received and sent in addition to everything else</para>
        /// <para> - Verbose:      most common debugging logs... used with lots of 'how ya doin' in the code</para>
        /// <para> - Warn:         warnings about functions being called that should not be (i.e. default cases)</para>
        /// <para> - Error:        errors include serial message construction failures, failed file reads, etc.</para>
        /// <para> - Off:          no logging, but will still log bluetooth state and updates</para>
        /// </summary>
        static LogLevel _minLogLevel = LogLevel.Off;

        /// <summary> 
        /// The iOS console limits the length of a log to 1000 characters. 
        /// Log messages longer than 1000 characters will get cut off. 
        /// This constant gives the length that long log messages should be split into.
        /// </summary> 
        static int _chunkSize = 1000;
        #endregion

        #region Public Properties & Fields
        /// <summary>
        /// Sets the minimum log level that is output to the console.
        /// </summary>
        public static LogLevel MinLogLevel
        {
            // Also tells the native bridge to turn its own logs on for LowLevel and Verbose, and
            // off for any other level.
            set
            {
                _minLogLevel = value;
                if (_minLogLevel == LogLevel.LowLevel || _minLogLevel == LogLevel.Verbose)
                {
                    NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "setlogs", new System.Collections.Generic.Dictionary<string, string> { { "enable", "1" } }));
                }
                else
                {
                    NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "setlogs", new System.Collections.Generic.Dictionary<string, string> { { "disable", "1" } }));
                }
            }
        }

        #endregion

        #region Public Methods

        public static void Verbose(string format, params object[] arguments)
        {
            Verbose(string.Format(format, arguments));
        }

        public static void Verbose(string message)
        {
            ConsoleLog(message, LogLevel.Verbose);
        }

        public static void Warn(string format, params object[] arguments)
        {
            Warn(string.Format(format, arguments));
        }

        public static void Warn(string message)
        {
            ConsoleLog(message, LogLevel.Warn);
        }

        public static void Error(string format, params object[] arguments)
        {
            Error(string.Format(format, arguments));
        }

        public static void Error(string message)
        {
            ConsoleLog(message, LogLevel.Error);
        }

        public static void LowLevel(string format, params object[] arguments)
        {
            LowLevel(string.Format(format, arguments));
        }

        public static void LowLevel(string message)
        {
            ConsoleLog(message, LogLevel.LowLevel);
        }

        #endregion

        #region Private Static Methods

        private static void ConsoleLog(string log, LogLevel level)
        {
            // Messages below the minimum are dropped; with the default Off, every level used here
            // is dropped.
            if (level.Value < _minLogLevel.Value)
            {
#pragma warning disable 162
                return;
#pragma warning restore 162
            }
            
            // "T" gives the long time pattern of the current culture, in UTC.
            string timestamp = System.DateTime.UtcNow.ToString("T");
            string consoleLog = string.Format(LogFormatString, timestamp, level, log);

            // limit the size of logs coming into the console to avoid truncation
            // a little ugly, but what can you do!
            if (consoleLog.Length > _chunkSize)
            {
                // Splits into 1000-character pieces, e.g. 2500 characters become chunks of 1000,
                // 1000 and 500.
                for (var i = 0; i < consoleLog.Length; )
                {
                    int currentLength = _chunkSize;
                    if (i + currentLength > consoleLog.Length)
                    {
                        currentLength = consoleLog.Length - i;
                    }

                    string substring = consoleLog.Substring(i, currentLength);
                    UnityEngine.Debug.Log(substring);

                    i += _chunkSize;
                }
            }
            else
            {          
                UnityEngine.Debug.Log(consoleLog);
            }
        }

        #endregion
    }
}
