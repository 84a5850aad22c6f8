/*
 * Declares a delegate that reports progress for an identifier and later hands a success flag to a
 * callback.
 */
namespace GooglePlayGames
{
  using System;

  using GooglePlayGames;
  using GooglePlayGames.Native;
  using GooglePlayGames.Native.Cwrapper;
  using GooglePlayGames.BasicApi;
  using GooglePlayGames.Android;

  using GooglePlayGames.OurUtils;

  internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
