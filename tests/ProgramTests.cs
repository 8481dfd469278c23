/*
 * These tests run the built riApp-tool.dll as a child dotnet process, with MANIKIN_DIR pointing at
 * a temp folder. Before each run, Run writes a manikin file named sim1 holding a fixed SSID and
 * the given state and signal text. Each test then checks stdout, stderr and the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace riApp_tool.Tests
{
    /// <summary>
    /// Runs the built riApp-tool.dll as its calling program does, against a manikin file that each
    /// test writes into a folder of its own.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh folder.
        /// </summary>
        private readonly string manikins = Directory.CreateTempSubdirectory().FullName;

        private (string output, int exitCode, string error) Run(string state, string signal, params string[] args)
        {
            // The file is always named sim1, so asking for any other host finds no file and
            // Connect throws.
            File.WriteAllText(Path.Combine(manikins, "sim1"),
                "MM linkboxWifiSSID=Ward A\nMM linkboxWifiState=" + state + "\nMM linkboxWifiStatus=" + signal + "\n");
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "riApp-tool.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            start.Environment["MANIKIN_DIR"] = manikins;
            using Process process = Process.Start(start);
            // Stderr is read asynchronously while stdout is drained, so a full stderr pipe can't
            // stall the child and deadlock the two reads.
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (output, process.ExitCode, error.Result);
        }

        [Fact]
        public void OnlyAHostPrintsTheUsage()
        {
            var (output, exitCode, _) = Run("11", "-58", "sim1");

            Assert.Contains("riApp-tool <IP> (/xml) <CMD_1>", output);
            Assert.DoesNotContain("\"ip\"", output);
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void GetLinkboxWifiPrintsJson()
        {
            // The signal is written with a comma, yet the test expects -61.5 in the output.
            var (output, exitCode, _) = Run("15", "-61,5", "sim1", "get-linkbox-wifi");

            ReturnValue ret = Newtonsoft.Json.JsonConvert.DeserializeObject<ReturnValue>(output);
            Assert.Equal("sim1", ret.ip);
            Assert.Equal(new[] { "wifi-connected=True", "wifi-connecting=False", "wifi-signal=-61.5", "wifi-ssid=Ward A" },
                ret.values.ConvertAll(v => v.Key + "=" + v.Value));
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void XmlSwitchPrintsUtf8XmlAndAStateMissingAMaskBitIsNotConnected()
        {
            // State 9 lacks bits that the state 15 above sets, and this test expects
            // wifi-connected to be False.
            var (output, exitCode, _) = Run("9", "-58", "sim1", "/xml", "get-linkbox-wifi");

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", output);
            // Line endings are normalised so the indented match holds whichever newline the
            // platform writes.
            Assert.Contains("<Data>\n      <Key>wifi-connected</Key>\n      <Value>False</Value>\n    </Data>", output.Replace("\r\n", "\n"));
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void AFailedReadPrintsTheErrorToStderrAndTheOutputWithoutWifiEntries()
        {
            // The test expects a non-numeric signal to give a FormatException on stderr, an empty
            // values list, and still exit 0.
            var (output, exitCode, error) = Run("11", "weak", "sim1", "get-linkbox-wifi");

            Assert.Contains("FormatException", error);
            ReturnValue ret = Newtonsoft.Json.JsonConvert.DeserializeObject<ReturnValue>(output);
            Assert.Equal("sim1", ret.ip);
            Assert.Empty(ret.values);
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void AHostWithNoManikinExitsWithOne()
        {
            var (output, exitCode, _) = Run("11", "-58", "sim2", "get-linkbox-wifi");

            Assert.Contains("sim2", output);
            Assert.DoesNotContain("\"ip\"", output);
            Assert.Equal(1, exitCode);
        }
    }
}
