/*
 * Appends text to one log file through a single shared instance. Create picks the file: either a
 * caller-given path, or a default tree under the home drive that it builds, keeping a copy of any
 * previous log under 1,000,000 bytes. Write uses DebugLogFile, or the default path when that is
 * empty. It filters each message by DebugMode and the message's type, then opens, appends and
 * closes the file under a lock. The byte-array and string overloads pass their text to the main
 * Write as DEBUG messages.
 */
using System;
using System.IO;
using System.Linq;

namespace CalibLibrary
{
    class DebugLogger//Singleton
    {
        StreamWriter debugLogWriter;
        private const string MAIN_DIRECTORY = @"\GRL\";
        private const string PROJECT_DIRECTORY = @"BRIVATRA_Mpp_Calibration\";
        private const string PROJECT_DEBUGLOG_DIRECTORY = @"AppData\";
        private const string DEBUGLOG_FILE_NAME = @"DebugLogger.log";
        private const string DEBUGLOG_FILE_NAME_COPY = @"CopyDebugLogger.log";
        private const string HOMEDRIVE = @"HOMEDRIVE";
        public DebugType DebugMode { get; set; }
        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock on every access, and
        /// the inner test stops two racing threads from each building an instance.
        /// </summary>
        private static DebugLogger instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// A separate lock from padlock, so that all Write calls run one at a time.
        /// </summary>
        private static readonly object padlockWrite = new object();
        bool writtingInProgress = false;
        /// <summary>
        /// Set only by the default branch of Create. Write falls back to it when DebugLogFile is
        /// empty.
        /// </summary>
        string defaultFileName = "";

        public static DebugLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new DebugLogger();
                        }
                    }
                }
                return instance;
            }
        }

        public string DebugLogFile { get; set; } = "";

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        DebugLogger()
        {
        }

        public void Create(string filePath = "", string fileName = "")
        {
            if (fileName != "")
            {

                DebugLogFile = filePath + "\\" + fileName;
                if (File.Exists(filePath + fileName))
                {
                    //Keep a copy of the previous log if it is smaller than 1mb
                    var fileinfo = File.Open(filePath + fileName, FileMode.Open, FileAccess.Read);
                    var lenght = fileinfo.Length;
                    fileinfo.Close();
                    // For example, a 400,000-byte log replaces any older copy, while a
                    // 2,000,000-byte log gets no copy at all.
                    if (lenght < 1000000)
                    {
                        if (File.Exists(filePath + DEBUGLOG_FILE_NAME_COPY))
                            File.Delete(filePath + DEBUGLOG_FILE_NAME_COPY);
                        File.Copy(filePath + fileName, filePath + DEBUGLOG_FILE_NAME_COPY);
                    }
                    File.Delete(filePath + DEBUGLOG_FILE_NAME);
                }
            }
            else
            {
                // A drive specification such as "C:" is read from the environment.
                var HomeDrive = Environment.GetEnvironmentVariable(HOMEDRIVE);
                // An unset variable or anything other than a drive spec such as "C:" falls back to C:.
                if (HomeDrive?.Length != 2)
                {
                    HomeDrive = "C:";
                }
                var tempDebugLogFile = HomeDrive + MAIN_DIRECTORY;

                try
                {
                    // Each directory level is created in turn, and each later level is nested
                    // inside the one before.
                    if (!Directory.Exists(tempDebugLogFile))
                    {
                        Directory.CreateDirectory(tempDebugLogFile);
                    }

                    if (!Directory.Exists(tempDebugLogFile + PROJECT_DIRECTORY))
                    {
                        Directory.CreateDirectory(tempDebugLogFile + PROJECT_DIRECTORY);
                    }

                    tempDebugLogFile += PROJECT_DIRECTORY;

                    if (!Directory.Exists(tempDebugLogFile + PROJECT_DEBUGLOG_DIRECTORY))
                    {
                        Directory.CreateDirectory(tempDebugLogFile + PROJECT_DEBUGLOG_DIRECTORY);
                    }

                    tempDebugLogFile += PROJECT_DEBUGLOG_DIRECTORY;
                    // This branch copies the old log but does not delete it, so new messages
                    // append to the existing file.
                    if (File.Exists(tempDebugLogFile + DEBUGLOG_FILE_NAME))
                    {
                        //Keep a copy of the previous log if it is smaller than 1mb
                        var fileinfo = File.Open(tempDebugLogFile + DEBUGLOG_FILE_NAME, FileMode.Open, FileAccess.Read);
                        var lenght = fileinfo.Length;
                        fileinfo.Close();
                        if (lenght < 1000000)
                        {
                            if (File.Exists(tempDebugLogFile + DEBUGLOG_FILE_NAME_COPY))
                                File.Delete(tempDebugLogFile + DEBUGLOG_FILE_NAME_COPY);
                            File.Copy(tempDebugLogFile + DEBUGLOG_FILE_NAME, tempDebugLogFile + DEBUGLOG_FILE_NAME_COPY);
                        }
                    }
                }
                catch (Exception excp)
                {
                    Console.WriteLine(excp.ToString());
                }
                defaultFileName = tempDebugLogFile + DEBUGLOG_FILE_NAME;


            }
        }

        public void Write(DebugType objMode, string str, Exception exp = null)
        {
            lock (padlockWrite)
            {
                try
                {
                    if (DebugLogFile == "")
                    {
                        DebugLogFile = defaultFileName;
                    }
                    // Spins through at most 100 checks of the flag. If it is still set, the
                    // message is dropped by returning.
                    if (writtingInProgress)
                    {
                        var iCount = 0;
                        do
                        {
                            iCount += 1;
                            if (iCount > 100)
                            {
                                return;
                            }
                        } while (writtingInProgress);
                    }
                    writtingInProgress = true;

                    try
                    {
                        var smallDebugOverWrite = false;
                        // DEBUG mode writes every message. Any other mode writes only STATUS
                        // messages. For example, in a non-DEBUG mode a DEBUG message is skipped.
                        if (DebugMode == DebugType.DEBUG)
                        {
                            smallDebugOverWrite = true;
                        }
                        else if (objMode == DebugType.STATUS)
                        {
                            smallDebugOverWrite = true;
                        }
                        if (smallDebugOverWrite)
                        {
                            string exceptionStr = "";
                            if (exp != null)
                            {
                                // The exception's message, stack trace, source, target method and
                                // full ToString text are joined, each on its own line.
                                exceptionStr = exp.Message +  " \n" + exp.StackTrace + " \n" + exp.Source + " \n" + exp.TargetSite.ToString() + "\n" + exp.ToString();
                            }
                            
                            // The writer opens in append mode and closes after each message, so
                            // the file is not held open between writes.
                            debugLogWriter = new StreamWriter(DebugLogFile, true);
                            debugLogWriter.WriteLine(str + " \n" + exceptionStr);
                            debugLogWriter.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The flag is cleared on failure too, so later writes are not blocked.
                        writtingInProgress = false;
                    }

                    writtingInProgress = false;
                }
                catch (Exception)
                {

                }
            }
        }

        public void Write(byte[] databuffer, string message)
        {
            // Each byte becomes hex with a prefix and a trailing space. For example, {10, 255}
            // gives "0x0A 0xFF ".
            var strBytes = string.Join("", databuffer.Select(b => "0x" + b.ToString("X2") + " "));
            // Adds a timestamp prefix. Because the type is DEBUG, the line is written only when
            // DebugMode is DEBUG.
            Write(DebugType.DEBUG, $"{DateTime.Now} : {message} : {strBytes} ", null);
        }
        public void Write(string message)
        {
            Write(DebugType.DEBUG, message, null);
        }
    }
}
