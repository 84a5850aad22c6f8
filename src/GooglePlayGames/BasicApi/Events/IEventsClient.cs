namespace GooglePlayGames.BasicApi.Events
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Interface for the Events API. Event instrumentation helps you generate reports in the
  /// Google Play Developer console that show you how often certain events happen in your game,
  /// such as the number of times a player encounters a particular enemy or finds a specific item.
  /// <para>
  /// You should add instrumentation where it makes sense for your game. For example, each time
  /// the player battles a particular boss, you might want to call increment on the boss's event.
  /// To do that, you will need to have created an event in the Google Play Developer console
  /// that is associated with the specified boss.
  /// </para>
  /// <para>
  /// Events are calculated using the following strategy in order to minimize network traffic
  /// and preserve a user's battery.
  /// <br>&nbsp;</br>
  /// <br>&nbsp;</br>
  /// When your game first runs, it calls getEvents to initialize the object, and that triggers
  /// a network load to grab the latest from the cloud.
  /// </para>
  /// <para>
  /// After your game calls load, it can call Increment any number of times, and these
  /// calls go to local memory only. No network traffic occurs while your game is calling increment.
  /// This means that calls to increment not only are fast, but also don't use the
  /// player's battery.
  /// </para>
  /// <para>
  /// The next time your game calls load, the Games client first uploads all accumulated increments
  /// since the last upload to the cloud, and then downloads the latest values.
  /// <br>&nbsp;</br>
  /// <br>&nbsp;</br>
  /// So it's possible that there might be a significant difference between the numbers in the
  /// cache and those stored in the cloud. That said, it's very unlikely that this would happen in
  /// a real scenario because users can't manipulate these numbers since they live in local memory.
  /// </para>
  /// <para>
  /// The Google Play Games client handles the event update at three different times:
  /// <br><b>1.</b> When your game first loads and calls getEvents.
  /// <br><b>2.</b> When your game calls load.
  /// <br><b>3.</b> On a periodic basis - the default time is 1 hour, but you can use
  /// <code>GooglePlayGamesClientConfiguration.Builder.SetUpdatePeriodMilliseconds()</code> to set a different value.
  /// <br>&nbsp;</br>
  /// </para>
  /// </summary>
  public interface IEventsClient
  {
    /// <summary>
    /// Retrieve a list of all events, which you can display to the user or use to calculate
    /// your game score.
    /// </summary>
    /// <param name="callback">Callback to invoke when the request completes.</param>
    /// <param name="source">Data source.</param>
    void FetchAllEvents(DataSource source,
                       Action<ResponseStatus, List<IEvent>> callback);

    /// <summary>
    /// Fetch an event by its unique ID. You do not need to call
    /// <code>FetchAllEvents</code> first.
    /// </summary>
    /// <param name="callback">Callback to invoke when the request completes.</param>
    /// <param name="eventId">Event identifier.  This is the app-specific string that you got
    /// from the Google Play Developer console.</param>
    /// <param name="source">Data source.</param>
    void FetchEvent(DataSource source, string eventId,
                       Action<ResponseStatus, IEvent> callback);

    /// <summary>
    /// Increments the specified event with the number of steps.  This does not cause a network
    /// call, rather data is cached locally.  Events are sent to the server automatically when
    /// <see href="IGooglePlayGames" /> control bar initializes (e.g. on a call to Activate).
    /// </summary>
    /// <param name="eventId">The identifier of the event.</param>
    /// <param name="stepsToIncrement">The number of steps to increment by.</param>
    void IncrementEvent(string eventId, uint stepsToIncrement);
  }
}
