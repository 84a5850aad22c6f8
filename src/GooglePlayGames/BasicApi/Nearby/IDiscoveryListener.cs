namespace GooglePlayGames.BasicApi.Nearby
{
  /// <summary>
  /// Interface to implement when listening for discovered endpoints.
  /// </summary>
  public interface IDiscoveryListener
  {
    /// <summary>
    /// Called when an advertising nearby client has been found. When this is received, consider
    /// calling SendConnectionRequest to initiate a connection.
    /// </summary>
    /// <param name="discoveredEndpoint">Discovered endpoint.</param>
    void OnEndpointFound(EndpointDetails discoveredEndpoint);

    /// <summary>
    /// Called when a connected advertising endpoint has been lost.
    /// </summary>
    /// <param name="lostEndpointId">Lost endpoint id.</param>
    void OnEndpointLost(string lostEndpointId);
  }
}
