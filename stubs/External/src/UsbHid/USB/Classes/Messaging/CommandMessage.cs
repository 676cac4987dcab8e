// Stand-in for the UsbHid library (CodeProject "C# USB HID Interface", customised): a message for UsbHidDevice.SendMessage.
namespace UsbHid.USB.Classes.Messaging
{
    public class CommandMessage
    {
        public CommandMessage(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; private set; }
    }
}
