/*
 * Each Awake sets the shared static Instance to itself, so the last component awakened wins.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    public static T Instance { get; private set; }

    public virtual void Awake()
    {
        Instance = (T)this;
    }
}
