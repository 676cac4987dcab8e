/*
 * Defines the multilogger command groups: four distinct values, plus three aliases of Standard.
 */
namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    #region Enums

    public enum MultiloggerProtocolCmdGroupEnum
    {
        Standard = 0, 
        StandardWriteCO2 = 1, 
        EraseDataMemory = 2, 
        QuickEraseWholeDataMemory = 3,
        /// <summary>
        /// These aliases all equal 0, so each compares equal to Standard.
        /// </summary>
        Std = Standard, MemReading = Standard, UNKNOWN = Standard
    }
    
    #endregion

}
