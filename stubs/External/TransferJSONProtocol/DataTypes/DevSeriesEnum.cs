// Stand-in for TransferJSONProtocolLibrary.DataTypes (the JSON configuration transfer protocol library): DevSeriesEnum, whose values are the SQL serie ids (CalleLia SerieConvert casts them).
namespace TransferJSONProtocolLibrary.DataTypes
{
    public enum DevSeriesEnum : byte
    {
        Unknown = 0,
        Sigfox = 1,
        ULogger = 2,
        WifiSensor = 3,
        WebSensor = 4,
        MS = 5,
        LoraSensor = 6
    }
}
