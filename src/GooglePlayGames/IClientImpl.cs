/*
 * Internal platform hook for Play Games. It builds the platform configuration and token clients,
 * fetches player stats through a native API client pointer, and sets where popups appear.
 */
namespace GooglePlayGames
{
  using System;
  using Android;
  using GooglePlayGames;
  using GooglePlayGames.BasicApi;
  using GooglePlayGames.Native.PInvoke;

  internal interface IClientImpl
  {
    PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

    TokenClient CreateTokenClient(bool reset);

    /// <summary>
    /// The callback receives a status code together with the fetched stats.
    /// </summary>
    void GetPlayerStats(
        IntPtr apiClientPtr,
        Action<CommonStatusCodes, PlayerStats> callback);

    void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
  }
}
