using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// 씬에 하나 있는 컴포넌트를 Instance로 꺼내 쓴다. 처음 물을 때 씬에서 찾고, 찾아 둔 것이 파괴되면
    /// (씬을 다시 만들면) 다시 찾는다.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }
}
