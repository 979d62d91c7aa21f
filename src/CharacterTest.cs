using UnityEngine;

public class CharacterTest : MonoBehaviour
{
    public Animator CharacterAnimator;
    public AnimationClip TargetAnimationClip;

    
    // For testing
    // Start is called before the first frame update
    void Start()
    {
        CharacterAnimator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only layer 0 is checked. normalizedTime goes past 1 once the state has played through a
        // full cycle.
        if (CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Atk2")) {
            Debug.Log(CharacterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        }
    }
}
