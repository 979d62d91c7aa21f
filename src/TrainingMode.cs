/*
 * Lists the training modes: idle and three kinds of attack.
 */
using UnityEngine;

public enum TrainingMode {
    Idle, NormalAttack, HeavyAttack, JumpHeavyAttack   
}
