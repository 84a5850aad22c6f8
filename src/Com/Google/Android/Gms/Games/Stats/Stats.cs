namespace Com.Google.Android.Gms.Games.Stats
{
    using Com.Google.Android.Gms.Common.Api;
    using UnityEngine;

    /// <summary>
    /// Stats.
    /// </summary>
    public interface Stats
    {
        /// <summary>
        /// Loads the player stats.
        /// </summary>
        /// <returns>The player stats.</returns>
        /// <param name="arg_GoogleApiClient_1">ArgGoogleApiClient1.</param>
        /// <param name="arg_bool_2">If set to <c>true</c> arg bool 2.</param>
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }

    /// <summary>
    /// Stats_ load player stats result.
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : Result
    {
        /// <summary>
        /// Gets the Player stats.
        /// </summary>
        /// <returns>The Player stats.</returns>
        Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats();
    }
}
