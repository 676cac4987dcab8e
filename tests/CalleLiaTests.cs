/*
 * Unit tests that call public helpers of the CalleLia and Common.NetStandard libraries directly
 * and assert their results. The areas covered are table-name lists, report and CSV-export day
 * flags, serie and model lookups, error view models, date and time parsing and formatting, a
 * device-time timer, the LoRa sensor configuration encoder and decoder, the event log, and small
 * enum, culture and text utilities. Tests share no mutable state: En is read-only, and LoraConf
 * builds a new model on every call. Several tests have a companion whose name mentions rejecting,
 * which holds the exceptions expected for out-of-range input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalleLia;
using CalleLia.Consts;
using CalleLia.Converters.CC_CV_Converters;
using CalleLia.Enums;
using CalleLia.Helpers;
using CalleLia.Types.AutoCSVExport;
using CalleLia.Types.AutoReport;
using Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf;
using Common.NetStandard.Helpers;
using Common.NetStandard.Services.EvtLog;
using Common.NetStandard.Utils.ConvertUtils;
using Common.NetStandard.Utils.CultureUtils;
using Common.NetStandard.Utils.DateTimeUtils;
using Common.NetStandard.Utils.NumericUtils;
using Common.NetStandard.Utils.StringUtils;
using Common.NetStandard.VM;
using Melvitia.DateTimeUtils;
using Melvitia.Utils.ConvertUtils;
using TransferJSONProtocolLibrary.DataTypes;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// The public calls of the CalleLia and Common.NetStandard libraries.
    /// </summary>
    public class CalleLiaTests
    {
        /// <summary>
        /// English culture for the localized texts that DevSpecs_AndLocalizedRanges compares with
        /// English strings.
        /// </summary>
        static readonly CultureInfo En = new CultureInfo("en");

        [Fact]
        public void TableNames_AreBuiltPerIntervalAndIntEvalAndYear()
        {
            // Comparing the count with the count after Distinct fails if any table name appears
            // twice in ALL_TABLE_NAMES.
            List<string> all = AzureTablesConsts.ALL_TABLE_NAMES;
            Assert.Equal(all.Count, all.Distinct().Count());
            // The three names show one form without an interval, one with the 1h interval, and one
            // with 1h followed by the trailing number 3.
            Assert.Contains("SigfoxReportPrecompStateDT", all);
            Assert.Contains("LoraSensorReportPrecompState1hDT", all);
            Assert.Contains("MSReportAggregations1hDT3", all);
            // The aggregation tables are looked up first by interval and then by index; for one
            // day, index 2 is expected to be the name ending in DT2.
            Assert.Equal("ULoggerReportAggregationsDT2", AzureTablesConsts.ULOGGER_REPORT_AGGREGATION_TABLES[TimeSpan.FromDays(1)][2]);

            // FromYear is last year and FutureYearsCnt is 0. The expected list still runs from
            // next year down to last year, newest first: y+1, y, y-1, each joined to the prefix by
            // the separator.
            var cfg = new YearCompoundObjectNameCfg { Prefix = "LogX", Separator = "_", FromYear = DateTime.UtcNow.Year - 1, FutureYearsCnt = 0 };
            int y = DateTime.UtcNow.Year;
            Assert.Equal(new[] { "LogX_" + (y + 1), "LogX_" + y, "LogX_" + (y - 1) }, YearCompoundObjectNameHelper.GetObjectNamesForCreation(cfg));
        }

        [Fact]
        public void AutoReportDays_RangeOverMidnightRoundTripsAndCoversTheWrappedDays()
        {
            // The list starts with Friday and ends with Monday, which wraps over the end of the
            // week. The result is expected to hold both day flags plus Overflow.
            AutoReportDays days = AutoReportDaysConverter.FromList(new List<DayOfWeek> { DayOfWeek.Friday, DayOfWeek.Monday });
            Assert.Equal(AutoReportDays.Friday | AutoReportDays.Monday | AutoReportDays.Overflow, days);
            // For the Weekly type, ToList returns only the two ends of the range, in their
            // original order with Friday first.
            Assert.Equal(new[] { DayOfWeek.Friday, DayOfWeek.Monday }, AutoReportDaysConverter.ToList(days, AutoReportType.Weekly));
            // Sunday lies inside the wrapped Friday-to-Monday range and Wednesday outside it,
            // which shows the check follows the wrap rather than plain week order.
            Assert.True(AutoReportDaysConverter.IsDayInDayReport(DayOfWeek.Sunday, days, AutoReportType.Weekly));
            Assert.False(AutoReportDaysConverter.IsDayInDayReport(DayOfWeek.Wednesday, days, AutoReportType.Weekly));
            // With Monday as the argument and the wrapped flags, the expected result is Friday.
            Assert.Equal(DayOfWeek.Friday, AutoReportDaysConverter.GetLastDayOfWeekInReport(DayOfWeek.Monday, days));
            // Three consecutive days without a wrap: the Weekly list keeps only the first and the
            // last day, so Tuesday is dropped.
            days = AutoReportDaysConverter.FromList(new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday });
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Wednesday }, AutoReportDaysConverter.ToList(days, AutoReportType.Weekly));

            // A till time of 25 hours lies past a day. The times are therefore not valid, and
            // Till.Adjusted is expected to equal AutoReportTime.Max.
            var times = new AutoReportTimes(false, new TimeSpan(8, 0, 0), new TimeSpan(25, 0, 0));
            Assert.False(times.IsValid);
            Assert.Equal(AutoReportTime.Max, times.Till.Adjusted);
        }

        [Fact]
        public void AutoCSVExport_TypeNoneKeepsEveryDayOthersKeepFirstAndLast()
        {
            // Consecutive days from Monday to Wednesday set only their three flags, with no
            // overflow flag.
            AutoCSVExportDays days = AutoCSVExportDaysConverter.FromList(new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday });
            Assert.Equal(AutoCSVExportDays.Monday | AutoCSVExportDays.Tuesday | AutoCSVExportDays.Wednesday, days);
            // Type None keeps all three days, while Weekly reduces them to the two ends of the
            // range.
            Assert.Equal(3, AutoCSVExportDaysConverter.ToList(days, AutoCSVExportType.None).Count);
            Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Wednesday }, AutoCSVExportDaysConverter.ToList(days, AutoCSVExportType.Weekly));
            // Two zero times with the flag argument true are expected to be valid.
            Assert.True(new AutoCSVExportTimes(true, 0L, 0L).IsValid);
        }

        [Fact]
        public void DeviceHelpers()
        {
            // Serie ids 1 to 6 must round-trip through DeviceSerieEnum. CCToCV must also map each
            // one to the same numeric value in the other enum.
            for (int id = 1; id <= 6; id++)
            {
                DeviceSerieEnum serie = SqlDataHelper.SerieIdToEnum(id);
                Assert.Equal(id, SqlDataHelper.EnumToSerieId(serie));
                Assert.Equal(id, (int)SerieConvert.CCToCV(serie));
            }
            // Id 6 is expected to carry the English UI name of the LoRa sensor serie.
            Assert.Equal("LoRa sensor", SqlDataHelper.SerieIdToNameUI(6, "en"));
            Assert.Equal("W3810", DevConstsHelper.GetModel(1, 3));
            Assert.Equal("W0941", DevConstsHelper.GetModel(DeviceSerieEnum.LoraSensor, 2));
            // With every optional argument null, the model text is empty and no exception is
            // thrown.
            Assert.Equal("", DevConstsHelper.GetModel(2, null, null, null, null, null, null));
            // A null serie maps to Unknown rather than throwing.
            Assert.Equal(DevSeriesEnum.Unknown, SerieConvert.CCToCV(null));
            // Serial numbers are padded with zeros to eight digits. 100000000 has nine digits and
            // is expected to be out of range.
            Assert.Equal("00001234", MelvitiaDeviceHelper.GetSnAsStr(1234));
            Assert.False(MelvitiaDeviceHelper.IsMelvitiaSnInRange(100000000));
            // For the Sigfox serie with kind argument 3, channel 2 is expected to be described
            // with the prefix Ch2 followed by its quantity.
            Assert.Equal("Ch2 Relative humidity", ChannelDescHelperCommon.GetChannelDesc(DeviceSerieEnum.Sigfox, 3, 2, null, null, null, null, null));
            // The asserted ident is the last three of the four key bytes written as uppercase hex.
            // A two-byte key is rejected in the next test.
            Assert.Equal("1A2B3C", SigfoxHelper.GetKeyIdent(new byte[] { 0x00, 0x1A, 0x2B, 0x3C }));
            Guid g = Guid.NewGuid();
            // A new Guid must come back unchanged after conversion to the short string form and
            // back.
            Assert.Equal(g, GuidHelper.ShortGuidStrToGuid(GuidHelper.GuidToShortGuidStr(g)));
            Assert.Equal("Czech", LanguageHelper.LanguageToStr("cs"));
        }

        [Fact]
        public void DeviceHelpers_RejectUnknownInput()
        {
            // Serie id 9 lies outside 1 to 6 and throws InvalidOperationException. The following
            // helpers throw ArgumentException for an unknown language code, a two-byte key and
            // model index 200.
            Assert.Throws<InvalidOperationException>(() => SqlDataHelper.SerieIdToEnum(9));
            Assert.Throws<ArgumentException>(() => LanguageHelper.LanguageToStr("xx"));
            Assert.Throws<ArgumentException>(() => SigfoxHelper.GetKeyIdent(new byte[] { 0, 0 }));
            Assert.Throws<ArgumentException>(() => DevConstsHelper.GetModel(DeviceSerieEnum.Sigfox, 200));
        }

        [Fact]
        public void DevSpecs_AndLocalizedRanges()
        {
            // The Sigfox spec for kind 3 is expected to list three channels.
            Assert.Equal(3, SigfoxConsts.GetDevSpec(3).ChSpecs.Count);
            Assert.True(LoraSensorConsts.GetDevSpec(2).HasAnyTemperatureTExtPt1000Channel);
            // For the Bin0 description, argument 2 gives OPEN and argument 99 gives ON.
            Assert.Equal("OPEN", SigfoxConsts.GetBin0Desc(2));
            Assert.Equal("ON", SigfoxConsts.GetBin0Desc(99));
            // Index 3 of the English sending-interval list is the one-hour entry.
            Assert.Equal("1 hour", SigfoxConsts.GetSendingIntervalRanges(En)[3]);
            Assert.Equal(new[] { "Immediately", "1 minute", "5 minutes", "30 minutes" }, SigfoxConsts.GetAlarmDelay(En).Values);
            // An unknown LoRa kind, 200, throws ArgumentException.
            Assert.Throws<ArgumentException>(() => LoraSensorConsts.GetDevSpec(200));
        }

        [Fact]
        public void ErrorViewModels_UseErrorCodeTexts()
        {
            // Without an explicit message, the user message is the text tied to the error code.
            // ResponseErrorVM shows the other case: a passed message becomes UserMessage and the
            // code's name becomes InnerMessage.
            Assert.Equal("Device subscription expired.", new ErrorDetailVM(ErrorCodeEnum.DEV_EXPIRED).UserMessage);
            var vm = new ResponseErrorVM(ErrorCodeEnum.INVALID_DATA, "Bad serial number.");
            Assert.Equal("Bad serial number.", vm.ErrorDetail.UserMessage);
            Assert.Equal("INVALID_DATA", vm.ErrorDetail.InnerMessage);
            // ExceptionBadRequest exposes a ResponseErrorVM whose user message is again the code's
            // text.
            var exc = new ExceptionBadRequest(ErrorCodeEnum.DEV_NOT_FOUND, true);
            Assert.Equal("Device not found.", exc.ResponseErrorVM.ErrorDetail.UserMessage);
        }

        [Fact]
        public void DateTimeHelpers()
        {
            var dt = new DateTime(2024, 3, 15, 10, 7, 30, DateTimeKind.Utc); // Friday
            // RoundUp moves to the next 15-minute boundary, so 10:07:30 becomes 10:15:00.
            Assert.Equal(new DateTime(2024, 3, 15, 10, 15, 0), DateTimeHelper.RoundUp(dt, TimeSpan.FromMinutes(15)));
            // Starting from Friday 10:07:30, the 06:00 point on that Friday has already passed.
            // The nearest Monday-or-Friday point is therefore the following Monday at 06:00.
            Assert.True(DayOfWeekHelper.FindNearestPoint(dt, DayOfWeekFlaggedEnum.Monday | DayOfWeekFlaggedEnum.Friday, new TimeSpan(6, 0, 0), out DateTime next));
            Assert.Equal(new DateTime(2024, 3, 18, 6, 0, 0), next);
            Assert.Equal("Sunday", DayOfWeekHelper.DAYS_OF_WEEK[DayOfWeekFlaggedEnum.Sunday]);
            Assert.Equal("15 min", IntervalHelper.INTERVALS[IntervalEnum._15min]);
            // GetIntervalSeconds gives 15 × 60 = 900 seconds for the 15-minute interval.
            Assert.Equal(900, IntervalHelper.GetIntervalSeconds(IntervalEnum._15min));

            // Subtracting the +03:00 offset gives 17:04:10 UTC, and the offset comes back in
            // minutes as 180. ToLocalDtString reverses both steps and must reproduce the input
            // string.
            Assert.Equal(new DateTime(2019, 7, 30, 17, 4, 10), Rfc3339Parser.ParseToUtcDt("2019-07-30T20:04:10+03:00", out int offset));
            Assert.Equal(180, offset);
            Assert.Equal("2019-07-30T20:04:10+03:00", Rfc3339Parser.ToLocalDtString(new DateTime(2019, 7, 30, 17, 4, 10, DateTimeKind.Utc), offset));

            // The expression is a time range followed by a seven-character day mask. With 0000011,
            // only the last two positions are set and they map to Saturday and Sunday, so the mask
            // starts at Monday.
            Assert.True(TDEAUtils.ParseTDEAExpr("08:00-16:30 0000011", out TimeSpan from, out TimeSpan to, out List<string> days));
            Assert.Equal(new[] { "Saturday", "Sunday" }, days);
            // A range of only five minutes is expected to fail the check even though its mask is
            // well formed.
            Assert.False(TDEAUtils.CheckTDEAExpr("08:00-08:05 1111100"));
            // Each part of the span is written with its unit letter: 1 day, 2 hours, 3 minutes and
            // 4 seconds.
            Assert.Equal("1d 2h 3m 4s", Common.NetStandard.Utils.TimeSpanUtils.TimeSpanUtils.ToCustomString(new TimeSpan(1, 2, 3, 4)));
            // A custom zone one hour ahead of UTC moves 10:07:30 to 11:07:30. The invariant
            // culture formats it as month/day/year.
            Assert.Equal("03/15/2024 11:07:30", new DtConverter(TimeZoneInfo.CreateCustomTimeZone("P1", TimeSpan.FromHours(1), "P1", "P1"), CultureInfo.InvariantCulture).ConvertTimeFromUtcToStr(dt));
            // Converting to a descending row key and back must give the original time.
            Assert.Equal(dt, AzTablesTimeHelper.DescRowKeyToDt(AzTablesTimeHelper.DtToDescRowKey(dt)));
            // A time in the year 1500 is expected to give null rather than a value to store.
            Assert.Null(AzTabsDateTimeHelper.GetStoreSafe(new DateTime(1500, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
            // The byte form read back from offset 0 must equal the original time.
            Assert.Equal(dt, DateTimeConverts.BytesToDateTime(DateTimeConverts.DateTimeToBytes(dt), 0));
        }

        [Fact]
        public void Rfc3339Parser_RejectsBadStrings()
        {
            // A space instead of T, with no seconds and no zone, is rejected. A zone written
            // without its colon fails later, in the zone part, with its own message.
            Assert.Throws<FormatException>(() => Rfc3339Parser.ParseToUtcDt("2019-07-30 20:04", out int _));
            FormatException zone = Assert.Throws<FormatException>(() => Rfc3339Parser.ParseToUtcDt("2019-07-30T20:04:10+0300", out int _));
            Assert.Equal("Parsing time zone failed.", zone.Message);
        }

        [Fact]
        public void DeviceDateTimeTimer_TicksDeviceTime()
        {
            // The device time is far from the local clock, so the range check below shows the
            // timer counts from the given device time.
            DateTime device = new DateTime(2030, 1, 1, 12, 0, 0);
            DateTime ticked = default;
            // NewTimeEvent fires on another thread, so the handler signals done. The test then
            // waits at most three seconds for the first tick.
            using (var done = new ManualResetEventSlim())
            using (var timer = new DeviceDateTimeTimer(device, DateTime.Now))
            {
                timer.NewTimeEvent += (s, e) => { ticked = e.Time; done.Set(); };
                timer.Start();
                Assert.True(done.Wait(3000));
            }
            // The reported time must lie between the starting device time and three seconds after
            // it, which matches the wait above.
            Assert.InRange(ticked, device, device.AddSeconds(3));
        }

        /// <summary>
        /// Builds a new model on every call, so a test may change what it gets. chOn switches
        /// channel 1 on or off; that channel carries alarm number 2 and one Pt1000 probe
        /// configuration.
        /// </summary>
        static LoraSensorDeviceConfModel LoraConf(bool chOn) => new LoraSensorDeviceConfModel
        {
            Kind = 10,
            SendInt = 5,
            RFPwrMax = true,
            Channels = new List<LoraSensorDeviceConfModel.Channel>
            {
                new LoraSensorDeviceConfModel.Channel { ChNum = 1, ChON = chOn, Alarms = new List<LoraSensorDeviceConfModel.Alarm>
                    { new LoraSensorDeviceConfModel.Alarm { AlNum = 2, On = true, Dir = true, IntVal = -125, Hyst = 3, Del = 7 } } }
            },
            ExtPt1000ProbeCfgs = new List<LoraSensorDeviceConfModel.ExtPt1000ProbeCfg>
            { new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg { ChNum = 1, Probe = 241, RCab = 5, CableL = 10, CableS = 50 } }
        };

        [Fact]
        public void LoraSensorConf_DecodeOfEncodeGivesTheModelBack()
        {
            // The image is 0x200 bytes with bytes 0 to 3 preset to 12 34 56 78; these are expected
            // back as serial number 12345678. Byte 4 holds 10, the same value as the model's Kind.
            byte[] image = new byte[0x200];
            image[0] = 0x12; image[1] = 0x34; image[2] = 0x56; image[3] = 0x78;
            image[4] = 10;
            // Encode writes into the given image, which Decode then reads. Bytes the model does
            // not set, such as the serial number, keep their preset values.
            new LoraSensorDeviceConfEncDec().Encode(LoraConf(true), image, null, true);

            LoraSensorDeviceConfModel back = new LoraSensorDeviceConfEncDec().Decode(image, null);
            Assert.Equal(12345678, back.SerNum);
            Assert.Equal(5, back.SendInt);
            Assert.True(back.RFPwrMax);
            // OFFButtonEn is not set in the model and decodes as false.
            Assert.False(back.OFFButtonEn);
            Assert.True(back.Channels.Single().ChON);
            // Decode returns an alarm 1 even though the model held only alarm 2. That alarm comes
            // back switched off.
            LoraSensorDeviceConfModel.Alarm a1 = back.Channels[0].Alarms.Single(x => x.AlNum == 1);
            LoraSensorDeviceConfModel.Alarm a2 = back.Channels[0].Alarms.Single(x => x.AlNum == 2);
            Assert.False(a1.On);
            // Every field of alarm 2 must come back with its encoded value, including the negative
            // IntVal of -125.
            Assert.Equal((true, true, (short)-125, (byte)3, (byte)7), (a2.On, a2.Dir, a2.IntVal, a2.Hyst, a2.Del));
            var pt = back.ExtPt1000ProbeCfgs.Single();
            Assert.Equal((241, 5, 10, 50), (pt.Probe, pt.RCab, pt.CableL, pt.CableS));
        }

        [Fact]
        public void LoraSensorConf_RejectsBadInput()
        {
            var encDec = new LoraSensorDeviceConfEncDec();
            // An image of 0x100 bytes, half the size used above, makes Decode throw
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => encDec.Decode(new byte[0x100], null));
            // Encoding with channel 1 switched off must throw exactly Exception, because
            // Assert.Throws does not accept derived types.
            Assert.Throws<Exception>(() => encDec.Encode(LoraConf(false), new byte[0x200], null, true));
            LoraSensorDeviceConfModel tooBigDelay = LoraConf(true);
            // A delay of 0x20 is expected to be rejected. ThrowsAny accepts any exception type for
            // it.
            tooBigDelay.Channels[0].Alarms[0].Del = 0x20;
            Assert.ThrowsAny<Exception>(() => encDec.Encode(tooBigDelay, new byte[0x200], null, true));
        }

        /// <summary>
        /// Event log that records each entry in a list, so the tests can read which entries
        /// EvtLogBase passes on for writing.
        /// </summary>
        class ListEvtLog : EvtLogBase
        {
            public readonly List<(LogTypeEnum, string)> Written = new List<(LogTypeEnum, string)>();

            public ListEvtLog(EvtLogSettings settings) : base(settings) { }

            protected override Task WriteLogAsync(LogTypeEnum logType, Dictionary<string, object> attribs)
            {
                // Only the Description attribute is kept, paired with the log type.
                Written.Add((logType, (string)attribs["Description"]));
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task Job8_EvtLog_WritesWhatTheSettingsRequest()
        {
            // Enabled, with verbose errors on and no debug-verbose setting, so of the three calls
            // only the Info and ErrorVerbose entries are written.
            var log = new ListEvtLog(new EvtLogSettings { Enabled = true, ErrorVerboseEnabled = true });
            await log.LogAsync(LogTypeEnum.Info, "registered");
            await log.LogAsync(LogTypeEnum.DebugVerbose, "skipped");
            // The written text is expected to contain the class name passed in and the exception
            // message after the prefix "Exception message:".
            await log.LogErrorVerboseAsync("Read failed.", "Reader", "Read", new InvalidOperationException("timeout"));
            Assert.Equal(2, log.Written.Count);
            Assert.Equal((LogTypeEnum.Info, "registered"), log.Written[0]);
            Assert.Equal(LogTypeEnum.ErrorVerbose, log.Written[1].Item1);
            Assert.Contains("Reader", log.Written[1].Item2);
            Assert.Contains("Exception message: timeout", log.Written[1].Item2);

            // Default settings write nothing, not even an error.
            var off = new ListEvtLog(new EvtLogSettings());
            await off.LogErrorAsync("not written");
            Assert.Empty(off.Written);
        }

        [Fact]
        public void SmallUtilities()
        {
            // Value 3 parses to Wednesday. Value 9 is no DayOfWeek: the name lookup returns the
            // given default, and ParseEnumOrThrow throws InvalidOperationException.
            Assert.Equal(DayOfWeek.Wednesday, EnumHelper.ParseEnumOrThrow<DayOfWeek>(3));
            Assert.Equal("?", EnumHelper.GetEnumNameOrDefault<DayOfWeek>(9, "?"));
            CultureInfo before = CultureInfo.CurrentCulture;
            // Inside the using block the current culture is de-DE, so 1.5 prints with a comma.
            // Disposing the scope restores the culture that was current before it.
            using (new CultureScope(new CultureInfo("de-DE"), false))
            {
                Assert.Equal("1,5", 1.5.ToString());
            }
            Assert.Equal(before, CultureInfo.CurrentCulture);
            // The input is the Base64 of a whole data URL whose payload is the Base64 of 1 2 3,
            // and decoding must yield those inner bytes. Plain Base64 of the same bytes is
            // rejected in the next test.
            string dataUrl = Convert.ToBase64String(Encoding.ASCII.GetBytes("data:x;base64," + Convert.ToBase64String(new byte[] { 1, 2, 3 })));
            Assert.Equal(new byte[] { 1, 2, 3 }, Base64Helper.DecodeAsBytes(dataUrl));
            // The text is split at its double quotes. Each run is put inside double quotes and
            // each quote between runs is written as '"', and no empty run follows the final quote.
            Assert.Equal("\"say \"'\"'\"hi\"'\"'", TextQuoter.QuoteText("say \"hi\""));
            // RandomNext(1, 7) must stay within 1 to 6, so the upper bound is exclusive.
            Assert.InRange(NumericUtils.RandomNext(1, 7), 1, 6);
            // Language en with time zone UTC is expected to give the culture id en-GB.
            Assert.Equal("en-GB", CultureInfoUtils.GetCultureInfoId("en", "UTC"));
        }

        [Fact]
        public void SmallUtilities_RejectBadInput()
        {
            Assert.Throws<InvalidOperationException>(() => EnumHelper.ParseEnumOrThrow<DayOfWeek>(9));
            Assert.Throws<ArgumentException>(() => Base64Helper.DecodeAsBytes(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }
    }
}
