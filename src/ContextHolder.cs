using System;
using UnityEngine;

/// <summary>
/// 데이터 한 줄(row)에 플레이어 기록(record)을 붙인다. record는 필드가 아니라 속성이라 JsonUtility가
/// 레벨 파일에 쓰지 않는다. 처음 읽을 때 row의 고유키(key 필드)로 PlayerPrefs에서 불러오고,
/// SaveContext()로 저장한다. 키가 없는 row(에디터에서 만든 레벨)는 메모리에만 둔다.
/// </summary>
[Serializable]
public class ContextHolder<T> where T : class, new()
{
    [NonSerialized]
    T _record;

    public T record
    {
        get
        {
            if (_record == null)
            {
                var prefsKey = PrefsKey;
                if (prefsKey != null && PlayerPrefs.HasKey(prefsKey))
                    _record = JsonUtility.FromJson<T>(PlayerPrefs.GetString(prefsKey));
                if (_record == null)
                    _record = new T();
            }
            return _record;
        }
    }

    public void SaveContext()
    {
        var prefsKey = PrefsKey;
        if (prefsKey == null)
            return;

        PlayerPrefs.SetString(prefsKey, JsonUtility.ToJson(record));
        PlayerPrefs.Save();
    }

    string PrefsKey
    {
        get
        {
            var keyField = GetType().GetField("key");
            var key = keyField == null ? null : keyField.GetValue(this) as string;
            return string.IsNullOrEmpty(key) ? null : "CONTEXT_" + key;
        }
    }
}
