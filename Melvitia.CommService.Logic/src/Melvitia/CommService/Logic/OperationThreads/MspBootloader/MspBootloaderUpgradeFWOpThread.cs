/*
 * Upgrades firmware through an MSP bootloader in a fixed order. It unlocks with a password, writes
 * the bootloader image and sends a fixed command. It unlocks again and sends another fixed
 * command. It erases the segments the new image needs, writes the image except 0xFFFE–0xFFFF,
 * erases and rewrites 0xFE00–0xFFFF, checks every masked block by CRC, and sends a closing
 * command. Images and masks are 0x48000 entries long, and mask[i] marks which addresses take part.
 * Each helper calls SetOpFailed before returning true, and Body then stops at once.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.MspBootloader;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.CalcUtils;
using Melvitia.CommService.Logic.OperationThreads.Common;
using System;
using System.Linq;
using System.Threading;

namespace Melvitia.CommService.Logic.OperationThreads.MspBootloader
{
    internal class MspBootloaderUpgradeFWOpThread : MspBootloaderOpThread
    {
        public MspBootloaderUpgradeFWOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return nameof(MspBootloaderUpgradeFWOpThread);
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(MspBootloaderUpgradeFWRequestData);
        }

        /// <summary>
        /// Uses as, so a request of another type gives null and Body throws NullReferenceException
        /// on first use.
        /// </summary>
        private MspBootloaderUpgradeFWRequestData RequestData
        {
            get
            {
                return this.requestData as MspBootloaderUpgradeFWRequestData;
            }
        }

        protected override void Body()
        {
            Command cmd = FirmwarePassword(RequestData.ResetVectors);
            // Retries happen only when the device reported an incorrect CRC; any other failure
            // goes straight to the check below.
            if ((!cmd.SuccDone) && (cmd.CommException is DevCommException) && ((cmd.CommException as DevCommException).Error == DevCommErrorEnum.DeviceReportsIncorectCrc))
            {
                for (int i = 0; (i < 5) && (!cmd.SuccDone); i++)
                {

                    byte[] randomizedResetVectors;
                    // Every retry sends the same 32 bytes, all 0xFF. The loop stops at the first
                    // success or after five retries, so at most six password attempts are made.
                    randomizedResetVectors = (from x in Enumerable.Repeat((byte)0xFF, 32)
                                              select x).ToArray();
                    cmd = FirmwarePassword(randomizedResetVectors);

                }
            }
            if (!cmd.SuccDone)
            {
                this.SetOpFailed(cmd.CommException);
                return;
            }
            this.SetOpProgressRatio(0.05);

            // Writes the bootloader image with its own mask; its progress runs from 0.05 to 0.20.
            if (UpgradeFW(RequestData.BslFw, RequestData.BslFwMask, new ProgressBounds(0.05, 0.20))) return;
            this.SetOpProgressRatio(0.2);
            // Fixed command with no expected response prefix and a length of 0.
            cmd = CreateCmd(new byte[] { 0x17, 0x04, 0x25, 0x00 }, null, 0);
            WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                this.SetOpFailed(cmd.CommException);
                return;
            }
            this.SetOpProgressRatio(0.25);
            // Second unlock with the request's vectors and no retry; a failure here ends the
            // operation.
            cmd = FirmwarePassword(RequestData.ResetVectors);
            if (!cmd.SuccDone)
            {
                this.SetOpFailed(cmd.CommException);
                return;
            }
            this.SetOpProgressRatio(0.3);

            // Expects a 5-byte response starting with 0x3A.
            cmd = CreateCmd(new byte[] { 0x19 }, new byte[] { 0x3A }, 5);
            WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                this.SetOpFailed(cmd.CommException);
                return;
            }
            this.SetOpProgressRatio(0.35);

            if (EraseFWMem(RequestData.Fw, RequestData.FwMask, new ProgressBounds(0.35, 0.55))) return;
            this.SetOpProgressRatio(0.55);
            // Full copy of the firmware mask with 0xFFFE and 0xFFFF cleared, so the main write
            // pass leaves those two bytes alone. FwMask must hold at least 0x48000 entries for
            // this Array.Copy.
            var fwMaskNoBsl = new bool[0x48000];
            Array.Copy(RequestData.FwMask, fwMaskNoBsl, 0x48000);
            fwMaskNoBsl[0xFFFE] = false;
            fwMaskNoBsl[0xFFFF] = false;
            if (UpgradeFW(RequestData.Fw, fwMaskNoBsl, new ProgressBounds(0.55, 0.7))) return;
            this.SetOpProgressRatio(0.70);
            // Erases segment 0xFE00 again after the main pass. The main pass has already written
            // 0xFE00–0xFFFD there, so the segment's final contents come only from the write that
            // follows.
            if (EraseSegment(0xFE00)) return;
            // New mask covering only 0xFE00–0xFFFF, taken from the firmware mask, which now
            // includes the two bytes skipped earlier.
            fwMaskNoBsl = new bool[0x48000];
            for (int i = 0xFE00; i <= 0xFFFF; i++)
            {
                fwMaskNoBsl[i] = RequestData.FwMask[i];
            }

            if (UpgradeFW(RequestData.Fw, fwMaskNoBsl, new ProgressBounds(0.72, 0.75))) return;
            this.SetOpProgressRatio(0.75);

            // Verifies against the full original mask, including 0xFFFE and 0xFFFF.
            if (CheckCrc(RequestData.Fw, RequestData.FwMask, new ProgressBounds(0.75, 0.95))) return;
            this.SetOpProgressRatio(0.95);

            // Closing command with no expected response, followed by a 5 ms pause before success
            // is reported.
            cmd = CreateCmd(new byte[] { 0x1B, 0x20, 0x01, 0x00, 0x04, 0xA5 }, null, 0);
            WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                this.SetOpFailed(cmd.CommException);
                return;
            }
            Thread.Sleep(5);

            this.SetOpProgressRatio(1.0);
            SetOpSuccDone();

        }

        /// <summary>
        /// Builds a 33-byte frame, 0x11 followed by the 32 vector bytes, and expects a 2-byte reply
        /// starting 0x3B 0x00. It returns the finished command without marking failure, so the
        /// caller decides whether to retry or fail.
        /// </summary>
        private Command FirmwarePassword(byte[] resetVectors)
        {
            if (resetVectors == null) throw new ArgumentNullException(nameof(resetVectors));
            if (resetVectors.Length != 32) throw new ArgumentOutOfRangeException(nameof(resetVectors));

            byte[] buff = new byte[33];
            buff[0] = 0x11;
            Array.Copy(resetVectors, 0, buff, 1, 32);

            Command cmd = CreateCmd(buff, new byte[] { 0x3B, 0x00 }, 2);
            WaitUntilCmdDone(cmd);
            return cmd;
        }

        /// <summary>
        /// Makes two passes with identical splitting. The first only counts blocks for the progress
        /// denominator. The second sends each run of set mask bits in chunks of at most 48 bytes,
        /// as 0x1B, a 24-bit little-endian address and the data. For example, a run over
        /// 0x8000–0x8063 (100 bytes) gives three frames of 52, 52 and 8 bytes; the first carries
        /// the address bytes 0x00, 0x80, 0x00. An all-false mask sends nothing, so no division is
        /// ever done.
        /// </summary>
        private bool UpgradeFW(byte[] data, bool[] mask, ProgressBounds progressBounds)
        {
            if (data == null) throw new ArgumentNullException(nameof(data), "data must not be null.");
            if (mask == null) throw new ArgumentNullException(nameof(mask), "mask must not be null.");
            if (data.Length != 0x48000) throw new ArgumentOutOfRangeException(nameof(data));
            if (mask.Length != 0x48000) throw new ArgumentOutOfRangeException(nameof(mask));


            int startAddress;
            int blockCount;


            startAddress = 0;
            blockCount = 0;
            while (startAddress < 0x48000)
            {
                if (mask[startAddress])
                {

                    // The empty loop body only advances startAddress past up to 48 set bits; the
                    // else branch steps over each unset address.
                    for (int i = 0; (i < 48) && (startAddress < 0x48000) && (mask[startAddress]); i++, startAddress++) ;
                    blockCount++;
                }
                else startAddress++;
            }



            byte[] buff = new byte[48 + 4];

            startAddress = 0;
            int currBlock = 0;
            while (startAddress < 0x48000)
            {
                if (mask[startAddress])
                {
                    buff[0x00] = 0x1B;
                    buff[0x01] = (byte)startAddress;
                    buff[0x02] = (byte)(startAddress >> 8);
                    buff[0x03] = (byte)(startAddress >> 16);

                    int i;
                    for (i = 0; (i < 48) && (startAddress < 0x48000) && (mask[startAddress]); i++, startAddress++)
                    {
                        buff[i + 4] = data[startAddress];

                    }
                    // Trims the frame to the bytes actually filled, so a short final chunk is not
                    // padded.
                    var b = new byte[i + 4];
                    Array.Copy(buff, b, i + 4);

                    Command cmd = CreateCmd(b, null, 0);
                    Thread.Sleep(2);
                    WaitUntilCmdDone(cmd);
                    if (!cmd.SuccDone)
                    {
                        this.SetOpFailed(cmd.CommException);
                        return true;
                    }
                    currBlock++;
                    this.SetOpProgressRatio(progressBounds.TransformRatioToBounds((double)currBlock / (double)blockCount));
                }
                else startAddress++;
            }
            return false;
        }

        /// <summary>
        /// Sends 0x12 with a 24-bit little-endian address and expects 0x3B 0x00. On failure it
        /// calls SetOpFailed and returns true.
        /// </summary>
        private bool EraseSegment(int addr)
        {
            Command cmd = CreateCmd(new byte[] { 0x12, (byte)addr, (byte)(addr >> 8), (byte)(addr >> 16) },
                new byte[] { 0x3B, 0x00 }, 2);
            WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                this.SetOpFailed(cmd.CommException);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works in 512-byte segments from 0x8000 up to 0x48000, so addresses below 0x8000 are
        /// never erased. A segment is counted and erased only if some masked byte in it is not
        /// 0xFF. The first pass counts those segments for progress, and the second erases them.
        /// </summary>
        private bool EraseFWMem(byte[] data, bool[] mask, ProgressBounds progressBounds)
        {
            int addr;
            // number of segments that will be erased
            int segCount;


            addr = 0x8000;
            segCount = 0;
            while (addr < 0x48000)
            {
                int i;
                bool segRequired;

                for (i = 0, segRequired = false; (!segRequired) && (i < 512) && (addr + i < 0x48000); i++)
                {
                    if (mask[addr + i] && (data[addr + i] != 0xFF)) segRequired = true;
                }
                if (segRequired) segCount++;
                addr += 512;
            }


            addr = 0x8000;
            int currSegCount = 0;
            while (addr < 0x48000)
            {
                int i;
                bool segRequired;

                for (i = 0, segRequired = false; (!segRequired) && (i < 512) && (addr + i < 0x48000); i++)
                {
                    if (mask[addr + i] && (data[addr + i] != 0xFF)) segRequired = true;
                }
                if (segRequired)
                {
                    if (EraseSegment(addr)) return true;
                    // After erasing segment 0xFE00, this writes a frame at address 0xFFE0: 30
                    // bytes of 0xFF, then 0x00 at 0xFFFE and 0x10 at 0xFFFF. Sleeps of 2 ms
                    // surround the write.
                    if (addr == 0xFE00)
                    {
                        var buff = new byte[36];
                        buff[0x00] = 0x1B;
                        buff[0x01] = 0xE0;
                        buff[0x02] = 0xFF;
                        buff[0x03] = 0x00;
                        for (int i2 = 0; i2 < 30; i2++)
                        {
                            buff[i2 + 4] = 0xFF;

                        }
                        buff[0x22] = 0x00;
                        buff[0x23] = 0x10;

                        Command cmd = CreateCmd(buff, null, 0);
                        Thread.Sleep(2);
                        WaitUntilCmdDone(cmd);
                        Thread.Sleep(2);
                        if (!cmd.SuccDone)
                        {
                            this.SetOpFailed(cmd.CommException);
                            return true;
                        }
                    }
                    currSegCount++;
                    this.SetOpProgressRatio(progressBounds.TransformRatioToBounds((double)currSegCount / (double)segCount));
                }
                addr += 512;
            }


            return false;
        }

        /// <summary>
        /// Splits masked runs into blocks of at most 1390 bytes and makes a counting pass first, as
        /// UpgradeFW does. For each block it sends 0x16, a 24-bit little-endian address and a
        /// 16-bit little-endian length, and expects a 3-byte reply starting 0x3A. It then compares
        /// the reply's CRC with a CRC16 seeded with 0xFFFF over the file bytes. A full 1390-byte
        /// block sends the length bytes 0x6E, 0x05.
        /// </summary>
        private bool CheckCrc(byte[] data, bool[] mask, ProgressBounds progressBounds)
        {
            int startAddress;
            int blockCount;
            startAddress = 0;
            blockCount = 0;
            while (startAddress < 0x48000)
            {
                if (mask[startAddress])
                {
                    for (int i = 0; (i < 1390) && (startAddress < 0x48000) && (mask[startAddress]); i++, startAddress++) ;
                    blockCount++;
                }
                else startAddress++;
            }
            startAddress = 0;
            int currBlock = 0;
            byte[] buff = new byte[0x48000];
            while (startAddress < 0x48000)
            {
                if (mask[startAddress])
                {
                    int a = startAddress;
                    int i;
                    for (i = 0; (i < 1390) && (startAddress < 0x48000) && (mask[startAddress]); i++, startAddress++)
                    {
                        buff[i] = data[startAddress];
                    }
                    Command cmd = CreateCmd(new byte[] { 0x16, (byte)a, (byte)(a >> 8), (byte)(a >> 16), (byte)i, (byte)(i >> 8) },
                        new byte[] { 0x3A }, 3);
                    WaitUntilCmdDone(cmd);
                    if (!cmd.SuccDone)
                    {
                        this.SetOpFailed(cmd.CommException);
                        return true;
                    }
                    var resp = (cmd.Response as MspBootloaderProtocolResponse).Packet.RawPacket;
                    // Reply bytes 1 and 2 form the device CRC, low byte first.
                    ushort devAnswerCrc = (ushort)(resp[1] + (resp[2] << 8));
                    // buff is refilled from index 0 for each block, so only its first i bytes
                    // belong to the current block.
                    ushort calcCrc = Crc16.CalcCRC16WithInit((ushort)0xFFFF, buff, 0, i);
                    if (devAnswerCrc != calcCrc)
                    {
                        this.SetOpFailed(DevCommException.Create("File and device CRC check mismatch", DevCommErrorEnum.FileAndDevMemMismatch));
                        return true;
                    }
                    currBlock++;
                    this.SetOpProgressRatio(progressBounds.TransformRatioToBounds((double)currBlock / (double)blockCount));
                }
                else startAddress++;
            }
            return false;
        }
    }
}
