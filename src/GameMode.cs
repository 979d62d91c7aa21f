/*
 * Handles pause and game end. Pausing frees the cursor, sets time scale to 0 and shows the menu,
 * while resuming locks the cursor, restores time scale 1 and hides it. After GameEnd the _end flag
 * blocks every resume, leaving the menu up with its resume button hidden.
 */
using System.Collections;
using UnityEngine;

public class GameMode : MonoBehaviour
{
    public bool PauseOnStart;
    [SerializeField] private GameObject PauseMenu;
    [SerializeField] private GameObject ResumeButton;

    private bool _pause;
    private bool _end;

    private void Start()
    {
        Resume();
        if (PauseOnStart)
        {
            // WaitForSeconds counts scaled time, which works here because Resume just set the time
            // scale to 1.
            StartCoroutine(PauseAfterSeconds(0.2f));
        }
    }

    private IEnumerator PauseAfterSeconds(float delay)
    {
        yield return new WaitForSeconds(delay);
        Pause();
    }

    private void Pause()
    {
        _pause = true;

        // Set mouse
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Pause time scale
        Time.timeScale = 0f;

        // Show pause menu
        PauseMenu.SetActive(_pause);
    }

    private void Resume()
    {
        // Once the game has ended this is ignored, so TriggerPause can no longer unpause.
        if (!_end)
        {
            _pause = false;

            // Set mouse back
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            // Resume time scale
            Time.timeScale = 1f;

            // Hide pause menu
            PauseMenu.SetActive(_pause);
        }
    }

    public void TriggerPause()
    {
        if (!_pause)
        {
            Pause();
        }
        else
        {
            Resume();
        }
    }

    public void GameEnd()
    {
        _end = true;
        Pause();
        // Resuming is blocked after the end, so the button is hidden.
        ResumeButton.SetActive(false);
    }

    public void ResumeButtonPressed()
    {
        Resume();
    }
}
