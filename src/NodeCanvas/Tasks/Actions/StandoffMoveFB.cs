/*
 * Turns how far the agent is from its ideal distance to the player into a forward/back speed on
 * the blackboard, between -2 and 2, and then finishes at once. When the agent is too far, the
 * speed is positive. When it is too close, the same curve is mirrored to give a negative speed.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    public class StandoffMoveFB : ActionTask {
        [BlackboardOnly]
        public BBParameter<float> IdealDistance;
        [BlackboardOnly]
        public BBParameter<float> DistanceToPlayer;
        [BlackboardOnly]
        public BBParameter<float> SwitchToRunGapToIdeal;
        [BlackboardOnly]
        public BBParameter<float> FBSpeed;
        [RangeAttribute(0.0f, .5f)]
        public BBParameter<float> SmoothRange;

        protected override void OnExecute() {
            // A positive value means the agent is farther than ideal. With a nonzero SmoothRange,
            // a gap of exactly zero falls into the else branch and gives a speed of 0 through the
            // first ramp.
            float estimateGapToIdeal = DistanceToPlayer.value - IdealDistance.value;
            if(estimateGapToIdeal > 0) {
                if(estimateGapToIdeal > SwitchToRunGapToIdeal.value) {
                    FBSpeed.value = 2.0f;
                    
                } else if(estimateGapToIdeal/SwitchToRunGapToIdeal.value < SmoothRange.value) {
                    // This ramp runs from 0 to 1. With a switch gap of 4 and a SmoothRange of
                    // 0.25, a gap of 0.5 gives a ratio of 0.125, so the speed is 0.125/0.25 = 0.5.
                    FBSpeed.value = estimateGapToIdeal/(SwitchToRunGapToIdeal.value * SmoothRange.value);
                } else if(estimateGapToIdeal/SwitchToRunGapToIdeal.value > (1.0F - SmoothRange.value)) {
                    // This ramp runs from 1 to 2. With the same values, a gap of 3.5 gives a ratio
                    // of 0.875, so the speed is 1 + (0.875 - 0.75)/0.25 = 1.5.
                    FBSpeed.value = 1.0F + ((estimateGapToIdeal/SwitchToRunGapToIdeal.value - (1.0F - SmoothRange.value))/SmoothRange.value);
                } else {
                    FBSpeed.value = 1.0f;
                }

            } else {
                if(-estimateGapToIdeal > SwitchToRunGapToIdeal.value) {
                    FBSpeed.value = -2.0f;
                   
                } else if(-estimateGapToIdeal/SwitchToRunGapToIdeal.value < SmoothRange.value) {
                    // This mirrors the rising ramp. The gap is negative here, so the result runs
                    // from 0 down to -1.
                    FBSpeed.value = estimateGapToIdeal/(SwitchToRunGapToIdeal.value * SmoothRange.value);
                } else if(-estimateGapToIdeal/SwitchToRunGapToIdeal.value > (1.0F-SmoothRange.value)) {
                     FBSpeed.value = -1.0F + ((estimateGapToIdeal/SwitchToRunGapToIdeal.value + (1.0F - SmoothRange.value))/SmoothRange.value);

                } else {
                    FBSpeed.value = -1.0f;
                }
            }

            EndAction(true);
        }
    }
}
