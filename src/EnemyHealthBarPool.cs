/*
 * Pools enemy health bar objects: Awake builds the pool, creation instantiates the prefab under
 * this object, and Get and Release only toggle the object active or inactive.
 */
using UnityEngine;
using UnityEngine.Pool;

public class EnemyHealthBarPool : SingletonBehaviour<EnemyHealthBarPool>
{
    public GameObject EnemyHealthBarPrefab;
    public ObjectPool<GameObject> Pool;

    public override void Awake()
    {
        base.Awake();
        // With collection check on, releasing a bar twice throws; bars beyond a maximum of 100
        // kept ones are destroyed on release.
        Pool = new ObjectPool<GameObject>(CreateObject, ActionOnGet, ActionOnRelease, ActionOnDestroy, true, 1, 100);
    }

    private GameObject CreateObject()
    {
        return Instantiate(EnemyHealthBarPrefab, transform);
    }

    private void ActionOnGet(GameObject obj)
    {
        obj.SetActive(true);
    }

    private void ActionOnRelease(GameObject obj)
    {
        obj.SetActive(false);
    }

    private void ActionOnDestroy(GameObject obj)
    {
        Destroy(obj);
    }
}
