/*
 * On start, slides the mask object up by moveMaskDistance over moveMaskDuration seconds, then
 * fades its sprite to transparent. Separately, callers can turn the NPC to face a target along the
 * x axis and show its dialog sprites in order. Each dialog sprite appears with the speech globe
 * for dialogDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RealNPCController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameObject maskObject;
    [SerializeField] private GameObject globeObject;
    [SerializeField] private GameObject dialogObject;

    [Header("Configuration")]
    [SerializeField] private float moveMaskDistance = 2f;  // Distancia que la máscara se moverá hacia arriba
    [SerializeField] private float moveMaskDuration = 1f;  // Duración de la animación
    [SerializeField] private float fadeDuration = 1.5f;    // Duración para el fade out
    [SerializeField] private List<Sprite> dialogList = new List<Sprite>();
    [SerializeField] private float dialogDuration = 2f;
    /// <summary>
    /// Index of the next sprite to show. It stops at the last entry, which then repeats on every
    /// later call.
    /// </summary>
    private int currentDialogIndex = 0;

    private void Start()
    {
        // Start the coroutine to reveal the truth (mask movement and fade out)
        StartCoroutine(RevealTheTruthCoroutine());
    }

    IEnumerator RevealTheTruthCoroutine()
    {
        Vector3 startPosition = maskObject.transform.position;
        Vector3 targetPosition = startPosition + Vector3.up * moveMaskDistance;

        float elapsedTime = 0f;

        // Mover la máscara hacia arriba
        while (elapsedTime < moveMaskDuration)
        {
            float t = elapsedTime / moveMaskDuration;
            maskObject.transform.position = Vector3.Lerp(startPosition, targetPosition, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact target because the loop ends before t reaches one.
        maskObject.transform.position = targetPosition;

        // Iniciar el fade out en la máscara
        StartCoroutine(FadeOut(maskObject.GetComponent<SpriteRenderer>(), fadeDuration));

        // This wait lasts as long as the fade, so the reveal coroutine ends at about the same time
        // the fade does.
        yield return new WaitForSeconds(fadeDuration);
    }

    IEnumerator FadeOut(SpriteRenderer spriteRenderer, float fadeDuration)
    {
        // Only the alpha changes; the starting RGB is kept.
        Color color = spriteRenderer.color;
        float startAlpha = spriteRenderer.color.a;

        float elapsedTime = 0f;

        // Desvanecer la máscara
        while (elapsedTime < fadeDuration)
        {
            float t = elapsedTime / fadeDuration;
            color.a = Mathf.Lerp(startAlpha, 0f, t); // Lerp para cambiar la opacidad
            spriteRenderer.color = color;
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Asegurarse de que el alpha sea 0
        color.a = 0f;
        spriteRenderer.color = color;
    }

    public void LookAtTargetX(GameObject target)
    {
        Vector3 s = transform.localScale;
        // The sign of the x scale sets the facing: negative when the target is to the left,
        // positive otherwise. The scale's magnitude is kept.
        if (target.transform.position.x < transform.position.x) s.x = -Mathf.Abs(s.x);
        else s.x = Mathf.Abs(s.x);
        transform.localScale = s;

        if (dialogObject != null)
        {
            Vector3 dialogScale = dialogObject.transform.localScale;
            // Gives the dialog object the same x sign as the body while keeping its own magnitude.
            dialogScale.x = Mathf.Abs(dialogScale.x) * (s.x < 0 ? -1 : 1);
            dialogObject.transform.localScale = dialogScale;
        }
    }


    public void ShowNextDialog()
    {
        if (dialogList.Count == 0 || dialogObject == null)
            return;

        dialogObject.GetComponent<SpriteRenderer>().sprite = dialogList[currentDialogIndex];

        if (currentDialogIndex < dialogList.Count - 1)
            currentDialogIndex++;

        // Each call starts its own globe timer, so when calls overlap, the earlier timer can hide
        // the globe while a later dialog is still showing.
        StartCoroutine(ShowDialogCoroutine());
    }

    IEnumerator ShowDialogCoroutine()
    {
        globeObject.SetActive(true);
        yield return new WaitForSeconds(dialogDuration);
        globeObject.SetActive(false);
    }
}
