using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;


namespace Torrovik.DfuWinUsb
{
    /// <summary>
    /// Static logger that queues messages to a single background thread which writes them to the
    /// configured file and optional UI handler, or writes straight to the file when background
    /// threading is off.
    /// </summary>
    public class DebugLog
    {

        /// <summary>
        /// Bit flags, so a message type is matched against a filter with a bitwise AND; 0xffff
        /// passes every type.
        /// </summary>
        public enum LOG_TYPE {
            SERVER = 1,                                 // Log messages from Server
            BLK = 2,                                    // Log messages from Blk
            HTTP = 4,                                   // Log messages from Http
            DATA = 8,                                   // Log messages from Data (lib)
        };

        public static LOG_TYPE LogFilterUI = (LOG_TYPE)0xffff;                      // Message types to be filtered for UI
        public static LOG_TYPE LogFilterFile = (LOG_TYPE)0xffff;                    // Message types to be filtered for File
        public static LOG_TYPE LogFilterConsole = (LOG_TYPE)0xffff;                 // Message types to be filtered for Console

        //
        // Log Threading
        //
        public class LogMessage {                       // Structure for holding message to be relayed to log
            public string text { get; set; }            // Message Text
            public DateTime time { get; set; }          // Message Time Stamp
            public LOG_TYPE type { get; set; }          // Message Source
        };
        /// <summary>
        /// Producer/consumer queue shared by Log and LogWorker; after CompleteAdding any further
        /// Add throws InvalidOperationException.
        /// </summary>
        public static BlockingCollection<LogMessage> _logMessages = new BlockingCollection<LogMessage>();


        //
        // Log Output File is set in App.Config file
        //
        private static string LogFileName = "";
        private static string LogPath = "";
        static bool UseBackgroundWorkerThread = true;           // Use Background threading for Log Worker
        static bool AddDateTime = true;                         // Add date and time to log messages

        //
        // Logger Running
        //
        static bool LogRunning = true;            // Start up Logging

        //
        // Method to be used to log 
        //
        public static Func<string, int> UIlogMessageHandler = null;
        public static void SetUImethod(Func<string, int> UImethod) { UIlogMessageHandler = UImethod; }

        //
        // Constructor for the DebugLog Class/Object
        //
        static DebugLog()
        {
            // An empty or missing LogFile setting turns logging off for the whole process, and the
            // worker thread is never started.
            try
            {
                LogPath = ConfigurationManager.AppSettings["LogFilePath"];          // Get Log file path from config settings
                LogFileName = ConfigurationManager.AppSettings["LogFile"];          // Get Log file name from config settings
                if (LogFileName == null || LogFileName.Length == 0) { LogRunning = false; return; } //No logging if no log file specified
                else LogFileName = LogPath + @"\" + LogFileName;                    // Complete file path
            }
            catch
            { LogPath = ""; LogFileName = "log.txt"; }                              // Default File and Path
            // If the directory cannot be made, the bare name "log.txt" makes AppendAllText write
            // to the current working directory.
            try
            { if (!System.IO.Directory.Exists(LogPath)) System.IO.Directory.CreateDirectory(LogPath); }
            catch
            { LogFileName = "log.txt"; }

            // Start up Log Worker Thread
            if (UseBackgroundWorkerThread) 
            { 
                // Not marked as a background thread, so the process keeps running until StopThread
                // completes the queue and the worker loop ends.
                ThreadingLog = new System.Threading.Thread(LogWorker);              // Start Background Worker Thread for Logging
                ThreadingLog.Start();
            }
        }

        /// <summary>
        /// The closing message is queued before LogRunning is cleared, so it still reaches the
        /// worker; CompleteAdding then lets the consuming loop drain and exit.
        /// </summary>
        public static void StopThread()
        {
            Log("Logger Closing");
            lock (_logMessages)
            {
                LogRunning = false;
                _logMessages.CompleteAdding();
            }
        }

        private static System.Threading.Thread ThreadingLog;

        public static string GetTempPath()
        {
            string path = System.Environment.GetEnvironmentVariable("TEMP");
            // Throws NullReferenceException when TEMP is not set.
            if (!path.EndsWith(@"\")) path += @"\";
            return path;
        }

        //
        // Log Message for default message type
        //
        public static void Log(string msg)
        {
            if (!LogRunning) return;

            // The second LogRunning test is made under the lock that StopThread completes the
            // queue under, so Add never meets a completed queue.
            if (UseBackgroundWorkerThread)
            {
                lock (_logMessages)
                {
                    if (LogRunning)
                    {
                        LogMessage temp = new LogMessage();
                        temp.text = msg;
                        temp.time = DateTime.Now;
                        // Default-typed messages carry every flag bit, so any nonzero filter lets them
                        // through.
                        temp.type = (LOG_TYPE)0xffff;
                        _logMessages.Add(temp);
                    }
                }
            }
            else LogDirect(msg);
        }
        //
        // Log Message for defined message type
        //
        public static void Log(LOG_TYPE type, string msg)
        {
            if (!LogRunning) return;
 
            if (UseBackgroundWorkerThread)
            {
                lock (_logMessages)
                {
                    if (LogRunning) 
                    { 
                        LogMessage temp = new LogMessage();
                        temp.text = msg;
                        temp.time = DateTime.Now;
                        temp.type = type;
                        _logMessages.Add(temp);
                    }
                }
            }
            else LogDirect(msg);
        }
        //
        //  Log Worker to output log messages to UI and File
        //
        private static void LogWorker()
        {
            string msg;
            while (LogRunning)
            {
                try
                {
                    // Blocks until a message arrives; the loop only ends once the queue is
                    // completed and empty.
                    foreach (LogMessage log in _logMessages.GetConsumingEnumerable())
                    {
                        if (AddDateTime)
                            msg = log.time.ToString("\r\ndd/MM/yyyy HH:mm:ss.fff") + @" " + log.text;
                        else
                            msg = log.text;

                        if ((log.type & DebugLog.LogFilterUI) != 0)                                 // Any filter matches
                            if (UIlogMessageHandler != null) UIlogMessageHandler(msg);              // UI logging
                        if ((log.type & DebugLog.LogFilterFile) != 0)                               // Any filter matches
                            System.IO.File.AppendAllText(LogFileName, msg);                         // Log File
                    }
                }
                catch (Exception)
                {
                    // Errors from the UI handler or file writes are dropped, and consumption
                    // resumes while LogRunning stays true.
                    ;
                }
            }
        }
        //
        // Direct logging to file
        //
        private static void LogDirect(string msg)
        {
            // Opened outside the try, so a failure to open the file is thrown straight to the
            // caller of Log.
            StreamWriter log = File.AppendText(LogFileName);
            try
            {
                string txt;
                if (AddDateTime)
                    txt = String.Format("{0:G}: {1}", DateTime.Now, msg);
                else
                    txt = String.Format("{0}", msg);
                // Write to the file:
                log.WriteLine(txt);
            }
            finally
            {
                if (log != null) log.Close(); 
            }
        }
    }
}
