/*
 * Places a credits panel one screen height below its anchor and waits secondsToEnableExit before
 * doing anything else. After that, each frame either leaves for the Intro scene on any keyboard
 * key or gamepad button press, or scrolls the panel up and leaves once it passes one screen
 * height.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;

public class CreditsController : MonoBehaviour
{
    [Header("ExitSettings")]
    [SerializeField] private float secondsToEnableExit = 5f;

    [Header("Scroll Settings")]
    [SerializeField] private RectTransform creditsTransform;
    [SerializeField] private float scrollSpeed = 50f;

    private bool canExit = false;

    void Start()
    {
        Vector2 startPos = creditsTransform.anchoredPosition;
        // With a screen height of 1080 the panel moves from -1080 to +1080, which takes 2160 / 50
        // = 43.2 s at the default speed.
        startPos.y = -Screen.height; 
        creditsTransform.anchoredPosition = startPos;

        StartCoroutine(EnableExitAfterDelay(secondsToEnableExit));
    }

    void Update()
    {
        // Both the input checks and the scrolling wait for the delay, so the panel stays still
        // until then.
        if (!canExit) return;

        if (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame)
        {
            ExitCredits();
            return;
        }

        if (Gamepad.current != null && AnyGamepadButtonPressed())
        {
            ExitCredits();
            return;
        }

        MoveCredits();
    }

    private void MoveCredits()
    {
        creditsTransform.anchoredPosition += Vector2.up * scrollSpeed * Time.deltaTime;

        if (creditsTransform.anchoredPosition.y >= Screen.height)
        {
            ExitCredits();
        }
    }

    private bool AnyGamepadButtonPressed()
    {
        // Scans every control of the current gamepad; any ButtonControl pressed this frame counts
        // as a press.
        foreach (var control in Gamepad.current.allControls)
        {
            if (control is ButtonControl button && button.wasPressedThisFrame)
            {
                return true;
            }
        }
        return false;
    }

    private void ExitCredits()
    {
        SceneManager.LoadScene("Intro");
    }

    private IEnumerator EnableExitAfterDelay(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        canExit = true;
    }
}
