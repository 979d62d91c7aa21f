/*
 * Sets a sideways speed on the blackboard that pushes the agent away from the closest target with
 * EnemyTag, then finishes at once. The search radius scales with the distance to the player. A
 * cross product decides which side the neighbour is on, and the push grows as the neighbour gets
 * closer. The damping velocity is kept in a field, so smoothing carries on across repeated
 * executions.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions {
    public class StandoffMoveLR : ActionTask {
        [BlackboardOnly]
        public BBParameter<float> RepelDistance;
        [BlackboardOnly]
        public BBParameter<float> RepelCoefficient;
        [BlackboardOnly]
        public BBParameter<float> DistanceToPlayer;
        
        public BBParameter<string> EnemyTag;
        [BlackboardOnly]
        public BBParameter<GameObject> SelfObject;
        [BlackboardOnly]
        public BBParameter<float> LRSpeed;
        public BBParameter<float> SpeedChangeSmoothTime;
        float _speedChangeVelocity = 0.0f;
        protected override string OnInit() {
            return null;
        }
        protected override void OnExecute() {
            // RepelDistance acts as a fraction of the distance to the player. For example, 0.5 at
            // 10 units gives a radius of 5.
            float actualRepelDistance = RepelDistance.value * DistanceToPlayer.value;
            GameObject enemy = Targeting.GetClosestTarget(EnemyTag.value, SelfObject.value.transform.position, actualRepelDistance, SelfObject.value, null);
            float idealLRSpeed = 0.0F;
            if(enemy != null) {
                Vector3 distance3d = enemy.transform.position - SelfObject.value.transform.position;
                Vector2 distance2d = new Vector2(distance3d.x, distance3d.z);
                // The distance is measured on the XZ plane, so differences in height do not weaken
                // the push.
                float distanceMagnitude = distance2d.magnitude;

                // In Unity's Y-up, left-handed space, a positive Y means the neighbour lies to the
                // right of forward.
                Vector3 cross = Vector3.Cross(SelfObject.value.transform.forward, distance3d);

                if(cross.y > 0) {
                    // This pushes left, harder when the neighbour is nearer. With a coefficient of
                    // 2 and the neighbour at 2 units inside a 5-unit radius, the speed is -2 * (1
                    // - 2/5) = -1.2.
                    idealLRSpeed = -RepelCoefficient.value * (1.0F - distanceMagnitude/actualRepelDistance);
                } else if(cross.y < 0) {
                    idealLRSpeed = RepelCoefficient.value * (1.0F - distanceMagnitude/actualRepelDistance);
                } else {
                    idealLRSpeed = 0.0F;
                }
            } else {
                idealLRSpeed = 0.0F;
            }
            // This eases from the previous speed toward the target. _speedChangeVelocity must keep
            // its value between calls for the easing to stay continuous.
            LRSpeed.value = Mathf.SmoothDamp(LRSpeed.value, idealLRSpeed, ref _speedChangeVelocity, SpeedChangeSmoothTime.value);
            EndAction(true);
        }
        protected override void OnUpdate() {
        }
        protected override void OnStop() {
        }
        protected override void OnPause() {
        }
    }
}
