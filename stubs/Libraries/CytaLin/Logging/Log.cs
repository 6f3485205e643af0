// Stand-in for CytaLin.Logging.Log (the maker's logging library, not available); the product's
// other logging name, AbLog's Log, is this class. Lines go to a file under the application's data
// folder once started, and the last ones are kept for bug reports.
using System;
using System.Collections.Generic;
using System.IO;
using AlbeLix.Helper;
using AlbeLix.Models;
using CytaLin.Enumerations;
using CytaLin.Interfaces;

namespace CytaLin.Logging
{
    public class Log : ICytaLin
    {
        private const int BufferSize = 200;

        private readonly object _lock = new object();
        private readonly Queue<string> _buffer = new Queue<string>();
        private CytaLinLevel _level = CytaLinLevel.DEBUG;
        private string _file;

        public static ICytaLin Instance { get; } = new Log();

        public static void Error(string message, Exception exception)
        {
            Instance.Error(message, exception);
        }

        public static void Info(string message)
        {
            Instance.Info(message);
        }

        void ICytaLin.Startup(AppInformation appInformation, CytaLinLevel level)
        {
            string folder = Path.Combine(ApplicationHelper.GetApplicationDataPath(appInformation), "Logs");
            Directory.CreateDirectory(folder);
            lock (_lock)
            {
                _level = level;
                _file = Path.Combine(folder, "log.txt");
            }
            Write(CytaLinLevel.INFO, $"{appInformation.AppName} {appInformation.Version} started");
        }

        void ICytaLin.Shutdown()
        {
            Write(CytaLinLevel.INFO, "Shutdown");
            lock (_lock)
            {
                _file = null;
            }
        }

        void ICytaLin.Debug(string message) => Write(CytaLinLevel.DEBUG, message);

        void ICytaLin.Info(string message) => Write(CytaLinLevel.INFO, message);

        void ICytaLin.Error(string message) => Write(CytaLinLevel.ERROR, message);

        void ICytaLin.Error(Exception exception) => Write(CytaLinLevel.ERROR, exception?.ToString());

        void ICytaLin.Error(string message, Exception exception) => Write(CytaLinLevel.ERROR, message + Environment.NewLine + exception);

        List<string> ICytaLin.FetchBufferedLogItems()
        {
            lock (_lock)
            {
                return new List<string>(_buffer);
            }
        }

        private void Write(CytaLinLevel level, string message)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}";
            lock (_lock)
            {
                if (level < _level)
                {
                    return;
                }
                _buffer.Enqueue(line);
                if (_buffer.Count > BufferSize)
                {
                    _buffer.Dequeue();
                }
                if (_file != null)
                {
                    File.AppendAllText(_file, line + Environment.NewLine);
                }
            }
            System.Diagnostics.Trace.WriteLine(line);
        }
    }
}
