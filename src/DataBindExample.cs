/*
 * Shows NodeCanvas data binding. myFloat logs each value it is given, and WaitAction returns
 * Running on each call until the elapsed time reaches waitTime. It then returns Success and resets
 * the timer.
 */
using UnityEngine;
using NodeCanvas.Framework;


public class DataBindExample : MonoBehaviour
{
    [SerializeField]
    private float _myFloat;

    private float timer;

    public float myFloat {
        get {
            return _myFloat;
        }
        set {
            _myFloat = value;
            Debug.Log("Property value set to: " + value);
        }
    }

    public Status WaitAction(float waitTime) {
        if (timer >= waitTime) {
            timer = 0;
            return Status.Success;
        }
        else {
            timer += Time.deltaTime;
            return Status.Running;
        }
    }
}
