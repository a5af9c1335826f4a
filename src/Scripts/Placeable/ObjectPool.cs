using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the pieces, blocks and bombs on screen for reuse: 0 a piece, 1 a block, 2 a bomb (PrefabHandler's prefabs).
/// An object is free again once it is inactive under objectPooler.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool current;

    public Transform objectPooler;

    private readonly Dictionary<int, List<GameObject>> pooledObjects = new Dictionary<int, List<GameObject>>();

    private void Awake()
    {
        current = this;
        if (objectPooler == null)
        {
            objectPooler = transform;
        }
    }

    public GameObject GetPooledObject(int index)
    {
        List<GameObject> list;
        if (!pooledObjects.TryGetValue(index, out list))
        {
            list = new List<GameObject>();
            pooledObjects[index] = list;
        }
        GameObject free = list.Find(item => item != null && !item.activeSelf && item.transform.parent == objectPooler);
        if (free != null)
        {
            return free;
        }
        GameObject created = Instantiate(GetPrefab(index), objectPooler);
        created.SetActive(false);
        list.Add(created);
        return created;
    }

    private GameObject GetPrefab(int index)
    {
        PrefabHandler prefabs = GenericSingletonMonoBehaviour<PrefabHandler>.Instance;
        switch (index)
        {
            case 0:
                return prefabs.piecePrefab;
            case 1:
                return prefabs.blockPrefab;
            default:
                return prefabs.bombPrefab;
        }
    }
}
