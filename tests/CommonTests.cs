using System;
using System.IO;
using System.Text;
using System.Threading;
using Melvitia.Exceptions.DevComm;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;
using Melvitia.Threading;
using Melvitia.Types;
using Melvitia.Utils.CalcUtils;
using Melvitia.Utils.ConvertUtils;
using Xunit;

namespace Melvitia.Tests
{
    public class CommonTests
    {
        private class CountingThread : CyclusThread
        {
            public volatile bool Initialized;
            public volatile bool Finalized;
            public int Passes;

            protected override void InitializeBody()
            {
                Initialized = true;
            }

            protected override void FinalizeBody()
            {
                Finalized = true;
            }

            protected override void Body()
            {
                Interlocked.Increment(ref Passes);
                Thread.Sleep(1);
            }
        }

        private class ErrorsOnlyLog : Log
        {
            public ErrorsOnlyLog()
            {
                WhatTypesToAppend = LogTypeEnum.Error;
            }

            public void Add(LogTypeEnum type, string msg)
            {
                InternalAppend(type, msg);
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; (i < 500) && !condition(); i++)
                Thread.Sleep(10);
            return condition();
        }

        [Fact]
        public void CyclusThread_RunsBodyUntilTerminated_ThenFinalizes()
        {
            var t = new CountingThread();
            t.Start();
            Assert.True(WaitFor(() => Volatile.Read(ref t.Passes) > 2));
            Assert.True(t.Initialized);
            Assert.True(t.IsAlive());

            t.Terminate();
            Assert.True(WaitFor(() => !t.IsAlive()));
            Assert.True(t.Terminated);
            Assert.True(t.Finalized);
        }

        [Fact]
        public void Crc16_IsCrcCcittFromFFFF_AndCanBeChained()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x29B1, Crc16.CalcCRC16(data, 0, data.Length));

            ushort firstPart = Crc16.CalcCRC16WithInit(0xFFFF, data, 0, 4);
            Assert.Equal(0x29B1, Crc16.CalcCRC16WithInit(firstPart, data, 4, 5));
        }

        [Fact]
        public void Bcd_RoundTrips_AndSerialNumberIsTheReversedOrder()
        {
            byte[] bcd = new byte[4];
            Numerics.IntToBcd(12345678, bcd, 0, 4);
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, bcd);
            Assert.Equal(12345678, Numerics.BcdToInt(bcd, 0, 4));
            Assert.Equal(0x59, Numerics.IntToBcd(59));
            Assert.Equal(59, Numerics.BcdToInt((byte)0x59));

            // The builders store a serial number as the reverse of IntToBcd; the devices send it in that order.
            Array.Reverse(bcd);
            Assert.Equal(12345678, Numerics.BcdSnToInt(bcd, 0));
        }

        [Fact]
        public void TerminatedStrings_StopAtTerminatorOrLength_AndRoundTrip()
        {
            byte[] data = { 0x41, 0x42, 0x00, 0x43, 0x44, 0xFF, 0x45 };
            Assert.Equal("AB", StringHelper.GetTerminatedString(data, 0, 7));
            Assert.Equal("\0CD", data.GetTerminatedString(2, 7, 0xFF));
            Assert.Equal("CD", StringHelper.GetTerminatedString(data, 3, 7, new byte[] { 0x00, 0xFF }));
            Assert.Equal("C", StringHelper.GetTerminatedString(data, 3, 1, 0xFF));

            byte[] buffer = Filled(10, 0xEE);
            StringHelper.GetZeroTerminatedBytes("xyz", ref buffer, 2, 6);
            Assert.Equal(new byte[] { 0xEE, 0xEE, 0x78, 0x79, 0x7A, 0, 0, 0, 0xEE, 0xEE }, buffer);
            Assert.Equal("xyz", StringHelper.GetTerminatedString(buffer, 2, 6));
        }

        [Fact]
        public void BytesToFloat_GivesStateOfTheIeeeValue()
        {
            float value;
            uint raw;
            Assert.Equal(FloatStateEnum.Ok, BitConverter.GetBytes(-12.5f).BytesToFloat(0, out value, out raw));
            Assert.Equal(-12.5f, value);

            Assert.Equal(FloatStateEnum.NaN, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }.BytesToFloat(0, out value, out raw));
            Assert.Equal(0xFFFFFFFFu, raw);
            Assert.Equal(FloatStateEnum.PositiveInfinity, Numerics.BytesToFloat(new byte[] { 0, 0, 0x80, 0x7F }, 0, out value, out raw));

            // MSP loggers send the high word first.
            var msp = new MSPFloat(new byte[] { 0x48, 0xC1, 0x00, 0x00 }, 0);
            Assert.Equal(FloatStateEnum.Normal, msp.State);
            Assert.Equal(-12.5f, msp.Value);
        }

        [Fact]
        public void DevCommException_KeepsDeviceErrorThroughWrapping()
        {
            var fromProtocol = DevCommException.Create(DevCommErrorEnum.DeviceRespondedError);
            fromProtocol.DeviceErrorResponseCode = 0xBC;

            // The op threads test the protocol's error under the names DEVICE and DEVICE_ERROR_RESPONSE.
            Assert.Equal(DevCommErrorEnum.DEVICE_ERROR_RESPONSE, fromProtocol.Error);
            Assert.Equal(DevCommErrorEnum.DEVICE, fromProtocol.Error);

            var wrapped = DevCommException.Create(fromProtocol, DevCommErrorEnum.WRONG_SECURITY_CODE_RECOVERY_LEVEL);
            Assert.Equal(0xBC, wrapped.DeviceErrorResponseCode);
            Assert.Same(fromProtocol, wrapped.InnerException);

            var partial = DevCommException.Create("Partial ping", fromProtocol);
            Assert.Equal(DevCommErrorEnum.DeviceRespondedError, partial.Error);
            Assert.Equal(DevCommErrorEnum.UnexpectedError, DevCommException.Create("x", new IOException()).Error);
        }

        [Fact]
        public void Log_AppendsOnlyTheTypesItIsSetTo_ToItsFile()
        {
            string path = Path.Combine(AppContext.BaseDirectory, nameof(ErrorsOnlyLog) + ".log");
            File.Delete(path);
            var log = new ErrorsOnlyLog();

            log.Add(LogTypeEnum.Debug, "debug line");
            log.Add(LogTypeEnum.ERROR, "error line");

            string text = File.ReadAllText(path);
            Assert.Contains("error line", text);
            Assert.DoesNotContain("debug line", text);
            Assert.False(log.CanAppend(LogTypeEnum.DebugInfo));
        }

        [Fact]
        public void NetMask_HostBitsRoundTrip()
        {
            Assert.Equal(8, Numerics.NetMaskIPToHostByte("255.255.255.0"));
            Assert.Equal("255.255.240.0", Numerics.NetMaskHostByteToIPString(12));
            Assert.Throws<FormatException>(() => Numerics.NetMaskIPToHostByte("255.0.255.0"));
        }

        private static byte[] Filled(int count, byte value)
        {
            byte[] a = new byte[count];
            Array.Fill(a, value);
            return a;
        }
    }
}
