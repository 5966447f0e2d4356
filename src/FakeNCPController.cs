/*
 * Plays a one-shot death sequence as soon as the object starts. The mask slides up and then fades
 * while particles play. The body fades out two seconds later, the particles stop, and the object
 * destroys itself. One coroutine orders the steps with waits and starts the fades as separate
 * coroutines that run alongside it.
 */
using System.Collections;
using UnityEngine;

public class FakeNCPController : MonoBehaviour
{
    [Header("Configuración")]
    public float moveMaskDistance = 2f; // Distancia hacia arriba
    public float moveMaskDuration = 1f; // Tiempo para moverse
    public float fadeDuration = 1.5f;   // Tiempo del fade-out

    [SerializeField] private GameObject maskObject;
    [SerializeField] private ParticleSystem particleFX;

    void Start()
    {
        StartCoroutine(DieCoroutine());
    }

    private IEnumerator DieCoroutine()
    {
        // Mover máscara hacia arriba
        Vector3 startPosition = maskObject.transform.position;
        // Rises in world space; e.g. with a distance of 2, a mask at y 1 ends at y 3.
        Vector3 targetPosition = startPosition + Vector3.up * moveMaskDistance;

        float elapsedTime = 0f;
        while (elapsedTime < moveMaskDuration)
        {
            float t = elapsedTime / moveMaskDuration;
            maskObject.transform.position = Vector3.Lerp(startPosition, targetPosition, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact end, because the loop stops before t reaches 1.
        maskObject.transform.position = targetPosition;

        // The fade runs in parallel while this sequence keeps waiting; the mask must have a
        // SpriteRenderer.
        StartCoroutine(FadeOut(maskObject.GetComponent<SpriteRenderer>(), fadeDuration));

        // Activar partículas
        if (particleFX != null)
            particleFX.Play();

        // Timed from the moment the mask arrives: the body fade runs from 2 s to 5 s, the
        // particles stop at 5 s, and the object is destroyed at 11 s, which also ends its
        // coroutines.
        yield return new WaitForSeconds(2f);
        StartCoroutine(FadeOut(GetComponent<SpriteRenderer>(), 3f));

        yield return new WaitForSeconds(3f);
        if (particleFX != null)
            particleFX.Stop();

        yield return new WaitForSeconds(6f);
        Destroy(gameObject);
    }

    private IEnumerator FadeOut(SpriteRenderer spriteRenderer, float fadeDuration)
    {
        Color color = spriteRenderer.color;
        // Fades from whatever alpha the sprite has now and keeps its RGB; e.g. an alpha of 0.8
        // over 3 s is 0.4 at 1.5 s.
        float startAlpha = color.a;

        float elapsedTime = 0f;
        while (elapsedTime < fadeDuration)
        {
            float t = elapsedTime / fadeDuration;
            color.a = Mathf.Lerp(startAlpha, 0f, t);
            spriteRenderer.color = color;

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Asegurarse de que el color quede completamente transparente al final
        color.a = 0f;
        spriteRenderer.color = color;
    }
}
