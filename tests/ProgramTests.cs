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
            // The port reaches the child only through its environment; EndOfInputStopsTheProgram
            // passes 0 because its script opens no connection.
            startInfo.Environment["DEVICE_STANDIN_PORT"] = standInPort.ToString();
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(input);
                // Closing standard input marks the end of the script; a script without quit must
                // still end the program, as EndOfInputStopsTheProgram checks.
                process.StandardInput.Close();
                // The read starts before WaitForExit so the output pipe is drained while the
                // program runs; waiting first could block a program that fills the pipe buffer.
                var output = process.StandardOutput.ReadToEndAsync();
                bool exited = process.WaitForExit(60000);
                // Kill(true) also ends the program's child processes, before the assertion reports
                // the hang.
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
                // Of the five add lines, the unknown device type, the unknown request data class
                // and the unsupported XPort ping are rejected without a ticket, so the ping to the
                // silent peer gets ticket 2 and, after wait 2, is expected to print a
                // DevCommException.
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
        public void ULoggerLoginAgainstAStandInStartedToRequireIt()
        {
            var startInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "DeviceStandIn.dll") + " DeviceULogger 0 secure")
            {
                RedirectStandardOutput = true,
            };
            using (Process standIn = Process.Start(startInfo))
            {
                try
                {
                    string started = standIn.StandardOutput.ReadLine();
                    int port = int.Parse(started.Substring(started.IndexOf("127.0.0.1:") + 10).Split(' ')[0]);
                    // cancel 1 frees the login op's client so the second op on the same ftdi
                    // device can start; that op carries its own operator credentials.
                    string output = RunProgram(
                        "add DeviceULogger OpULoggerLogin ftdi:FT1 sn=12345678 ULoggerLoginRequestData SecureCommCredentials.Username=admin SecureCommCredentials.Password=secret\nwait 1\ncancel 1\n" +
                        "add DeviceULogger OpReadCurrentDevStates ftdi:FT1 sn=12345678 ULoggerRequestData SecureCommCredentials.Username=operator SecureCommCredentials.Password=op-pass\nwait 2\n",
                        port, out int _);
                    Assert.Contains("LogUser = 1", output);
                    Assert.Contains("PingResponseData.SecureCommRequested = True", output);
                    Assert.DoesNotContain("error", output);
                }
                finally
                {
                    standIn.Kill();
                }
            }
        }

        [Fact]
        public void DictionaryOfTheResponsePrintsItsKeysAndValues()
        {
            using (var standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                string output = RunProgram("add DeviceRS485Logger OpReadCurrentMeasuredData tcp:127.0.0.1:" + standIn.Port +
                    " sn=12345678 RSLoggerReadCurrentMeasuredDataRequestData MinMaxRequestedForChannels=Channel2,Channel5\nwait 1\n", standIn.Port, out int _);
                // Each requested channel prints as its name and 16 hex digits, that is 8 bytes;
                // only Channel2 and Channel5 were asked for, so no other channel may appear inside
                // the brackets.
                Assert.Matches("MaxMinRawData = \\[Channel2: [0-9A-F]{16}, Channel5: [0-9A-F]{16}\\]", output);
            }
        }

        [Fact]
        public void EndOfInputStopsTheProgram()
        {
            // No quit command: the program has to stop at the end of its input with exit code 0.
            RunProgram("ops\n", 0, out int exitCode);
            Assert.Equal(0, exitCode);
        }
    }
}
