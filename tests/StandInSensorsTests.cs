using System;
using System.Linq;
using DeviceStandIn;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// The jobs of the SGX and LoRa sensors (TCP; the twins take the same paths with classes of their own names, so each
    /// test runs for both) and of the WebSensor2 (its table has USB and RS485 only: TCP with the medium set to Usb),
    /// each run as the program runs it against the device stand-in.
    /// </summary>
    public class StandInSensorsTests
    {
        private const int SN = 20231107;

        private static DeviceIdent Sensor(DevType devType, StandIn standIn, int serialNumber = SN)
        {
            return new DeviceIdent(devType, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port)) { SerialNumber = serialNumber };
        }

        /// <summary>
        /// The request data class of the family: e.g. SgxSensorReadConfRequestData or LoraSensorReadConfRequestData.
        /// </summary>
        private static dynamic Request(DevType devType, string name)
        {
            // Any type other than DeviceSgxSensor maps to the LoRa family, so passing DeviceWS2
            // here would build a LoRa request.
            string family = devType == DevType.DeviceSgxSensor ? "SgxSensor" : "LoraSensor";
            // The class name is built as namespace.family.familyName, e.g. SgxSensor plus
            // ReadConfRequestData gives
            // ...OperationThreads.SgxSensor.SgxSensorReadConfRequestData; if no such type exists
            // GetType returns null and CreateInstance throws ArgumentNullException.
            return Activator.CreateInstance(typeof(OpRequestData).Assembly.GetType($"Melvitia.CommService.Common.OperationThreads.{family}.{family}{name}"));
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceLoraSensor)]
        public void SensorPingGivesTheIdentity(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                var device = (SensorDevice)standIn.Device;
                // Read through dynamic because the response class differs per family; the casts
                // below give Assert.Equal typed values to compare.
                dynamic ping = JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpPing, null);
                Assert.Equal(SN, (int)ping.SerialNumber);
                Assert.Equal(device.Firmware, (byte[])ping.FW);
                Assert.Equal(device.NB, (byte[])ping.NB);
                // Six single-byte identity fields compared at once as two arrays in the same
                // order.
                Assert.Equal(new[] { device.HwId, device.SwApi, device.Scom, device.NConf, device.BattP, device.CustId },
                    new byte[] { ping.HwId, ping.SwApi, ping.Scom, ping.NConf, ping.BattP, ping.CustId });
            }
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceLoraSensor)]
        public void SensorReadConfigurationWithDeviceInfo(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                var device = (SensorDevice)standIn.Device;
                dynamic request = Request(devType, "ReadConfRequestData");
                request.ReadDeviceInfoData = true;
                dynamic conf = JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpReadConfiguration, request);
                // ConfData is expected as 512 bytes: the 256-byte factory area followed by the
                // 256-byte configuration area.
                Assert.Equal(device.Memory.Read(SensorDevice.ADDRESS_CONF_FACTORY, 256).Concat(device.Memory.Read(SensorDevice.ADDRESS_CONF, 256)), (byte[])conf.ConfData);
                Assert.Equal(device.NConf, (byte)conf.NConf);
                // Application is the firmware bytes followed by HwId and SwApi.
                Assert.Equal(device.Firmware.Concat(new[] { device.HwId, device.SwApi }), (byte[])conf.Application);
                // Expected info is the ping identity, measured data without its first two bytes,
                // raw data and parameters, then 184 zero bytes (256 - 72), which makes 256 bytes
                // when the pieces before it total 72.
                byte[] expectedInfo = device.Firmware.Concat(new[] { device.HwId, device.SwApi, device.Scom, device.NConf, device.BattP, device.CustId })
                    .Concat(device.MeasuredData.Skip(2)).Concat(device.RawData).Concat(device.Parameters).Concat(new byte[256 - 72]).ToArray();
                Assert.Equal(expectedInfo, (byte[])conf.DeviceInfoData);
            }
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceLoraSensor)]
        public void SensorWriteConfigurationThenReadGivesItBackAndResets(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                var device = (SensorDevice)standIn.Device;
                // Captures the last 16 bytes of the configuration area before the write, to check
                // below that the write leaves them as they were.
                byte[] lastBytes = device.Memory.Read(SensorDevice.ADDRESS_CONF + 240, 16);
                dynamic write = Request(devType, "WriteConfRequestData");
                // Pattern i*3+1 truncated to a byte, e.g. i = 0 gives 1 and i = 300 gives 901,
                // stored as 133, so most bytes differ from their neighbours.
                write.ConfData = Enumerable.Range(0, 512).Select(i => (byte)(i * 3 + 1)).ToArray();
                JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpWriteConfiguration, write);
                // Writing the configuration is expected to reset the device exactly once.
                Assert.Equal(1, device.Resets);

                dynamic conf = JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpReadConfiguration, Request(devType, "ReadConfRequestData"));
                // Only the second half is checked: its first 240 bytes must equal written bytes
                // 256..495, and its last 16 bytes must be the ones captured before the write.
                Assert.Equal(((byte[])write.ConfData).Skip(256).Take(240).Concat(lastBytes), ((byte[])conf.ConfData).Skip(256));
                // ReadDeviceInfoData left at its default, so no device info comes back.
                Assert.Null(conf.DeviceInfoData);
            }
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceLoraSensor)]
        public void SensorEnterServiceModeThenReset(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                var device = (SensorDevice)standIn.Device;
                dynamic request = Request(devType, "EnterServiceModeRequestData");
                // The Mode property has a different enum type in each family, so the type is taken
                // by reflection and the value 2 converted to it before the dynamic assignment.
                Type modeType = ((object)request).GetType().GetProperty("Mode").PropertyType;
                request.Mode = (dynamic)Enum.ToObject(modeType, 2);
                JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpSgxSensorEnterService, request);
                Assert.Equal(3, device.ServiceMode);

                // Reset both counts one reset and clears the service mode back to 0.
                JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpSgxSensorReset, null);
                Assert.Equal(1, device.Resets);
                Assert.Equal(0, device.ServiceMode);
            }
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceLoraSensor)]
        public void SensorServiceWriteThenReadGivesItBack(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                var device = (SensorDevice)standIn.Device;
                dynamic write = Request(devType, "ServiceWriteRequestData");
                // The unsigned literal matches the Address property's uint type for the dynamic
                // assignment.
                write.Address = 0x00020010u;
                write.Data = new byte[] { 0x11, 0x00, 0x22, 0x33 };
                JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpSgxSensorServiceWrite, write);
                Assert.Equal((byte[])write.Data, device.Memory.Read(0x00020010, 4));

                dynamic read = Request(devType, "ServiceReadRequestData");
                read.Address = 0x00020000u;
                dynamic response = JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), OpType.OpSgxSensorServiceRead, read);
                Assert.Equal(device.Memory.Read(0x00020000, 256), (byte[])response.Data);
                // The written bytes sit at 0x00020010, which is offset 16 in the 256-byte block
                // read from 0x00020000.
                Assert.Equal((byte[])write.Data, ((byte[])response.Data).Skip(16).Take(4));
            }
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor, OpType.OpReadRawData)]
        [InlineData(DevType.DeviceSgxSensor, OpType.OpReadCurrentMeasuredData)]
        [InlineData(DevType.DeviceLoraSensor, OpType.OpReadRawData)]
        [InlineData(DevType.DeviceLoraSensor, OpType.OpReadCurrentMeasuredData)]
        public void SensorReadsOfRawAndMeasuredData(DevType devType, OpType opType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                var device = (SensorDevice)standIn.Device;
                dynamic response = JobRunner.RunOk<OpResponseData>(Sensor(devType, standIn), opType, null);
                // Raw data reads must return RawData, current measured reads MeasuredData, each
                // byte for byte.
                Assert.Equal(opType == OpType.OpReadRawData ? device.RawData : device.MeasuredData, (byte[])response.Data);
            }
        }

        [Theory]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceLoraSensor)]
        [InlineData(DevType.DeviceWS2)]
        public void WrongSerialNumberFails(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, SN))
            {
                if (standIn.Device is WebSensor2Device ws2)
                    ws2.SecureCommRequested = false;
                DeviceIdent devIdent = devType == DevType.DeviceWS2 ? WS2(standIn, SN + 1) : Sensor(devType, standIn, SN + 1);
                // RunError yields the error code from the failed job; a serial of SN + 1 must give
                // a serial number mismatch for every family.
                Assert.Equal(DevCommErrorEnum.DeviceSerialNumberMissmatch, JobRunner.RunError(devIdent, OpType.OpReadCurrentMeasuredData, null));
            }
        }

        private static DeviceIdent WS2(StandIn standIn, int serialNumber = SN)
        {
            return new DeviceIdent(DevType.DeviceWS2, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port) { PhysicalLayer = PhysicalLayerEnum.Usb }) { SerialNumber = serialNumber };
        }

        private static StandIn StartWS2WithOperator()
        {
            StandIn standIn = JobRunner.StartStandIn(DevType.DeviceWS2, SN);
            ((WebSensor2Device)standIn.Device).Users["operator"] = Tuple.Create("s3cret", (byte)4);
            return standIn;
        }

        private static SecureCommCredentials Credentials(string password)
        {
            // Plain password type: the job itself turns the password into what it sends for login.
            return new SecureCommCredentials { Username = "operator", Password = password, PasswordType = SecureCommCredentials.PasswordTypeEnum.Plain };
        }

        [Fact]
        public void WS2PingGivesTheIdentity()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceWS2, SN))
            {
                var device = (WebSensor2Device)standIn.Device;
                var ping = JobRunner.RunOk<WebSensor2PingResponseData>(WS2(standIn), OpType.OpPing, null);
                Assert.Equal(SN, ping.SerialNumber);
                Assert.Equal(device.Firmware, ping.FW);
                Assert.Equal(device.NB, ping.NB.ToArray());
                Assert.Equal(new[] { device.HwId, device.SwApi, device.NConf }, new[] { ping.HwId, ping.SwApi, ping.NConf });
                Assert.True(ping.SecureCommRequested);
            }
        }

        [Theory]
        [InlineData("s3cret", true)]
        [InlineData("wrong", false)]
        public void WS2LoginWithPasswordHash(string password, bool accepted)
        {
            using (StandIn standIn = StartWS2WithOperator())
            {
                // Run returns the response and the exception instead of asserting, so one theory
                // covers both accepted and refused logins.
                var (response, exception) = JobRunner.Run(WS2(standIn), OpType.OpWs2Login, new WebSensor2LoginRequestData { SecureCommCredentials = Credentials(password) });
                if (accepted)
                {
                    Assert.Null(exception);
                    var login = (WebSensor2LoginResponseData)response;
                    // A good login reports LOG_USER_APOP as LogUser and the stored value 4 as
                    // UserR.
                    Assert.Equal(new byte[] { WebSensor2Device.LOG_USER_APOP, 4 }, new[] { login.LogUser, login.UserR });
                }
                else
                    Assert.Equal(DevCommErrorEnum.CommunicationSecurityLoginNotApprovedByDevice, JobRunner.Error(exception));
                // The device counts only accepted logins, so a wrong password leaves Logins at 0.
                Assert.Equal(accepted ? 1 : 0, ((WebSensor2Device)standIn.Device).Logins);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WS2ReadCurrentMeasuredDataBasicAndFullWithoutLogin(bool basic)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceWS2, SN))
            {
                var device = (WebSensor2Device)standIn.Device;
                device.SecureCommRequested = false;
                var data = JobRunner.RunOk<WebSensor2ReadCurrentMeasuredDataResponseData>(WS2(standIn), OpType.OpReadCurrentMeasuredData,
                    new WebSensor2ReadCurrentMeasuredDataRequestData { BasicVariantRequested = basic });
                // The basic variant returns only the first 0x74 (116) bytes of the measured data;
                // the full variant returns all of it.
                Assert.Equal(basic ? device.MeasuredData.Take(0x74) : device.MeasuredData, data.Data);
                Assert.Equal(basic, data.BasicVariant);
            }
        }

        [Fact]
        public void WS2ReadCurrentDevStatesAfterLogin()
        {
            using (StandIn standIn = StartWS2WithOperator())
            {
                var states = JobRunner.RunOk<WebSensor2ReadCurrentDevStatesResponseData>(WS2(standIn), OpType.OpReadCurrentDevStates,
                    new WebSensor2RequestData { SecureCommCredentials = Credentials("s3cret") });
                Assert.Equal(((WebSensor2Device)standIn.Device).DevStates, states.Data);
                Assert.Equal(SN, states.PingResponseData.SerialNumber);
            }
        }

        [Fact]
        public void WS2ReadConfigurationReadsTheWholeMemory()
        {
            using (StandIn standIn = StartWS2WithOperator())
            {
                var device = (WebSensor2Device)standIn.Device;
                var conf = JobRunner.RunOk<WebSensor2ReadConfResponseData>(WS2(standIn), OpType.OpReadConfiguration,
                    new WebSensor2ReadConfRequestData { SectionsMask = WebS2ConfSectionsEnum.All, SecureCommCredentials = Credentials("s3cret") });
                Assert.Equal(device.ConfMemory, conf.ConfData);
                Assert.Equal(device.NConf, conf.NConf);
                Assert.Equal(device.Firmware, conf.FW);
            }
        }
    }
}
