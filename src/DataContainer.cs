using UnityEngine;

/// <summary>
/// 게임 데이터(T)를 담는 컨테이너. 데이터 세트(postfix, "A"/"B")를 먼저 정한 뒤 Data를 처음 읽을 때
/// new T()로 불러온다. postfix가 바뀌거나 호스트가 리셋하면 다시 불러온다.
/// </summary>
public class DataContainer<T> : MonoBehaviour where T : class, new()
{
    static string _postfix;
    static T _data;

    static DataContainer()
    {
        Host.Resetting += () => { _postfix = null; _data = null; };
    }

    public static void SetPostfix(string postfix)
    {
        if (_postfix != postfix) _data = null;
        _postfix = postfix;
    }

    public static string GetPostfix()
    {
        return _postfix;
    }

    public static T Data
    {
        get
        {
            if (_data == null) _data = new T();
            return _data;
        }
    }
}
