using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// The stand-ins hold the Modbus TCP port 502 and serial lines; one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Replication.Tests
{
    /// <summary>
    /// A socat pty pair under /tmp/Replication.Tests: the master's end and the device's end. The process
    /// needs LD_PRELOAD of stubs/SerialLine (see tests/run.sh).
    /// </summary>
    public sealed class Line : IDisposable
    {
        private readonly Process _socat;

        public Line()
        {
            var folder = Path.Combine("/tmp/Replication.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Master = Path.Combine(folder, "master");
            Device = Path.Combine(folder, "device");
            Folder = folder;
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Master} pty,raw,echo=0,link={Device}") {UseShellExecute = false});
            for (var i = 0; i < 50 && !(File.Exists(Master) && File.Exists(Device)); i++)
                Thread.Sleep(100);
        }

        public string Folder { get; }

        public string Master { get; }

        public string Device { get; }

        /// <summary>A file of the stand-in's contents in the line's folder.</summary>
        public string Write(string name, params string[] lines)
        {
            var path = Path.Combine(Folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        public static string Hex(string text) => string.Concat(Encoding.ASCII.GetBytes(text).Select(b => b.ToString("X2")));

        /// <summary>Holding-register lines of a text in 16 registers.</summary>
        public static string[] Registers(ushort start, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text).Concat(new byte[32]).ToArray();
            return Enumerable.Range(0, 16).Select(i => $"holding {start + i} {(bytes[2 * i] << 8) | bytes[2 * i + 1]}").ToArray();
        }

        public static void Eventually(Func<bool> condition, int ms = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < ms, "The condition did not come true in time.");
                Thread.Sleep(100);
            }
        }

        public void Dispose() => _socat.Kill();
    }

    /// <summary>
    /// The wizard's UI thread: a thread with its own synchronization context, where the page
    /// models run as the form's thread runs them.
    /// </summary>
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public UiThread()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                    action();
            }) {IsBackground = true}.Start();
        }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public T Run<T>(Func<T> function)
        {
            var result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _queue.Add(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }

                    done.Set();
                });
                done.Wait();
            }

            if (error != null)
                throw error;
            return result;
        }

        public void Dispose() => _queue.CompleteAdding();
    }
}
