// Device stand-in base of the Beltevo data loggers (Multilogger, ULogger): a plain stand-in for the hardware
using System;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Utils.ConvertUtils;
using MultiloggerConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol.Consts;

namespace DeviceStandIn
{
  /// <summary>
  /// What the Multilogger and the ULogger answer alike: enter service mode 0x04 (key NB of the last ping xor 0xA3),
  /// write 0x14 (the RTC register 0x82 00 01 00 or the memory image), erase of the data flash 0x1A and SetupAct 0x1C;
  /// the other commands go to HandleLogger. A configuration write is applied (NConf + 1) by ApplyConfiguration.
  /// </summary>
  public abstract class LoggerDevice : BeltevoDevice
  {
    public const uint RTC = 0x82000100;
    public const int DATA_PAGE_LENGTH = 4096;
    public const int RECORD_LENGTH = 16;
    public const byte ACCESS_RIGHTS_ERROR = 0xBC;

    readonly Random random;
    readonly uint dataFlashLength;
    bool confWritten;

    protected LoggerDevice(int serialNumber, uint dataFlashLength)
      : base(serialNumber)
    {
      random = new Random(serialNumber);
      this.dataFlashLength = dataFlashLength;
    }

    public SparseMemory Memory { get; } = new SparseMemory();

    public byte[] Firmware { get; set; }

    public byte HwId { get; set; }

    public byte SwApi { get; set; }

    public byte NConf { get; set; }

    /// <summary>
    /// SetupAct register (WhatSetupActSays of the ping).
    /// </summary>
    public SetupActEnum SetupAct { get; set; }

    /// <summary>
    /// RTC = local time + RtcOffset.
    /// </summary>
    public TimeSpan RtcOffset { get; set; }

    public uint RecordPointer { get; set; }

    public ushort FirstPageId { get; set; } = 1;

    public byte ServiceMode { get; protected set; }

    /// <summary>
    /// Random bytes of the last ping (the key of the service mode entry).
    /// </summary>
    protected byte[] NB { get; } = new byte[8];

    /// <summary>
    /// Commands the loggers answer in their own way.
    /// </summary>
    protected abstract byte[] HandleLogger(byte command, byte[] subAddress, byte[] data);

    protected override byte[] Handle(byte sender, byte secondByte, byte command, byte[] subAddress, byte[] data)
    {
      uint address = Address(subAddress);
      switch (command)
      {
        case 0x04:
          for (int i = 0; i < 8; i++)
            if (data.Length != 9 || data[i] != (NB[i] ^ 0xA3))
              throw new DeviceError(ACCESS_RIGHTS_ERROR);
          ServiceMode = data[8];
          return new byte[0];
        case 0x14:
          if (address == RTC)
            RtcOffset = BcdClock.Time(data) - DateTime.Now;
          else
          {
            Memory.Write(address, data);
            confWritten |= subAddress[0] == 0x81;
          }
          return new byte[0];
        case 0x1A:
          Memory.Erase(0, dataFlashLength);
          RecordPointer = 0;
          FirstPageId = 0;
          ApplyConfiguration();
          return new byte[0];
        case 0x1C:
          SetupAct = SetupActAfter(data[0]);
          return new byte[0];
        default:
          return HandleLogger(command, subAddress, data);
      }
    }

    /// <summary>
    /// Writes count data records into the data flash pages from address 0 (page ids from FirstPageId);
    /// returns the record pointer (address of the next record).
    /// Page: 0-1 page id (little-endian), 2-3 DATAFLASH_EXTENDED_HEADER_MARK (the same in both loggers),
    /// then records of RECORD_LENGTH bytes: seconds since 2000-01-01 (big-endian), 6 channels of 2 bytes (big-endian).
    /// </summary>
    protected uint WriteRecords(DateTime start, int count)
    {
      const int perPage = (DATA_PAGE_LENGTH - 4) / RECORD_LENGTH;
      uint pointer = 0;
      for (int r = 0; r < count; r++)
      {
        uint page = (uint)(r / perPage) * DATA_PAGE_LENGTH;
        if (r % perPage == 0)
        {
          ushort id = (ushort)(FirstPageId + r / perPage);
          byte[] mark = MultiloggerConsts.DATAFLASH_EXTENDED_HEADER_MARK;
          Memory.Write(page, new byte[] { (byte)id, (byte)(id >> 8), mark[0], mark[1] });
        }
        var record = new byte[RECORD_LENGTH];
        uint seconds = (uint)(start.AddMinutes(r) - new DateTime(2000, 1, 1)).TotalSeconds;
        seconds.GetBytesBigEndian().CopyTo(record, 0);
        for (int c = 0; c < 6; c++)
        {
          record[4 + 2 * c] = (byte)(r >> 8);
          record[5 + 2 * c] = (byte)(r + c);
        }
        pointer = page + 4 + (uint)(r % perPage) * RECORD_LENGTH;
        Memory.Write(pointer, record);
        pointer += RECORD_LENGTH;
      }
      return pointer;
    }

    /// <summary>
    /// SetupAct register after the SetupAct command (0x1C) with pConf: 0 keeps the device for the PC
    /// (EditConfFromPCInProgressAndInformPC), 6 prepares it for reading/erasing (FlashEraseInProgressAndInformPC),
    /// any other value (1, 7, 2) ends the keeping.
    /// </summary>
    static SetupActEnum SetupActAfter(byte pConf)
    {
      switch (pConf)
      {
        case 0:
          return SetupActEnum.EditConfFromPCInProgressAndInformPC;
        case 6:
          return SetupActEnum.FlashEraseInProgressAndInformPC;
        default:
          return SetupActEnum.Normal;
      }
    }

    /// <summary>
    /// Draws the NB of a ping.
    /// </summary>
    protected void NewNB()
    {
      random.NextBytes(NB);
    }

    /// <summary>
    /// Leaves the setup-act keeping; a configuration written since the last reset becomes the next NConf.
    /// </summary>
    protected void ApplyConfiguration()
    {
      SetupAct = SetupActEnum.Normal;
      if (confWritten)
        NConf++;
      confWritten = false;
    }
  }
}
