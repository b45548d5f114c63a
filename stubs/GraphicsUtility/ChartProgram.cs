// Stand-in for the chart program (GraphicsUtility.App) that the configurer starts and feeds
// through Jalmenex.GraphicsUtility. Started with the culture name as its argument, it connects as
// client to the named pipe "fenleLix", reads every JSON message the configurer sends and appends
// each one as a line to received.txt beside itself (the first line holds the argument, the second
// its process id), echoing it on its output. It draws no chart and sends nothing back; it ends
// when the configurer closes the pipe.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace GraphicsUtility.App
{
    public static class ChartProgram
    {
        private const string PipeName = "fenleLix";

        public static int Main(string[] args)
        {
            var logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "received.txt");
            Record(logPath, "culture " + string.Join(" ", args));
            Record(logPath, "pid " + Process.GetCurrentProcess().Id);

            using (var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
            {
                try
                {
                    pipe.Connect(30000);
                }
                catch (TimeoutException)
                {
                    Record(logPath, "no server");
                    return 1;
                }

                var reader = new StreamReader(pipe, Encoding.Unicode);
                var message = new StringBuilder();
                int depth = 0;
                bool inString = false, escaped = false;
                int next;

                // A pipe without message mode keeps no boundaries, so messages are split where a
                // top-level JSON object closes.
                while ((next = reader.Read()) >= 0)
                {
                    var c = (char)next;
                    if (depth == 0 && c != '{')
                    {
                        continue;
                    }

                    message.Append(c);
                    if (inString)
                    {
                        if (escaped) escaped = false;
                        else if (c == '\\') escaped = true;
                        else if (c == '"') inString = false;
                        continue;
                    }

                    if (c == '"') inString = true;
                    else if (c == '{' || c == '[') depth++;
                    else if ((c == '}' || c == ']') && --depth == 0)
                    {
                        Record(logPath, message.ToString());
                        message.Clear();
                    }
                }
            }

            return 0;
        }

        private static void Record(string logPath, string line)
        {
            Console.WriteLine(line);
            File.AppendAllText(logPath, line + Environment.NewLine);
        }
    }
}
