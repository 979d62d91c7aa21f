/*
 * Holds which training behaviour is selected, chosen through an integer index that maps one-to-one
 * onto the enum.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace

public class EnemyTrainingModeController : MonoBehaviour
{
    public enum TrainingMode
    {
        Idle,
        AngerTest,
        NormalAttack,
        HeavyAttack,
        JumpHeavyAttack
    }

    public TrainingMode CurrentMode;

    /// <summary>
    /// Values 0 to 4 map to Idle through JumpHeavyAttack in declaration order; any other value
    /// leaves CurrentMode as it was, so 7 keeps the previous mode.
    /// </summary>
    public void SetModeByValue(int value)
    {
        switch (value)
        {
            default:
                break;
            case 0:
                CurrentMode = TrainingMode.Idle;
                break;
            case 1:
                CurrentMode = TrainingMode.AngerTest;
                break;
            case 2:
                CurrentMode = TrainingMode.NormalAttack;
                break;
            case 3:
                CurrentMode = TrainingMode.HeavyAttack;
                break;
            case 4:
                CurrentMode = TrainingMode.JumpHeavyAttack;
                break;
        }
    }
}
