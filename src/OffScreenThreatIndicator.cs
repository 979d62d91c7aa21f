/*
 * Rotates an off-screen arrow toward a target on the horizontal plane and swaps its look between
 * standoff and attack.
 */
using UnityEngine;

public class OffScreenThreatIndicator : MonoBehaviour
{
    public Material StandOffMaterial;
    public Material AttackMaterial;
    public MeshRenderer TheMeshRenderer;
    
    public void UpdateLookAt(Transform target)
    {
        var targetAvoidJump = target.position;
        // Using the arrow's own height makes LookAt turn it only around the vertical axis.
        targetAvoidJump.y = transform.position.y;
        
        transform.LookAt(targetAvoidJump); 
    }

    public void UpdateState(bool attack)
    {
        if (attack)
        {
            TheMeshRenderer.materials[0].CopyPropertiesFromMaterial(AttackMaterial);    
        }
        else
        {
            TheMeshRenderer.materials[0].CopyPropertiesFromMaterial(StandOffMaterial); 
        }
    }
}
