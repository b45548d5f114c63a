/*
 * Tests the updater's loader against an update file server over a temporary folder. xUnit builds a
 * new instance per test, so each test gets a fresh server folder, a local install folder and a
 * list on the server describing the server's files. In that list app.txt has changed and carries a
 * version, obsolete.txt is marked for deletion, two large files have changed and one is missing
 * locally. CheckAsync fetches and parses the list before a test calls ExistUpdates or Run on the
 * same loader, and Dispose deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalmenex.Updater;
using UpdateServer;
using Xunit;

namespace Jalmenex.Tests
{
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps parallel or leftover runs from sharing files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        private readonly string _server, _local, _tmp;

        public UpdaterTests()
        {
            _server = Directory.CreateDirectory(Path.Combine(_dir, "server")).FullName;
            _local = Directory.CreateDirectory(Path.Combine(_dir, "local")).FullName;
            // Only the path is made here; the loader is handed it as its temporary folder.
            _tmp = Path.Combine(_dir, "tmp");
            File.WriteAllText(Path.Combine(_server, "app.txt"), "new content");
            File.WriteAllText(Path.Combine(_local, "app.txt"), "old content");
            File.WriteAllText(Path.Combine(_local, "obsolete.txt"), "to delete");
            var hash = Hash.ComputeMD5Checksum(Path.Combine(_server, "app.txt"));
            // Each entry is "File: name hash [flag]", and later segments after ";" are key-value
            // pairs; obsolete.txt's hash is 0 because it is only deleted.
            var config = $"File: app.txt {hash} PostExecutable; Version: 2.1.0.0; CommandArguments: /silent" + Environment.NewLine +
                         "File: obsolete.txt 0 Delete" + Environment.NewLine;
            // Changed files beside one the local folder lacks, downloaded in parallel.
            foreach (var name in new[] { "lib.txt", "data.txt", "plugin.txt" })
            {
                // 200000 copies of the name's first letter, so each download is large enough to
                // overlap with the others.
                File.WriteAllText(Path.Combine(_server, name), new string(name[0], 200000));
                if (name != "plugin.txt")
                    File.WriteAllText(Path.Combine(_local, name), "old");
                // Entries with no flag: plain files compared by hash.
                config += $"File: {name} {Hash.ComputeMD5Checksum(Path.Combine(_server, name))}" + Environment.NewLine;
            }
            File.WriteAllText(Path.Combine(_server, Constants.ConfigFileName), config);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private static async Task<LoaderOfUpdates> CheckAsync(string baseAddress, string tmp)
        {
            // As the configurer's UpdaterViewModel does it.
            var loader = new LoaderOfUpdates(baseAddress, tmp);
            // FromAsync wraps the loader's Begin/End pair so the config stream can be awaited and
            // then disposed once parsed.
            using (var stream = await Task.Factory.FromAsync(loader.BeginOpenFile, loader.EndOpenFile, Constants.ConfigFileName, null))
                loader.AnalyzeConfigFile(stream);
            return loader;
        }

        [Fact]
        public async Task ChecksForUpdatesAndReportsOfferedVersion()
        {
            using (var server = new UpdateFileServer(_server))
            {
                var loader = await CheckAsync(server.BaseAddress, _tmp);
                Assert.True(loader.ExistUpdates(_local));
                Assert.Equal("2.1.0.0", loader.GetExecutableParameters().Single().Version);
            }
        }

        private class Host : IHost
        {
            public readonly List<string> Texts = new List<string>();
            /// <summary>
            /// The lock guards the list because the loader may report text from other threads while
            /// the test reads it.
            /// </summary>
            public void SetText(string text) { lock (Texts) Texts.Add(text); }
        }

        [Fact]
        public async Task RunDownloadsChangedAndNewFilesAndDeletesObsoleteOnes()
        {
            // Makes SynchronizationContext.Current non-null on this thread; the base class runs
            // posted callbacks on the thread pool.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            using (var server = new UpdateFileServer(_server))
            {
                var loader = await CheckAsync(server.BaseAddress, _tmp);
                var done = new TaskCompletionSource<IList<Parameter>>();
                // TrySetResult keeps a repeated raise of the event from throwing.
                loader.AllTasksCompleted += (s, e) => done.TrySetResult(e.List);
                var host = new Host();
                loader.Run(_local, host);
                // Waits at most 20 s, so a run that never completes fails instead of hanging.
                Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(20000)));
                // Five entries: app, obsolete, lib, data and plugin.
                Assert.Equal(5, done.Task.Result.Count);
                Assert.All(done.Task.Result, p => Assert.Null(p.Error));
                Assert.Equal("new content", File.ReadAllText(Path.Combine(_local, "app.txt")));
                foreach (var name in new[] { "lib.txt", "data.txt", "plugin.txt" })
                    Assert.Equal(File.ReadAllText(Path.Combine(_server, name)), File.ReadAllText(Path.Combine(_local, name)));
                Assert.False(File.Exists(Path.Combine(_local, "obsolete.txt")));
                // The last progress text may arrive after completion, so it is polled for up to 5
                // s.
                Assert.True(SpinWait.SpinUntil(() => { lock (host.Texts) return host.Texts.Contains("Обновление 5 из 5..."); }, 5000));
                Assert.False(loader.ExistUpdates(_local));
            }
        }

        [Fact]
        public async Task AFileWhoseHashNeverMatchesEndsTheRunWithItsError()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            // Written after the constructor hashed data.txt, so the download can never match its
            // listed hash.
            File.WriteAllText(Path.Combine(_server, "data.txt"), "not what the list's hash says");
            using (var server = new UpdateFileServer(_server))
            {
                var loader = await CheckAsync(server.BaseAddress, _tmp);
                var done = new TaskCompletionSource<IList<Parameter>>();
                loader.AllTasksCompleted += (s, e) => done.TrySetResult(e.List);
                loader.Run(_local, new Host());
                Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(20000)));
                Assert.Equal("data.txt", Assert.Single(done.Task.Result, p => p.Error != null).Name);
            }
        }

        [Fact]
        public void GeneratesConfigFileFromFolder()
        {
            // A real assembly gives lib.dll a version that UpdateConfig can read.
            File.Copy(typeof(Hash).Assembly.Location, Path.Combine(_local, "lib.dll"));
            var loader = new LoaderOfUpdates("http://127.0.0.1/", _tmp);
            loader.AnalyzeConfigFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                "File: app.txt" + Environment.NewLine + "File: lib.dll 0 PostExecutable; Version: 1")));
            // Missing hashes are filled in and the placeholder version "1" becomes the file's
            // assembly version.
            var generated = loader.UpdateConfig(_local);

            var version = typeof(Hash).Assembly.GetName().Version;
            Assert.Equal($"File: app.txt {Hash.ComputeMD5Checksum(Path.Combine(_local, "app.txt"))}" + Environment.NewLine +
                         $"File: lib.dll {Hash.ComputeMD5Checksum(Path.Combine(_local, "lib.dll"))} PostExecutable; Version: {version}" + Environment.NewLine,
                         generated);
            // The generated list describes the local folder exactly, so nothing needs updating.
            loader.AnalyzeConfigFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(generated)));
            Assert.False(loader.ExistUpdates(_local));
        }

        [Fact]
        public void SegmentWithoutValueIsRefusedAndUnknownFileIsAConfigError()
        {
            var loader = new LoaderOfUpdates("http://127.0.0.1/", _tmp);
            // A "Version" segment with no value throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => loader.AnalyzeConfigFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("File: a.txt 0; Version"))));
            // A segment with no preceding "File:" entry throws UpdaterException.
            Assert.Throws<UpdaterException>(() => loader.AnalyzeConfigFile(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("Version: 1.0"))));
        }
    }
}
