using System.Linq;

namespace Melvitia.CommunicationLibrary.Configurations
{
    public class ProtocolConfigration
    {
        /// <summary>
        /// Derived configurations run this constructor implicitly, so all of them start with
        /// ResetCommFromAttempt at 2.
        /// </summary>
        public ProtocolConfigration()
        {
            // This is the only non-zero default. Every other setting here and in the derived
            // classes stays 0 until assigned.
            this.ResetCommFromAttempt = 2;
        }

        public int NumOfAttempts {get; set;}

        public int WaitBeforeNextAttempt { get; set; }

        // If the device send not valid response, we want to wait before sending the next request. This mechanism helps when
        // the last command caused the device to firstly send an NAK, and after 200mSec it sent ACK. for hard commands
        public int WaitBeforeNextAttemptIfDeviceRespondedError { get; set; }

        // From which attempt to sent ResetComm command to the device when response validation fails (NAK or Invalid frame, etc.) 
        public int ResetCommFromAttempt { get; set; }
    }

    // Common configuration for all the multilogger Beltevo protocol products (S1/S16/MBus)
    public class BeltevoProtocolWithPNConfiguration : ProtocolConfigration
    {
        // All the timeout functions are in 1mSec resolution.

        // According to the Beltevo protocol, in residential mode, after the firts byte there are 350mSec to detect the frame.
        // this timeout is the detection frame timeout.
        // In this time, received data can contain illegal chars. In this case, within the TimeoutFrameDetect, the detection
        // will re-start
        public int TimeoutFrameDetect { get; set; }

        // TimeoutFrameDetectMaxIllegalChars is the max. illegal data chars (within the TimeoutFrameDetect for detection 
        // frame start) received from the console until it will close the COM.

        // If this number is 0, the receiving data may contain illegal chars all the time (within the timeout) until
        // it detects '*' and start over again
        public int FrameDetectMaxIllegalChars { get; set; }

        // According to the Beltevo protocol, in residential mode, after the detection of the frame first char, the time between 
        // following chars can be up to 50mSec.
        public int TimeoutCharToChar { get; set; }

        // If device return ack together with another command (like time synch.) then if we set the status to ack, then we re-sent a time change commnd, and then read history, we will get ack from one
        // hand, and the response of time change from the other hand. In this case we have to ignore the response and only consider ack and wait for the right response or timeout.
        // Notice that in this implementation we allow to get unexpected response for only 1 time (notice that we don't consider Ack as unexpected response) and then 
        // if it happen we would treat it as error
        public int NumOfIgnoredUnexpectedResponses { get; set; }
    }

    /// <summary>
    /// Holds the same four timeouts as CommeterProtocolConfiguration but is a separate type, so
    /// neither can stand in for the other.
    /// </summary>
    public class RSLoggerProtocolConfiguration : ProtocolConfigration
    {
        // All the timeout functions are in 1mSec resolution.

        public int FirstCharToCharTimeout { get; set; }
        public int ChartToCharTimeout { get; set; }
        /// <summary>
        /// A separate first-char and char-to-char pair for the erase data memory second response,
        /// so its values can differ from the pair above.
        /// </summary>
        public int EraseDataMem2ndResponseFirstCharToCharTimeout { get; set; }
        public int EraseDataMem2ndResponseChartToCharTimeout { get; set; }
    }

    // This configration is for old commetr protocol
    public class CommeterProtocolConfiguration : ProtocolConfigration
    {
        // All the timeout functions are in 1mSec resolution.
        public int FirstCharToCharTimeout { get; set; }
        public int ChartToCharTimeout { get; set; }
        public int EraseDataMem2ndResponseFirstCharToCharTimeout { get; set; }
        public int EraseDataMem2ndResponseChartToCharTimeout { get; set; }
    }

    // Every derived protocol may configure itself with required timeouts
    public abstract class FirstCharAndNextBaseProtocolConfiguration : ProtocolConfigration
    {
        // All the timeout functions are in 1mSec resolution.
        public int FirstCharToCharTimeout { get; set; }
        public int ChartToCharTimeout { get; set; }
    }

    /// <summary>
    /// These empty subclasses give each protocol its own configuration type while sharing the two
    /// timeouts from the base.
    /// </summary>
    public class XPortFlashProtocolConfiguration : FirstCharAndNextBaseProtocolConfiguration
    {
    }

    public class MspBootloaderProtocolConfiguration : FirstCharAndNextBaseProtocolConfiguration
    {
    }

    public class FlashMonitorProtocolConfiguration : FirstCharAndNextBaseProtocolConfiguration
    {
    }

    /// <summary>
    /// Does not derive from ProtocolConfigration, so it has no attempt or reset settings, and all
    /// four values start at 0.
    /// </summary>
    public class PhysicalLayerTimeouts
    {
        // For backward compatible purposed the name of those members is kept from times
        // when we used only comm ports and those values where used only for opening them.
        public int OpenCommMaxAttempts { get; set; }

        public int OpenCommWaitBeforeNextAttempt { get; set; }

        public int WaitBeforeClose { get; set; }

        // Time to wait until connection would be successful.
        public int ConnectTimeout { get; set; }
    }
}
