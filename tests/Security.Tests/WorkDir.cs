/*
 * Gives each test a new, empty temporary folder as its current directory, then opens the three
 * calrivio ini singletons only after the switch. Dispose restores the earlier directory and
 * deletes the folder. Because the current directory is shared by the whole process, the assembly
 * attribute turns off parallel test runs.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// A fresh temporary folder made the current (work) directory for one test.
    /// </summary>
    public sealed class WorkDir : IDisposable
    {
        /// <summary>
        /// Captured when the instance is created, before the constructor changes the directory, so
        /// Dispose can restore it.
        /// </summary>
        private readonly string m_old = Directory.GetCurrentDirectory();

        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sec-" + Guid.NewGuid().ToString("N"));

        public WorkDir()
        {
            Directory.CreateDirectory(Path);
            Directory.SetCurrentDirectory(Path);
            calrivio.Singleton<calrivio.GameIni>.Instance.Open();
            calrivio.Singleton<calrivio.UpdateIni>.Instance.Open();
            calrivio.Singleton<calrivio.PlayerPrefsIni>.Instance.Open();
        }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_old);
            // A folder that cannot be deleted is left in the temp path, and the test does not fail
            // because of it.
            try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
