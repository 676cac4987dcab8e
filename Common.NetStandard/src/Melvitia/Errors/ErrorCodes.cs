/*
 * Lists error conditions as an enum whose members all carry explicit values from 0 to 23, so each
 * numeric code stays fixed regardless of member order.
 */
namespace Melvitia.Errors
{
    public enum ErrorCodes 
    {
        IncompletePage=0, 
        EmptyPage=1, 
        NoHeaderPage=2, 
        InvalidInput=3, 
        ConflictingZChann=4, 
        TooManySameTimes=5, 
        CutBinaryRecord = 6, //Analogue and Binary
        CutAnalogRecord = 7, 
        CutAnalogValues = 8, 
        CutMuteRecord = 9, 
        InvalidMark = 10, 
        EndOfPageExpected = 11, 
        RawInfoDataNull = 12, 
        RawInfoDataInvalidLenght = 13, 
        RawDataNull = 14,  
        RawConfigNull=15,  
        RawConfigInvalidLenght=16,  
        /// <summary>
        /// Members with the RSLib_ prefix form a separate group, with values 17 to 23.
        /// </summary>
        RSLib_RawRecInfoNotSet=17, 
        RSLib_RecInfoBlockInvalidLength =18, 
        RSLib_RecInfoBlockUnexpectedError=19, 
        RSLib_DecodeConfigurationError=20, 
        RSLib_DecodeRecordError=21, 
        RSLib_GetDecodedRecordError=22, 
        RSLib_EncodeConfigurationError=23
    }
}
