using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// The program's start: CommService as its own process, commands on standard input.
    /// </summary>
    public class ProgramTests
    {
        static string RunProgram(string input, int standInPort, out int exitCode)
        {
            var startInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Melvitia.CommService.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            startInfo.Environment["DEVICE_STANDIN_PORT"] = standInPort.ToString();
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEndAsync();
                bool exited = process.WaitForExit(60000);
                if (!exited)
                    process.Kill(true);
                Assert.True(exited, "the program did not stop within 60 s");
                exitCode = process.ExitCode;
                return output.Result;
            }
        }

        [Fact]
        public void PingThenErrorsEachPrintedAndProgramGoesOn()
        {
            using (var standIn = JobRunner.StartStandIn(DevType.DeviceULogger, 4711))
            {
                // a peer that takes the connection and never answers
                var silent = new TcpListener(IPAddress.Loopback, 0);
                silent.Start();
                string output = RunProgram(
                    "add DeviceULogger OpPing ftdi:FT4711\nwait 1\n" +
                    "add DeviceNoSuch OpPing tcp:127.0.0.1:1\n" +
                    "add DeviceULogger OpPing tcp:127.0.0.1:1 NoSuchRequestData\n" +
                    "add DeviceXPort OpPing udp:127.0.0.1:1\n" +
                    "add DeviceRS485Logger OpPing tcp:127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "\nwait 2\n" +
                    "ops\nquit\n", standIn.Port, out int exitCode);
                silent.Stop();

                Assert.Equal(0, exitCode);
                Assert.Contains("ticket 1", output);
                Assert.Contains("SerialNumber = 4711", output);
                Assert.Contains("unknown DevType DeviceNoSuch", output);
                Assert.Contains("unknown request data class NoSuchRequestData", output);
                Assert.Contains("error OperationException OperationNotSupported", output);
                Assert.Contains("ticket 2", output);
                Assert.Contains("error DevCommException", output);
            }
        }

        [Fact]
        public void EndOfInputStopsTheProgram()
        {
            RunProgram("ops\n", 0, out int exitCode);
            Assert.Equal(0, exitCode);
        }
    }
}
