/*
 * Event types for APLNManager: one carries a key, title, text and fire time, and the other has no
 * arguments.
 */
using UnityEngine.Events;
using System;

namespace Alpha {

public class APLNRegistEvent : UnityEvent<string, string, string, DateTime> {}
public class APLNUnregistEvent : UnityEvent {}
}
