namespace GooglePlayGames.BasicApi
{
  /// <summary>
  /// Where the data is meant to be loaded from.
  /// </summary>
  /// <remarks>
  /// Practically, this controls whether or not the call will block for any network I/O.
  /// </remarks>
  public enum DataSource
  {
    /// <summary>
    /// Load the data from cache if present, otherwise, go to the network.
    /// </summary>
    ReadCacheOrNetwork = 0,

    /// <summary>
    /// Force a reload over then network.  This will cause a call to this function
    /// to block while potentially expensive and/or high-latency network I/O occurs.  This
    /// is best used in cases where it is worth forcing an update of the cache.
    /// </summary>
    ReadNetworkOnly = 1
  }

  /// <summary>
  /// Where popups are placed on the screen.
  /// </summary>
  public enum Gravity
  {
    /// <summary>
    /// Values are Android Gravity constants; a vertical and a horizontal value combine by OR, e.g.
    /// TOP | CENTER_HORIZONTAL = 49.
    /// </summary>
    TOP = 48,
    BOTTOM = 80,
    LEFT = 3,
    RIGHT = 5,
    CENTER_HORIZONTAL = 1
  }

  /// <summary>
  /// Leaderboard collection bit mask.
  /// </summary>
  public enum LeaderboardCollection
  {
    /// <summary>
    /// Leaderboard collection: public. This collection contains leaderboards that were visible to
    /// players prior to Google Play games services
    /// version 2.0. Public leaderboards only support global rankings (no support for friends'
    /// rankings).
    /// </summary>
    Public = 1,

    /// <summary>
    /// Leaderboard collection: social. This collection contains leaderboards that were visible only
    /// to friends of a player prior to Google Play games services version 2.0. All social
    /// leaderboards support rankings for friends.
    /// </summary>
    Social = 2
  }

  /// <summary>
  /// Leaderboard start.
  /// </summary>
  public enum LeaderboardStart
  {
    /// <summary>
    /// Start the listing from the top scores.
    /// </summary>
    TopScores = 1,

    /// <summary>
    /// Start the listing centered on the player's score.
    /// </summary>
    PlayerCentered = 2,
  }

  /// <summary>
  /// Time span of a leaderboard.
  /// </summary>
  public enum LeaderboardTimeSpan
  {
    /// <summary>
    /// Numbering starts at 1, so default(LeaderboardTimeSpan) is 0 and names no span.
    /// </summary>
    Daily = 1,
    Weekly = 2,
    AllTime = 3
  }

  /// <summary>
  /// Video capture mode.
  /// </summary>
  public enum VideoCaptureMode
  {
    /// <summary>
    /// Unknown is -1, leaving File as 0, so default(VideoCaptureMode) is File, not Unknown.
    /// </summary>
    Unknown = -1,
    File = 0,
    Stream = 1
  }

  /// <summary>
  /// State of the video capture overlay.
  /// </summary>
  public enum VideoCaptureOverlayState
  {
    /// <summary>
    /// No member is 0, so default(VideoCaptureOverlayState) is neither Unknown nor any real state.
    /// </summary>
    Unknown = -1,
    Shown = 1,
    Started = 2,
    Stopped = 3,
    Dismissed = 4
  }

  /// <summary>
  /// Video quality level.
  /// </summary>
  public enum VideoQualityLevel
  {
    /// <summary>
    /// Levels ascend from SD = 0, so they can be compared numerically; the default is SD.
    /// </summary>
    Unknown = -1,
    SD = 0,
    HD = 1,
    XHD = 2,
    FullHD = 3
  }
}
