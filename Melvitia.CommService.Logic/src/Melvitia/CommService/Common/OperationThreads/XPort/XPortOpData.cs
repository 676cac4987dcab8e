using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommService.Common.OperationThreads.XPort
{
    public class XPortReadConfRequestData : OpRequestData
    {
        public AreaEnum Area { get; set; }
    }

    public class XPortReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// Content of the area as the flash protocol returns it.
        /// </summary>
        public byte[] Data { get; set; }
    }

    public class XPortWriteConfRequestData : OpRequestData
    {
        public AreaEnum Area { get; set; }

        /// <summary>
        /// The setter keeps the caller's array, not a copy, so later changes to that array show in
        /// the request.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Reset the XPort after the write.
        /// </summary>
        public bool ResetRequested { get; set; }
    }
}
