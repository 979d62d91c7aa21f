/*
 * Pools damage indicator objects made from the prefab under this transform. Get activates an
 * object and Release deactivates it. The pool checks for double release, starts with room for 1
 * and keeps at most 100 idle objects; released objects past that are destroyed. Pool stays null
 * until Start runs.
 */
using UnityEngine;
using UnityEngine.Pool;    // object pool


public class DamageIndicatorPool : SingletonBehaviour<DamageIndicatorPool>
{
    public GameObject DamageIndicatorPrefab;

    public ObjectPool<GameObject> Pool;

    void Start()
    {
        Pool = new ObjectPool<GameObject>(CreateObject,
                                            ActionOnGet,
                                            ActionOnRelease,
                                            ActionOnDestroy,
                                            true, 1, 100);
    }

    private GameObject CreateObject() {
        return Instantiate(DamageIndicatorPrefab, transform);
    }

    private void ActionOnGet(GameObject obj) {
        obj.SetActive(true);
    }

    private void ActionOnRelease(GameObject obj) {
        obj.SetActive(false);
    }

    private void ActionOnDestroy(GameObject obj) {
        Destroy(obj);
    }
}
