/*
 * Runs the example Host.exe under mono on a file of call lines and checks what it prints for each.
 * RunHost writes the lines to a temp file, starts the host in its own folder, reads all of
 * standard output before waiting for exit and requires exit code 0. An unknown function and a call
 * without arguments must each print an error while the other lines still run.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public class HostTests
    {
        private static string RunHost(string strCalls)
        {
            string strFile = TempFile.Named(".txt");
            File.WriteAllText(strFile, strCalls);
            string strHost = Path.GetFullPath("../../../../../examples/Host/bin/Release/net48/Host.exe");
            var info = new ProcessStartInfo("mono", "\"" + strHost + "\" \"" + strFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(strHost)
            };
            using (Process process = Process.Start(info))
            {
                // Output is read to its end before WaitForExit so that a full pipe cannot block
                // the host.
                string strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return strOutput;
            }
        }

        [Fact]
        public void HostRunsEveryLineAndReportsWrongCalls()
        {
            Db.Sales("HostSales");
            string strOutput = RunHost(
                "load_settings\n" +
                "add_data_control \"GRID:\" \"HostGrid\"\n" +
                "set_sqlcommand \"SELECT [Region], [Amount] FROM [HostSales] ORDER BY [Amount]\"\n" +
                "no_such_function 1\n" +
                "set_name\n" +
                "fill\n" +
                "grid_query_selected_row\n");
            Assert.Contains("no_such_function(1) -> error: unknown function", strOutput);
            Assert.Contains("set_name() -> error: wrong number of arguments", strOutput);
            Assert.Contains("grid_query_selected_row() -> 0", strOutput);
        }
    }
}
