/*
 * Visibility states of a Play Games event, numbered from one rather than zero.
 */
using UnityEngine;

namespace GooglePlayGames.BasicApi.Events
{
  public enum EventVisibility
  {
    Hidden = 1,
    Revealed = 2,
  }
}
