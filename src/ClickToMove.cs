/*
 * Sends this object's NavMeshAgent to the point a left click hits, found by a raycast from the
 * main camera; clicks that hit nothing are ignored.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class ClickToMove : MonoBehaviour
{
    NavMeshAgent navAgent;

    void Awake() {
        navAgent = GetComponent<NavMeshAgent>();
    }

    void Update() {
        if(Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if(Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity)) {
                navAgent.SetDestination(hit.point);
            }
        }
    }
}
