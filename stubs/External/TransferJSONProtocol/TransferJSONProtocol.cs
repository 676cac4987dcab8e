// Stand-in for TransferJSONProtocolLibrary (the JSON configuration transfer protocol library): the TransferJSONProtocol class that CalleLia's ConfigurationTransferVM carries; no caller reads a member.
namespace TransferJSONProtocolLibrary
{
    public class TransferJSONProtocol
    {
    }
}
