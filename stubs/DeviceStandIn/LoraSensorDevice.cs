// Device stand-in for the LoRa sensor (Beltevo protocol with packet number): a plain stand-in for the hardware
namespace DeviceStandIn
{
  /// <summary>
  /// The LoRa sensor speaks as its twin, the SGX sensor (SensorDevice): the same commands, memory and blocks.
  /// </summary>
  public class LoraSensorDevice : SensorDevice
  {
    public LoraSensorDevice(int serialNumber)
      : base(serialNumber, 0x31)
    {
    }
  }
}
