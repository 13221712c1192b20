/*
 * Tests the ITextFileImporter resolved from the server's container. Import(config, action) scans
 * the configured folder and hands each matching file's text to action.Perform. It returns a pair:
 * files read, then files the action accepted. The tests leave the file pattern at its default,
 * which takes the .json files and not notes.txt. Each test works in its own temporary folder,
 * deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.Importing;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.ImportAndExport
{
    /// <summary>
    /// Text import from a drop folder, through the importer the start's container hands out: each file of the pattern is
    /// handed to the caller's action once and removed, whether the action took it or not; other files stay; a disabled
    /// import reads nothing.
    /// </summary>
    [Collection("Start")]
    public class TextFileImportTests
    {
        /// <summary>
        /// Records every content it is handed. It accepts only text that starts with "{", which
        /// lets one run produce one accepted file and one refused file.
        /// </summary>
        sealed class Accepting : ITextFileImportAction
        {
            public readonly List<string> Seen = new List<string>();

            public bool Perform(string importedContent)
            {
                Seen.Add(importedContent);
                return importedContent.StartsWith("{");
            }
        }

        [Fact]
        public void EachMatchingFileIsImportedOnceAndRemovedWhateverTheOutcome()
        {
            // A new GUID per run keeps runs from seeing each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var server = ServerHost.Start(TextWriter.Null))
                {
                    File.WriteAllText(Path.Combine(folder, "a.json"), "{\"id\":1}");
                    File.WriteAllText(Path.Combine(folder, "b.json"), "not json");
                    // notes.txt holds "{}", which Accepting would take. Its absence from Seen and
                    // its survival show the pattern excludes it.
                    File.WriteAllText(Path.Combine(folder, "notes.txt"), "{}");
                    var importer = server.Container.GetInstance<ITextFileImporter>();
                    var action = new Accepting();

                    // The import is disabled, so the result is (0, 0) and nothing is read even
                    // though matching files are present.
                    Assert.Equal((0, 0), importer.Import(new TextFileImportConfig { Path = folder, ImportEnabled = false }, action));
                    Assert.Empty(action.Seen);

                    // Two .json files are read and only "{\"id\":1}" is accepted, giving (2, 1).
                    Assert.Equal((2, 1), importer.Import(new TextFileImportConfig { Path = folder, ImportEnabled = true }, action));
                    // The file order is not fixed, so the texts are sorted ordinally. "n" (0x6E)
                    // sorts before "{" (0x7B), which puts "not json" first.
                    Assert.Equal(new[] { "not json", "{\"id\":1}" }, action.Seen.OrderBy(s => s, StringComparer.Ordinal));
                    // Both .json files are gone, whatever their outcome, and only the unmatched
                    // file remains.
                    Assert.Equal(new[] { Path.Combine(folder, "notes.txt") }, Directory.GetFiles(folder));
                    // A second run finds nothing, so no file is handed over twice.
                    Assert.Equal((0, 0), importer.Import(new TextFileImportConfig { Path = folder, ImportEnabled = true }, action));
                }
            }
            finally
            {
                // The delete is recursive so that leftovers such as notes.txt go with the folder.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Counts its calls and always throws, whatever the content.
        /// </summary>
        sealed class Throwing : ITextFileImportAction
        {
            public int Calls;

            public bool Perform(string importedContent)
            {
                Calls++;
                throw new FormatException("unreadable: " + importedContent);
            }
        }

        // An action that throws on a file leaves it imported as failed: the file is removed all the same and not read again.
        [Fact]
        public void AFileWhoseImportThrowsIsRemovedAndNotImportedAgain()
        {
            string folder = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (var server = ServerHost.Start(TextWriter.Null))
                {
                    File.WriteAllText(Path.Combine(folder, "c.json"), "{\"id\":");
                    var importer = server.Container.GetInstance<ITextFileImporter>();
                    var action = new Throwing();

                    // The exception does not reach the test: the file counts as read but not
                    // accepted, giving (1, 0).
                    Assert.Equal((1, 0), importer.Import(new TextFileImportConfig { Path = folder, ImportEnabled = true }, action));
                    Assert.Empty(Directory.GetFiles(folder));
                    Assert.Equal((0, 0), importer.Import(new TextFileImportConfig { Path = folder, ImportEnabled = true }, action));
                    // Only one call in total across both runs, because the failed file was
                    // removed.
                    Assert.Equal(1, action.Calls);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
