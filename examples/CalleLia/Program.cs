// Example for the CalleLia and Common.NetStandard libraries: calls their public entry points on data made here
// and prints what came back.
// Run: dotnet run --project examples/CalleLia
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
using CalleLia.TableNames.Aggregations.Sigfox;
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
using Common.NetStandard.Utils.TimeSpanUtils;
using Common.NetStandard.VM;
using Melvitia.DateTimeUtils;
using Melvitia.Utils.ConvertUtils;

// The chained assignment sets both the UI culture and the formatting culture to invariant, so
// every number and date interpolated below prints the same way on any machine.
CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
// The helpers that build texts for the UI take this "en" culture explicitly, unlike the rest of
// the output, which uses the invariant culture set above.
CultureInfo en = new CultureInfo("en");

Console.WriteLine("== 1. Azure table names");
// Take(3) prints only the first three names as a sample next to the total count.
Console.WriteLine($"ALL_TABLE_NAMES: {AzureTablesConsts.ALL_TABLE_NAMES.Count} names, e.g. {string.Join(", ", AzureTablesConsts.ALL_TABLE_NAMES.Take(3))}");
foreach (var kv in AzureTablesConsts.SIGFOX_REPORT_PRECOMP_STATE_TABLES)
    Console.WriteLine($"Sigfox precomp state {kv.Key}: {kv.Value}");
foreach (var kv in new SigfoxAggregationTableNamesBuilder().Build())
    Console.WriteLine($"Sigfox aggregations {kv.Key}: {string.Join(", ", kv.Value.Values)}");
// FromYear follows the clock (last year), so the names printed on the next line change from one
// year to the next.
var yearCfg = new YearCompoundObjectNameCfg { Prefix = "LogDevice", Separator = "Y", FromYear = DateTime.UtcNow.Year - 1, FutureYearsCnt = 0 };
Console.WriteLine($"Year tables: {string.Join(", ", YearCompoundObjectNameHelper.GetObjectNamesForCreation(yearCfg))}; 2025 -> {YearCompoundObjectNameHelper.GetTableName(yearCfg, 2025)}");

Console.WriteLine("== 2. Auto report / CSV export days and times");
// The days are passed in Friday, Monday order; the int cast on the next line prints the combined
// value next to its name.
AutoReportDays reportDays = AutoReportDaysConverter.FromList(new List<DayOfWeek> { DayOfWeek.Friday, DayOfWeek.Monday });
Console.WriteLine($"FromList(Fri..Mon) = {reportDays} ({(int)reportDays}); ToList = {string.Join(",", AutoReportDaysConverter.ToList(reportDays, AutoReportType.Weekly))}");
Console.WriteLine($"IsDayInDayReport Sunday: {AutoReportDaysConverter.IsDayInDayReport(DayOfWeek.Sunday, reportDays, AutoReportType.Weekly)}, Wednesday: {AutoReportDaysConverter.IsDayInDayReport(DayOfWeek.Wednesday, reportDays, AutoReportType.Weekly)}");
Console.WriteLine($"GetLastDayOfWeekInReport(from Monday) = {AutoReportDaysConverter.GetLastDayOfWeekInReport(DayOfWeek.Monday, reportDays)}");
// Till is given as 25:00, more than a day, so the printed IsValid and Till.Adjusted show how the
// type treats a time past midnight.
var times = new AutoReportTimes(false, new TimeSpan(8, 0, 0), new TimeSpan(25, 0, 0));
Console.WriteLine($"AutoReportTimes 08:00-25:00: IsValid={times.IsValid}, Till adjusted {times.Till.Adjusted}");
AutoCSVExportDays csvDays = AutoCSVExportDaysConverter.FromList(new List<DayOfWeek> { DayOfWeek.Tuesday, DayOfWeek.Thursday });
Console.WriteLine($"CSV FromList(Tue,Thu) = {csvDays}; ToList = {string.Join(",", AutoCSVExportDaysConverter.ToList(csvDays, AutoCSVExportType.None))}");

Console.WriteLine("== 3. Device helpers");
Console.WriteLine($"SerieIdToEnum(6) = {SqlDataHelper.SerieIdToEnum(6)}, EnumToSerieId(MS) = {SqlDataHelper.EnumToSerieId(DeviceSerieEnum.MS)}, SerieIdToNameUI(2,en) = {SqlDataHelper.SerieIdToNameUI(2, "en")}");
// Try prints either the result or the exception's type and message, so a rejected input does not
// stop the rest of the run.
Try("SerieIdToEnum(9)", () => SqlDataHelper.SerieIdToEnum(9));
// GetModel is called with integer serie ids and with an enum value, covering both ways of naming
// the serie.
Console.WriteLine($"GetModel(Sigfox, 3) = {DevConstsHelper.GetModel(1, 3)}, GetModel(LoraSensor, 2) = {DevConstsHelper.GetModel(6, 2)}, GetModel(ULogger, 1) = {DevConstsHelper.GetModel(DeviceSerieEnum.ULogger, 1)}");
Console.WriteLine($"GetSnAsStr(1234) = {MelvitiaDeviceHelper.GetSnAsStr(1234)}, IsMelvitiaSnInRange(100000000) = {MelvitiaDeviceHelper.IsMelvitiaSnInRange(100000000)}");
Console.WriteLine($"Channel desc Sigfox kind 3 ch 2: {ChannelDescHelperCommon.GetChannelDesc(DeviceSerieEnum.Sigfox, 3, 2, null, null, null, null, null)}");
Console.WriteLine($"CCToCV(MS) = {SerieConvert.CCToCV(DeviceSerieEnum.MS)}, CCToCV(null) = {SerieConvert.CCToCV(null)}");
Console.WriteLine($"Sigfox key ident of 00 1A 2B 3C = {SigfoxHelper.GetKeyIdent(new byte[] { 0x00, 0x1A, 0x2B, 0x3C })}");
Guid guid = Guid.NewGuid();
string shortGuid = GuidHelper.GuidToShortGuidStr(guid);
Console.WriteLine($"Short guid {shortGuid} round trip: {GuidHelper.ShortGuidStrToGuid(shortGuid) == guid}");
Console.WriteLine($"LanguageToStr(cs) = {LanguageHelper.LanguageToStr("cs")}");
Try("LanguageToStr(xx)", () => LanguageHelper.LanguageToStr("xx"));

Console.WriteLine("== 4. Sigfox and LoRa device specs");
Console.WriteLine($"Sigfox kind 3: {SigfoxConsts.GetDevSpec(3).Model}, channels {string.Join(", ", SigfoxConsts.GetDevSpec(3).ChSpecs.Select(c => c.Quantity))}");
Console.WriteLine($"LoRa kind 2: {LoraSensorConsts.GetDevSpec(2).Model}, bin desc 2/3: {SigfoxConsts.GetBin0Desc(2)}/{LoraSensorConsts.GetBin1Desc(3)}");
Console.WriteLine($"Sending intervals: {string.Join(", ", SigfoxConsts.GetSendingIntervalRanges(en).Values)}");
Console.WriteLine($"Alarm delays: {string.Join(", ", SigfoxConsts.GetAlarmDelay(en).Values)}");
Try("SigfoxConsts.GetDevSpec(200)", () => SigfoxConsts.GetDevSpec(200));

Console.WriteLine("== 5. Error and response view models");
Console.WriteLine(new ResponseErrorVM(ErrorCodeEnum.INVALID_DATA, "Serial number is not valid."));
Console.WriteLine($"ErrorDetailVM(DEV_EXPIRED).UserMessage = {new ErrorDetailVM(ErrorCodeEnum.DEV_EXPIRED).UserMessage}");
// The exception is thrown and caught on the spot only to show that it carries a ResponseErrorVM
// with the code's detail.
try { throw new ExceptionBadRequest(ErrorCodeEnum.DEV_NOT_FOUND); }
catch (ExceptionBadRequest e) { Console.WriteLine($"ExceptionBadRequest: {e.ResponseErrorVM.ErrorDetail.ErrorCode}: {e.ResponseErrorVM.ErrorDetail.UserMessage}"); }

Console.WriteLine("== 6. Date and time helpers");
// 10:07:30 lies between the 15-minute boundaries 10:00 and 10:15; 2024-03-15 is a Friday, so the
// Monday and Wednesday after it are 18 and 20 March.
var dt = new DateTime(2024, 3, 15, 10, 7, 30, DateTimeKind.Utc);
Console.WriteLine($"RoundUp/RoundDown {dt:HH:mm:ss} to 15 min: {DateTimeHelper.RoundUp(dt, TimeSpan.FromMinutes(15)):HH:mm}/{DateTimeHelper.RoundDown(dt, TimeSpan.FromMinutes(15)):HH:mm}");
DayOfWeekHelper.FindNearestPoint(dt, DayOfWeekFlaggedEnum.Monday | DayOfWeekFlaggedEnum.Wednesday, new TimeSpan(6, 0, 0), out DateTime nearest);
Console.WriteLine($"Next Mon/Wed 06:00 after {dt:ddd yyyy-MM-dd HH:mm}: {nearest:ddd yyyy-MM-dd HH:mm}; day names: {string.Join(",", DayOfWeekHelper.DAYS_OF_WEEK.Values)}");
// 15 minutes is 900 seconds.
Console.WriteLine($"Interval _15min: {IntervalHelper.INTERVALS[IntervalEnum._15min]} = {IntervalHelper.GetIntervalSeconds(IntervalEnum._15min)} s");
// The +03:00 offset is 180 minutes, so 20:04:10 local is 17:04:10 UTC; offsetMinutes receives the
// offset for the way back.
DateTime utc = Rfc3339Parser.ParseToUtcDt("2019-07-30T20:04:10+03:00", out int offsetMinutes);
// SpecifyKind marks the parsed value as UTC whatever Kind the parser gave it, before it is
// formatted back with the offset.
Console.WriteLine($"Rfc3339 2019-07-30T20:04:10+03:00 -> UTC {utc:yyyy-MM-dd HH:mm:ss}, offset {offsetMinutes} min, back: {Rfc3339Parser.ToLocalDtString(DateTime.SpecifyKind(utc, DateTimeKind.Utc), offsetMinutes)}");
// Same time with the offset written without a colon, to show how the parser handles that form.
Try("Rfc3339Parser.ParseToUtcDt(\"2019-07-30T20:04:10+0300\")", () => Rfc3339Parser.ParseToUtcDt("2019-07-30T20:04:10+0300", out int _));
Console.WriteLine($"DtConverter UTC->Invariant: {new DtConverter(TimeZoneInfo.Utc, CultureInfo.InvariantCulture).ConvertTimeFromUtcToStr(dt)}");
TDEAUtils.ParseTDEAExpr("08:00-16:30 1111100", out TimeSpan tdeaFrom, out TimeSpan tdeaTo, out List<string> tdeaDays);
Console.WriteLine($"TDEA 08:00-16:30 1111100: check {TDEAUtils.CheckTDEAExpr("08:00-16:30 1111100")}, {tdeaFrom}-{tdeaTo} {string.Join(",", tdeaDays)}; 08:00-08:05 check {TDEAUtils.CheckTDEAExpr("08:00-08:05 1111100")}");
// 1.02:03:04 is 1 day, 2 hours, 3 minutes and 4 seconds.
Console.WriteLine($"TimeSpanUtils 1.02:03:04 = {TimeSpanUtils.ToCustomString(new TimeSpan(1, 2, 3, 4))}");
string descKey = AzTablesTimeHelper.DtToDescRowKey(dt);
// Azure Table storage takes DateTime values from 1601-01-01 UTC on, so 1500-01-01 is below that
// range.
Console.WriteLine($"Desc row key {descKey} -> {AzTablesTimeHelper.DescRowKeyToDt(descKey):yyyy-MM-dd HH:mm:ss}; AzTabs store safe 1500-01-01: {AzTabsDateTimeHelper.IsStoreSafe(new DateTime(1500, 1, 1, 0, 0, 0, DateTimeKind.Utc))}");
byte[] dtBytes = DateTimeConverts.DateTimeToBytes(dt);
Console.WriteLine($"DateTimeConverts {BitConverter.ToString(dtBytes)} -> {DateTimeConverts.BytesToDateTime(dtBytes, 0):yyyy-MM-dd HH:mm:ss}");
// The timer starts from a device time in 2030, with DateTime.Now as the host reference taken at
// the same moment.
using (var timer = new DeviceDateTimeTimer(new DateTime(2030, 1, 1, 12, 0, 0), DateTime.Now))
using (var ticked = new ManualResetEventSlim())
{
    DateTime deviceNow = default;
    // Each tick overwrites deviceNow and sets the event; the main thread only waits for the first
    // one.
    timer.NewTimeEvent += (s, e) => { deviceNow = e.Time; ticked.Set(); };
    timer.Start();
    // Waits at most 3 seconds; if no tick came, deviceNow stays default and prints as 0001-01-01.
    ticked.Wait(3000);
    Console.WriteLine($"DeviceDateTimeTimer tick: {deviceNow:yyyy-MM-dd HH:mm:ss}");
}

Console.WriteLine("== 7. LoRa sensor device configuration");
// A 512-byte image, all zero, into which the configuration is encoded.
byte[] image = new byte[0x200];
// Four BCD bytes, two digits each, highest first: 12 34 56 78 stand for serial number 12345678.
image[0] = 0x12; image[1] = 0x34; image[2] = 0x56; image[3] = 0x78; // serial number, BCD
image[4] = 10; // kind W0911 (one Pt1000 channel)
var conf = new LoraSensorDeviceConfModel
{
    Kind = 10, SendInt = 5, RFPwrMax = true,
    Channels = new List<LoraSensorDeviceConfModel.Channel>
    {
        new LoraSensorDeviceConfModel.Channel { ChNum = 1, ChON = true, Alarms = new List<LoraSensorDeviceConfModel.Alarm>
            { new LoraSensorDeviceConfModel.Alarm { AlNum = 1, On = true, Dir = true, IntVal = -125, Hyst = 3, Del = 7 } } }
    },
    ExtPt1000ProbeCfgs = new List<LoraSensorDeviceConfModel.ExtPt1000ProbeCfg>
    {
        new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg { ChNum = 1, Probe = LoraSensorDeviceConfEncDec.PROBECH_VAL_CABLE_PARS, CableL = 10, CableS = 50 }
    }
};
var encDec = new LoraSensorDeviceConfEncDec();
// Encode writes conf into image; Decode then reads the same bytes, so the printed values show what
// survived the round trip.
encDec.Encode(conf, image, null, true);
LoraSensorDeviceConfModel back = encDec.Decode(image, null);
// Indexing assumes the decoded model has at least one channel with at least one alarm; otherwise
// this line throws.
var al1 = back.Channels[0].Alarms[0];
Console.WriteLine($"Decoded: SN {back.SerNum}, kind {back.Kind}, SendInt {back.SendInt}, RFPwrMax {back.RFPwrMax}, channels on {string.Join(",", back.Channels.Select(c => c.ChNum + "=" + c.ChON))}");
Console.WriteLine($"Ch1 alarm1: On {al1.On}, Dir {al1.Dir}, IntVal {al1.IntVal}, Hyst {al1.Hyst}, Del {al1.Del}; Pt1000 ch1 probe {back.ExtPt1000ProbeCfgs[0].Probe}, cable {back.ExtPt1000ProbeCfgs[0].CableL} m / {back.ExtPt1000ProbeCfgs[0].CableS}");
// The lambda switches every channel off in conf itself and returns null to fit Func<object>;
// nothing below reuses conf.
Try("Encode with every channel off", () => { conf.Channels.ForEach(c => c.ChON = false); encDec.Encode(conf, image, null, true); return null; });

Console.WriteLine("== 8. Event log base");
var log = new ListEvtLog(new EvtLogSettings { Enabled = true, ErrorVerboseEnabled = true, DebugVerboseEnabled = false });
await log.LogAsync(LogTypeEnum.Info, "device 12345678 registered");
await log.LogAsync(LogTypeEnum.DebugVerbose, "not requested, not written");
await log.LogErrorAsync("Reading failed.", "Reader", "Read", new InvalidOperationException("timeout"));
// Written holds only the records that reached WriteLogAsync, so its count shows which of the three
// calls were kept.
Console.WriteLine($"LogRequested(DebugVerbose) = {log.LogRequested(LogTypeEnum.DebugVerbose)}; written {log.Written.Count}:");
// Newlines inside a record are replaced so each record prints on one indented line.
log.Written.ForEach(w => Console.WriteLine("  " + w.Replace(Environment.NewLine, " | ")));

Console.WriteLine("== 9. Small utilities");
Console.WriteLine($"ParseEnumOrThrow<DayOfWeek>(3) = {EnumHelper.ParseEnumOrThrow<DayOfWeek>(3)}, GetEnumNameOrDefault<DayOfWeek>(9) = {EnumHelper.GetEnumNameOrDefault<DayOfWeek>(9, "?")}");
Try("ParseEnumOrThrow<DayOfWeek>(9)", () => EnumHelper.ParseEnumOrThrow<DayOfWeek>(9));
using (new CultureScope(new CultureInfo("de-DE"), false))
    Console.WriteLine($"In de-DE scope: {1.5.ToString()}");
Console.WriteLine($"After scope: {1.5.ToString()}");
// Bytes 1, 2, 3 become "AQID" in a data URL, and the whole URL text is then Base64-encoded again
// as the input.
string dataUrl = Convert.ToBase64String(Encoding.ASCII.GetBytes("data:application/octet-stream;base64," + Convert.ToBase64String(new byte[] { 1, 2, 3 })));
Console.WriteLine($"Base64Helper.DecodeAsBytes -> {BitConverter.ToString(Base64Helper.DecodeAsBytes(dataUrl))}");
// Plain Base64 with no "data:" prefix, to show how the decoder handles a missing tag.
Try("Base64Helper.DecodeAsBytes(no tag)", () => Base64Helper.DecodeAsBytes(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
Console.WriteLine($"TextQuoter.QuoteText(say \"hi\") = {TextQuoter.QuoteText("say \"hi\"")}");
// The value is random, so this line differs from run to run.
Console.WriteLine($"NumericUtils.RandomNext(1, 7) = {NumericUtils.RandomNext(1, 7)}");
Console.WriteLine($"CultureInfoUtils.GetCultureInfoId(en, UTC) = {CultureInfoUtils.GetCultureInfoId("en", "UTC")}");

static void Try(string what, Func<object> call)
{
    // Any exception is caught here, including ones thrown while the result is formatted.
    try { Console.WriteLine($"{what} = {call()}"); }
    catch (Exception e) { Console.WriteLine($"{what} -> {e.GetType().Name}: {e.Message}"); }
}

/// <summary>Event log that keeps the written records in a list.</summary>
class ListEvtLog : EvtLogBase
{
    public readonly List<string> Written = new List<string>();

    public ListEvtLog(EvtLogSettings settings) : base(settings) { }

    protected override Task WriteLogAsync(LogTypeEnum logType, Dictionary<string, object> attribs)
    {
        // Each record is the log type followed by key=value pairs joined with "; "; Trim removes
        // leading and trailing whitespace of the joined text.
        Written.Add(logType + ": " + string.Join("; ", attribs.Select(a => a.Key + "=" + a.Value)).Trim());
        // The write is synchronous, so an already completed task is returned.
        return Task.CompletedTask;
    }
}
