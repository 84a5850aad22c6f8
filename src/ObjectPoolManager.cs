/*
 * Pools instances of the prefabs listed in objects, keyed by prefab name. GetObject reuses the
 * first inactive instance of a name or instantiates a new one. Release only deactivates, so
 * instances stay in the pool for good and being inactive means being free.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolManager : Alpha.Singleton<ObjectPoolManager>
{
    [SerializeField]
    private GameObject[] objects;

    Dictionary<string, GameObject> dicObjects = new Dictionary<string, GameObject>();

    Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Prefab names must be unique, because Dictionary.Add throws on a duplicate.
    /// </summary>
    void Awake()
    {
        for(int i = 0; i < objects.Length; i++)
        {
            dicObjects.Add(objects[i].name, objects[i]);
        }
    }


    /// <summary>
    /// Callers must use a name that appears in objects; any other name logs an error and yields
    /// null.
    /// </summary>
    GameObject NewObject(string name)
    {
        if(dicObjects.ContainsKey(name) == false)
        {
            Debug.LogError("No has item : " + name);
            return null;
        }

        var obj = GameObject.Instantiate(dicObjects[name]);

        if(pool.ContainsKey(name))
        {
            pool[name].Add(obj);
        }
        else
        {
            pool.Add(name, new List<GameObject>() { obj });
        }

        return obj;
    }

    public GameObject GetObject(string name)
    {
        GameObject retValue = null;

        if(pool.ContainsKey(name))
        {
            for(int i = 0; i < pool[name].Count; i++)
            {
                if(pool[name][i].activeSelf == false)
                {
                    retValue = pool[name][i];
                    break;
                }
            }
        }

        if(retValue == null)
        {
            retValue = NewObject(name);
        }

        retValue.SetActive(true);

        return retValue;
    }

    public T GetObject<T>(string name) where T : class
    {
        GameObject go = GetObject(name);

        T t = go.GetComponent<T>();

        // When the component is missing, null is returned but the object stays active from
        // GetObject.
        if(t == null)
        {
            Debug.LogError(name + " Component is NULL!");
            return null;
        }

        return t;
    }

    public void Release(GameObject gameObject)
    {
        gameObject.SetActive(false);
    }
}
