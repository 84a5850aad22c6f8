/*
 * Serializable inspector data for one notification series: a key prefix, a daily hour and minute,
 * a title and candidate description texts, exposed through read-only properties.
 */
using UnityEngine;

namespace Alpha {
[System.Serializable]
public class APLNMessageData {

    [SerializeField] private string _key;
    [SerializeField, Range(0, 23)] private int _hour;
    [SerializeField, Range(0, 59)] private int _minute;
    [SerializeField] private string _title;
    [SerializeField] private string[] _descriptions;

    public string Key { get { return _key; } }
    public int Hour { get { return _hour; } }
    public int Minute { get { return _minute; } }
    public string Title { get { return _title; } }
    public string[] Descriptions { get { return _descriptions; } }
}
}
