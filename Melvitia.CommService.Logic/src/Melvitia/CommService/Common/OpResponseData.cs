namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Result data of an operation (base of every *ResponseData).
    /// </summary>
    public class OpResponseData
    {
    }

    /// <summary>
    /// Response data of an operation that a successor operation may continue.
    /// </summary>
    public interface IOpChainAncestorResponseData
    {
    }
}
