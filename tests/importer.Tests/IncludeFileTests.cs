/*
 * Checks the include-file tool end to end. Each test prepares sources, taken either from the
 * repository's examples or written under a temporary work folder. It then runs the tool through
 * Run and compares the file written, or the console output, with exact expected text that has CRLF
 * line ends.
 */
using System.Diagnostics;
using Xunit;

namespace importer.Tests
{
    /// <summary>
    /// Runs the built include-file tool (src/Importer) as a process, with no input for its final
    /// ReadLine.
    /// </summary>
    public class IncludeFileTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder, and Dispose
        /// removes it afterwards.
        /// </summary>
        private readonly string _work = Directory.CreateTempSubdirectory("include-tests").FullName;

        public void Dispose() => Directory.Delete(_work, true);

        private string Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = _work };
            start.ArgumentList.Add(JobSetup.ProjectOutput("src/Importer", "IncludeFileImporter.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using Process process = Process.Start(start);
            // Without this the tool would wait at its closing ReadLine, and WaitForExit would not
            // return.
            process.StandardInput.Close();
            // Reading all output before WaitForExit keeps a full output pipe from stalling the
            // child process.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        private string Source(string relativePath, string content)
        {
            string path = Path.Combine(_work, "src", relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void JsListsByPriorityLeavesOut1000AndCountsUnmarkedAsZero()
        {
            string source = Path.Combine(JobSetup.Root, "examples", "include", "js");

            // The expected lines show each script path rebuilt under the AUX_SOURCE_DIRECTORY
            // prefix, with a subfolder kept, as in widgets/grid.js.
            Run("CMD:CREATE_JS_CLASSES_IMPORT_FILE", "OUT_DIRECTORY:" + _work + "/", "OUT_FILE:common_import.js", "SOURCE_DIRECTORY:" + source, "AUX_SOURCE_DIRECTORY:/static/js");

            Assert.Equal(
                "document.write('<script src=\"/static/js/core.js\" type=\"text/javascript\"></script>');\r\n" +
                "document.write('<script src=\"/static/js/widgets/grid.js\" type=\"text/javascript\"></script>');\r\n" +
                "document.write('<script src=\"/static/js/util.js\" type=\"text/javascript\"></script>');\r\n" +
                "document.write('<script src=\"/static/js/start.js\" type=\"text/javascript\"></script>');\r\n",
                File.ReadAllText(Path.Combine(_work, "common_import.js")));
        }

        [Fact]
        public void CssImportLinesAndPhpRequireLinesInItsWrapper()
        {
            Source("css/base.css", "/* IMPORT_PRIORITY:5 */");
            Source("css/theme/dark.css", "body {}");
            Source("php/boot.php", "<?php // IMPORT_PRIORITY:9");

            // The relative OUT_DIRECTORY and SOURCE_DIRECTORY resolve against the work folder set
            // in Run. In the expected @import paths the backslash of assets\css becomes a forward
            // slash, and dark.css, which has no priority mark, is still listed.
            Run("CMD:CREATE_CSS_CLASSES_IMPORT_FILE", "OUT_DIRECTORY:./", "OUT_FILE:all.css", "SOURCE_DIRECTORY:src/css", "AUX_SOURCE_DIRECTORY:assets\\css");
            Run("CMD:CREATE_PHP_CLASSES_IMPORT_FILE", "OUT_DIRECTORY:./", "OUT_FILE:all.php", "SOURCE_DIRECTORY:src/php", "AUX_SOURCE_DIRECTORY:lib");

            Assert.Equal("@import url(\"assets/css/base.css\");\r\n@import url(\"assets/css/theme/dark.css\");\r\n", File.ReadAllText(Path.Combine(_work, "all.css")));
            Assert.Equal("<?php\r\nrequire_once(ROOT_PHP_DIRECTORY. 'lib/boot.php');\r\n?>", File.ReadAllText(Path.Combine(_work, "all.php")));
        }

        [Fact]
        public void BadArgumentFails()
        {
            // OUT_FOLDER is not an argument name the tool accepts, so the failure text is read
            // from standard output instead of from an output file.
            string output = Run("CMD:CREATE_JS_CLASSES_IMPORT_FILE", "OUT_FOLDER:./");

            Assert.Contains("Importer execution failed: System.Exception: Invalid arg name: OUT_FOLDER", output);
        }
    }
}
