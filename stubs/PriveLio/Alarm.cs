// Stand-in for the publisher SDK's local notifications (PriveLio.Alarm; the device's notification
// service is not here): it keeps what is scheduled and prints each change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public static class Alarm
    {
        public class Entry
        {
            public string key;
            public string title;
            public string text;
            public DateTime time;
        }

        static readonly List<Entry> scheduled = new List<Entry>();

        /// <summary>What is scheduled now, in the order registered.</summary>
        public static IReadOnlyList<Entry> Scheduled
        {
            get { return scheduled; }
        }

        static Alarm()
        {
            Host.Resetting += () => scheduled.Clear();
        }

        /// <summary>Schedules a notification; the same key replaces the earlier one.</summary>
        public static void Register(string key, string title, string text, DateTime time, bool sound)
        {
            scheduled.RemoveAll(e => e.key == key);
            scheduled.Add(new Entry { key = key, title = title, text = text, time = time });
            Debug.Log(string.Format("[Alarm] registered {0} at {1:yyyy-MM-dd HH:mm}: {2} - {3}", key, time, title, text.Replace("\n", "\\n")));
        }

        public static void AllUnregister()
        {
            Debug.Log(string.Format("[Alarm] all unregistered ({0})", scheduled.Count));
            scheduled.Clear();
        }
    }
}
