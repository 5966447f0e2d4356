using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FakePlayerController : MonoBehaviour
{
    [Header("Configuración")]
    [SerializeField] private float moveMaskDistance = 2f; // Distancia hacia arriba
    [SerializeField] private float moveMaskDuration = 1f; // Tiempo para moverse
    [SerializeField] private float fadeDuration = 1.5f;   // Tiempo del fade-out

    [Header("References")]
    [SerializeField] private GameObject maskObject;
    [SerializeField] private ParticleSystem particleFX;
    [SerializeField] private List<Sprite> dialogList = new List<Sprite>();
    [SerializeField] private GameObject globeObject;
    [SerializeField] private GameObject dialogObject;
    [SerializeField] private float dialogDuration = 2f;

    /// <summary>
    /// Index of the next sprite; it stops at the last entry, so further calls repeat the final
    /// line.
    /// </summary>
    private int currentDialogIndex = 0;

    void Start()
    {
    }

    public void DieFakePlayer()
    {
        StartCoroutine(DieCoroutine());
    }

    /// <summary>
    /// Timed from the moment the mask arrives: the body fade runs from 2 s to 5 s, the particles
    /// stop at 5 s, and the object is destroyed at 11 s.
    /// </summary>
    private IEnumerator DieCoroutine()
    {
        // Mover máscara hacia arriba
        Vector3 startPosition = maskObject.transform.position;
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

        // Runs in parallel with this sequence; the mask must have a SpriteRenderer.
        StartCoroutine(FadeOut(maskObject.GetComponent<SpriteRenderer>(), fadeDuration));

        // Activar partículas
        if (particleFX != null)
            particleFX.Play();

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
        // Fades from the sprite's current alpha and keeps its RGB, e.g. an alpha of 1 over 3 s is
        // 0.5 at 1.5 s.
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

    public void LookAtTargetX(GameObject target)
    {
        Vector3 scale = transform.localScale;
        // Faces left only when the target is strictly to the left; an equal x faces right.
        if (target.transform.position.x < this.transform.position.x)
        {
            scale.x = -Mathf.Abs(scale.x);
        }
        else
        {
            scale.x = Mathf.Abs(scale.x);
        }
        transform.localScale = scale;

        // Mantener la escala intacta para dialogo
        if (dialogObject != null)
        {
            Vector3 dialogScale = dialogObject.transform.localScale;
            // Gives the dialog the same sign as the body, so that, as a child, its flip would
            // cancel the parent's.
            dialogScale.x = Mathf.Abs(dialogScale.x) * (scale.x < 0 ? -1 : 1);
            dialogObject.transform.localScale = dialogScale;
        }
    }

    public void LookByDirectionX(float directionX)
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (directionX < 0 ? -1 : 1);
        transform.localScale = scale;

        // Mantener la escala intacta para dialogo
        if (dialogObject != null)
        {
            Vector3 dialogScale = dialogObject.transform.localScale;
            dialogScale.x = Mathf.Abs(dialogScale.x) * (scale.x < 0 ? -1 : 1);
            dialogObject.transform.localScale = dialogScale;
        }
    }

    public void ShowNextDialog()
    {
        // With no sprites or no dialog object, nothing is shown and the index does not move.
        if (dialogList.Count == 0 || dialogObject == null) return;

        // Shows the current sprite before advancing; e.g. with 3 sprites, successive calls show
        // indices 0, 1, 2, 2 and so on.
        dialogObject.GetComponent<SpriteRenderer>().sprite = dialogList[currentDialogIndex];
        if (currentDialogIndex < dialogList.Count - 1)
        {
            currentDialogIndex++;
        }

        StartCoroutine(ShowDialogCoroutine());
    }

    private IEnumerator ShowDialogCoroutine()
    {
        // Shows the bubble at once, unlike the player's version, which waits a second first; each
        // call starts its own hide timer.
        globeObject.SetActive(true);
        yield return new WaitForSeconds(dialogDuration);
        globeObject.SetActive(false);
    }
}
