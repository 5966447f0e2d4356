/*
 * Hides one life icon per fall or hit. On game over it fades a canvas group to opaque and then
 * loads the credits scene. Fades share one coroutine slot, so starting a new fade stops the
 * running one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HudManager : MonoBehaviour
{
    [Header("HUD Player Lives")]
    [SerializeField] private List<GameObject> goLives;

    [Header("HUD Fade Settings")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float duration = 1.5f;

    private Coroutine fadeRoutine;

    void Awake()
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();

        // Starts clear so the scene is visible; fading to 1 covers it.
        canvasGroup.alpha = 0f;
    }

    void OnEnable()
    {
        GameEvents.OnFallingIntoTheHole += HandleHitPlayer;
        GameEvents.OnHitPlayer += HandleHitPlayer;
        GameEvents.OnGameOver += FadeToBlack;
    }
    void OnDisable()
    {
        GameEvents.OnFallingIntoTheHole -= HandleHitPlayer;
        GameEvents.OnHitPlayer -= HandleHitPlayer;
        GameEvents.OnGameOver -= FadeToBlack;
    }
    private void HandleHitPlayer()
    {
        // Further losses do nothing once every icon is gone.
        if (goLives.Count == 0) return;

        // Takes icons from the end of the list, so with 4 icons the first loss hides the fourth.
        GameObject pLive = goLives[goLives.Count - 1];
        goLives.RemoveAt(goLives.Count - 1);
       
        pLive.SetActive(false);
    }

    public void FadeToBlack()
    {
        StartFade(1f);
    }

    public void FadeFromBlack()
    {
        StartFade(0f);
    }

    private void StartFade(float targetAlpha)
    {
        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);

        fadeRoutine = StartCoroutine(FadeRoutine(targetAlpha));
    }

    private IEnumerator FadeRoutine(float target)
    {
        float start = canvasGroup.alpha;
        float time = 0f;

        while (time < duration)
        {
            // Moves linearly from the current alpha; e.g. 0 to 1 over 1.5 s gives 0.5 at 0.75 s.
            canvasGroup.alpha = Mathf.Lerp(start, target, time / duration);
            time += Time.deltaTime;
            yield return null;
        }

        canvasGroup.alpha = target;
        fadeRoutine = null;

        // Runs after every completed fade, including FadeFromBlack; a fade that was stopped never
        // reaches this line.
        SceneManager.LoadScene("CreditScene");
    }
}
