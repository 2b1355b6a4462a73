using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab instances by prefab name. GetItem hands out a kept instance or makes a new one;
/// Abandon releases an instance and keeps it for the next GetItem of that name.
/// </summary>
public static class BMPool
{
    private static readonly Dictionary<string, Stack<GameObject>> pool = new Dictionary<string, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, string> prefabNames = new Dictionary<GameObject, string>();
    private static readonly HashSet<GameObject> abandoned = new HashSet<GameObject>();
    private static Transform holder;

    public static GameObject GetItem(string name, Transform parent)
    {
        GameObject go = null;
        Stack<GameObject> stack;
        if (pool.TryGetValue(name, out stack))
        {
            // Instances destroyed with their scene compare equal to null and are skipped.
            while (go == null && stack.Count > 0)
            {
                go = stack.Pop();
            }
        }

        if (go == null)
        {
            GameObject prefab = Resources.Load<GameObject>(name);
            if (prefab == null)
            {
                Debug.LogError("BMPool: no prefab " + name);
                return null;
            }
            go = Object.Instantiate(prefab, parent);
            go.name = name;
            prefabNames[go] = name;
        }
        else
        {
            abandoned.Remove(go);
            go.transform.SetParent(parent, false);
            go.SetActive(true);
        }
        return go;
    }

    public static T GetItem<T>(string name, Transform parent) where T : Component
    {
        GameObject go = GetItem(name, parent);
        return go != null ? go.GetComponent<T>() : null;
    }

    public static void Abandon(GameObject go)
    {
        string name;
        if (go == null || abandoned.Contains(go) || !prefabNames.TryGetValue(go, out name))
        {
            return;
        }

        BMRecycler recycler = go.GetComponent<BMRecycler>();
        if (recycler != null)
        {
            recycler.Release();
        }

        if (holder == null)
        {
            holder = new GameObject("BMPool").transform;
        }
        go.SetActive(false);
        go.transform.SetParent(holder, false);

        if (!pool.ContainsKey(name))
        {
            pool[name] = new Stack<GameObject>();
        }
        pool[name].Push(go);
        abandoned.Add(go);
    }
}
