namespace Melvitia.CommunicationLibrary.Protocols {
  /// <summary>
  /// One subclass per protocol; a subclass may reject a direction outright, as
  /// XPortFlashPacketBuilder does for ParsePacket.
  /// </summary>
  public abstract class PacketBuilder {

    /// <summary>
    /// vola packetBuilder pro packet ktery dostal od communicationLayer
    /// </summary>
    /// <param name="packet">paket definovany protokolem</param>
    public abstract PacketBuilderResultEnum ParsePacket(Packet packet);

    /// <summary>
    /// Packet builder komplet pro packet vklada chybejici veci do paketu podle ramce protokolu 
    /// a meni promene v paketu na data
    /// </summary>
    /// <param name="packet">paket definovany protokolem</param>
    public abstract PacketBuilderResultEnum BuildPacket(Packet packet);

  }

} // End namespace
