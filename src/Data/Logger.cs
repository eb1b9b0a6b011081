/*
 * Appends formatted log lines to a date-named file in a Logging folder under a fixed base path.
 * Log takes an optional exception. The two ThreadLogger overloads take a task and report its
 * Exception instead. All three write the same line layout, and failures of the append itself are
 * swallowed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using EZMetrology;

namespace Audit.Data
{
    class Logger
    {
        private const string basePath = @"C:\Users\Public\Documents\CalvoMex\Audit\";

        public static void Log(string message, LogType type, Exception ex = null)
        {
            var dir = basePath;
            // Gives one file per calendar day, named from the current date with the "yyyy-dd-M"
            // pattern.
            var file = Path.Combine(dir + @"Logging\" + DateTime.Now.ToString("yyyy-dd-M") + ".log");
            
            // In Log the folder is created outside the try, so a failure there reaches the caller.
            // ThreadLogger creates the folder inside its try.
            if (!Directory.Exists(Path.GetDirectoryName(file)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
            }

            // The placeholders are used out of index order. The line reads: type, then time, then
            // message, then assembly version, then the exception text or "None".
            string formattedString = string.Format("{0} @ {3} - {1} v{4} - Exception Info: {2}" + Environment.NewLine, type, message, ex != null ? ex.ToString() : "None", DateTime.Now, Assembly.GetExecutingAssembly().GetName().Version);

            try
            {
                File.AppendAllText(file, formattedString);
            }
            catch (Exception) { }
        }
        public static void ThreadLogger(string message, LogType type, Task<object> task)
        {
            var file = Path.Combine(basePath + @"Logging\" + DateTime.Now.ToString("yyyy-dd-M") + ".log");
            
            // task.Exception is null unless the task faulted, so a completed or cancelled task
            // logs "None".
            var formattedString = string.Format("{0} @ {3} - {1} v{4} - Exception Info: {2}" + Environment.NewLine, type, message, (task.Exception != null) ? task.Exception.ToString() : "None", DateTime.Now, Assembly.GetExecutingAssembly().GetName().Version);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, formattedString);
            }
            catch (Exception) { }
        }
        public static void ThreadLogger(string message, LogType type, Task task)
        {
            var file = Path.Combine(basePath + @"Logging\" + DateTime.Now.ToString("yyyy-dd-M") + ".log");

            // Same as the generic overload, for tasks without a result.
            var formattedString = string.Format("{0} @ {3} - {1} v{4} - Exception Info: {2}" + Environment.NewLine, type, message, (task.Exception != null) ? task.Exception.ToString() : "None", DateTime.Now, Assembly.GetExecutingAssembly().GetName().Version);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, formattedString);
            }
            catch (Exception) { }
        }
    }
}
