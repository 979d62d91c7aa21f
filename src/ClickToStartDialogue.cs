/*
 * Hides this object when it is clicked and starts the dialogue tree. It shows the object again
 * when the dialogue ends, whether or not it succeeded.
 */
using UnityEngine;
using NodeCanvas.DialogueTrees;

public class ClickToStartDialogue : MonoBehaviour
{
    public DialogueTreeController dialogueController;

    private void OnMouseDown() {
        gameObject.SetActive(false);
        dialogueController.StartDialogue(OnDialogueEnd);
    }

    private void OnDialogueEnd(bool success) {
        gameObject.SetActive(true);
    }
}
