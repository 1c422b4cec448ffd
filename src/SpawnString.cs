using System.Collections.Generic;
using UnityEngine;

public enum SpawnStringType
{
    TileRow,
    LongTileSoundSpot,
    ClickBonusTileEffect,
}

/// <summary>
/// Pool of the objects the game spawns often; the prefab of each type is loaded from Resources
/// under the type's name.
/// </summary>
public static class SpawnString
{
    private static readonly Dictionary<SpawnStringType, List<GameObject>> despawned = new Dictionary<SpawnStringType, List<GameObject>>();
    private static readonly Dictionary<GameObject, SpawnStringType> spawnedTypes = new Dictionary<GameObject, SpawnStringType>();

    public static GameObject Spawn(SpawnStringType type)
    {
        List<GameObject> pool = GetPool(type);
        // A despawned copy can be gone since, destroyed with the scene it was left in.
        pool.RemoveAll(go => go == null);

        GameObject obj;
        if (pool.Count > 0)
        {
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            obj = Object.Instantiate(Resources.Load<GameObject>(type.ToString()));
            spawnedTypes[obj] = type;
        }

        obj.SetActive(true);
        return obj;
    }

    public static void Despawn(GameObject obj)
    {
        obj.SendMessage("OnDespawned");
        obj.SetActive(false);
        obj.transform.SetParent(null);
        GetPool(spawnedTypes[obj]).Add(obj);
    }

    private static List<GameObject> GetPool(SpawnStringType type)
    {
        if (!despawned.ContainsKey(type))
            despawned[type] = new List<GameObject>();
        return despawned[type];
    }
}
