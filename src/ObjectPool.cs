using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out objects of each type, reusing one that went inactive before cloning a new one.
/// </summary>
public class ObjectPool : MonoBehaviour {
  public enum PoolableObjectType { EnemyFighter, MineDropper, MotherShip, Bonus, Asteroid, Turret }

  public static ObjectPool instance;

  // One prefab per type, in the order of PoolableObjectType.
  public GameObject[] Prefabs;

  private readonly Dictionary<PoolableObjectType, List<GameObject>> _objects = new Dictionary<PoolableObjectType, List<GameObject>>();

  private void Awake() {
    instance = this;
  }

  public GameObject GetObjectForType(PoolableObjectType type, Vector3 position, Quaternion rotation) {
    List<GameObject> objects;
    if (!_objects.TryGetValue(type, out objects))
      _objects[type] = objects = new List<GameObject>();

    var pooled = objects.Find(o => !o.activeSelf);
    if (pooled == null) {
      pooled = (GameObject)Instantiate(Prefabs[(int)type], position, rotation);
      objects.Add(pooled);
    } else {
      pooled.transform.position = position;
      pooled.transform.rotation = rotation;
      pooled.SetActive(true);
    }
    return pooled;
  }
}
