/*
 * Singleton holding inspector-assigned prefab references for pieces, blocks and bombs.
 */
using UnityEngine;

public class PrefabHandler : GenericSingletonMonoBehaviour<PrefabHandler>
{
    public GameObject piecePrefab;
    public GameObject blockPrefab;
    public GameObject bombPrefab;
}
