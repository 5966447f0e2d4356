/*
 * Drives the player: input sets a velocity that FixedUpdate applies, and FixedUpdate also flips
 * the sprite and picks the walk or idle clip. Movement is gated by canMove, which stays false
 * until the first fade-in ends. Touching a hole or the laser clears canMove and starts a coroutine
 * that later gives control back. A fall shrinks the player, moves it to the spawn point and fades
 * it in again. Electrocution flashes the effect sprites and then starts a ghost period that
 * ignores laser and NPC contacts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class CharacterController2D : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 5f;
    [SerializeField] private float fadeDuration = 1.5f;
    [SerializeField] private float dialogDuration = 2f;

    [Header("Electricity Effect")]
    [SerializeField] private SpriteRenderer electricityBackRenderer;
    [SerializeField] private SpriteRenderer electricityFrontRenderer;

    [Header("Audio Clips")]
    [SerializeField] private AudioClip fallSound;
    [SerializeField] private AudioClip electricitySound;

    [Header("Dialog Settings")]
    [SerializeField] private GameObject globeObject;
    [SerializeField] private GameObject dialogObject;

    /// <summary>
    /// The x of 0 makes LookDirectionX 0 and the sprite face right until the first horizontal
    /// input, because only a negative x flips it.
    /// </summary>
    private Vector2 lastHorizontalMovement = new Vector2(0, 1);
    public float LookDirectionX => lastHorizontalMovement.x;
    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;
    private Vector2 movementInput = Vector2.zero;
    private bool canMove = false;
    /// <summary>
    /// Position at load; each fall returns the player here.
    /// </summary>
    private Vector2 spawPoint;
    private bool ghostMode = false;
    private float ghostDuration = 5f; // Tiempo en segundos que dura el modo fantasma

    private NPCController refNPCFound;
    private Animator animator;
    private AudioSource audioSource;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Starts fully transparent; FadeIn raises the alpha to 1 and only then enables movement.
        spriteRenderer.color = new Color(1, 1, 1, 0);
        spawPoint = transform.position;
        animator = GetComponent<Animator>();

        audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        StartCoroutine(FadeIn());
    }

    public void OnMove(InputValue value)
    {
        if (!canMove)
        {
            // Input that arrives while control is locked is dropped, and the stored input stays
            // zero.
            movementInput = Vector2.zero;
        }
        else
        {
            movementInput = value.Get<Vector2>();

            // Only a nonzero x changes facing, so releasing input or moving purely vertically
            // keeps the last left or right direction.
            lastHorizontalMovement = movementInput.x > 0 ? Vector2.right
                       : movementInput.x < 0 ? Vector2.left
                       : lastHorizontalMovement;
        }
    }

    public void OnInteract()
    {
        // Works only while an NPC trigger is being touched; clearing the reference afterwards
        // makes a second press do nothing until a new NPC is entered.
        if (refNPCFound == null) return;

        refNPCFound.RemoveMask();
        refNPCFound = null;
    }

    private void FixedUpdate()
    {
        // Normalizing keeps diagonal speed equal to moveSpeed; e.g. input (1,1) at speed 5 gives
        // about (3.54, 3.54) instead of a speed of 7.07.
        Vector2 velocity = movementInput.normalized * moveSpeed;
        rb.linearVelocity = velocity;

        UpdateAnimation();
    }

    private void UpdateAnimation()
    {
        // Orientación horizontal del personaje principal
        Vector3 scale = transform.localScale;
        // Flips with the sign of the x scale and keeps its magnitude, so a sprite scaled in the
        // editor keeps its size.
        scale.x = Mathf.Abs(scale.x) * (lastHorizontalMovement.x < 0 ? -1 : 1);
        transform.localScale = scale;

        // Mantener la escala intacta para dialogo
        if (dialogObject != null)
        {
            Vector3 dialogScale = dialogObject.transform.localScale;
            // Gives the dialog the body's sign; if the dialog is a child, the two flips cancel in
            // world space.
            dialogScale.x = Mathf.Abs(dialogScale.x) * (scale.x < 0 ? -1 : 1);
            dialogObject.transform.localScale = dialogScale;
        }

        // Animación
        if (rb.linearVelocity.magnitude > 0.1f)
        {
            animator.Play("Player_Walk");
        }
        else
        {
            animator.Play("Player_Idle");
        }
    }

    private IEnumerator FadeIn()
    {
        float fadeTime = 0f;

        while (fadeTime < fadeDuration)
        {
            // Time is added before the alpha is computed, so the first frame already shows some
            // opacity; the assignment after the loop sets alpha to exactly 1.
            fadeTime += Time.deltaTime;
            float alpha = fadeTime / fadeDuration;
            spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
            yield return null;
        }

        spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        // Control returns only after the fade is complete, both at the first spawn and after each
        // respawn from a fall.
        canMove = true;
    }

    private IEnumerator FallCoroutine()
    {
        float duration = 1.5f;
        float time = 0f;
        // Saved so the shrink can be undone after teleporting; it includes the current facing
        // sign.
        Vector3 originalScale = transform.localScale;

        // Reproducir sonido
        if (audioSource != null && fallSound != null)
            audioSource.PlayOneShot(fallSound);

        while (time < duration)
        {
            // Shrinks linearly toward zero over 1.5 s, e.g. half of the original size at 0.75 s.
            transform.localScale = Vector3.Lerp(originalScale, Vector3.zero, time / duration);
            time += Time.deltaTime;
            yield return null;
        }

        // Hidden before the teleport so the jump to the spawn point is not seen; FadeIn brings the
        // player back after a half-second pause.
        spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
        transform.position = spawPoint;
        transform.localScale = originalScale;

        yield return new WaitForSeconds(0.5f);
        StartCoroutine(FadeIn());
    }

    private IEnumerator ElectrocuteCoroutine()
    {
        electricityBackRenderer.enabled = true;
        electricityFrontRenderer.enabled = true;

        float electricityDuration = 1.5f;
        float elapsed = 0f;
        float blinkInterval = 0.1f;

        bool visible = true;

        // Reproducir el sonido
        if (electricitySound != null)
            AudioSource.PlayClipAtPoint(electricitySound, Camera.main.transform.position);

        // Counts in fixed 0.1 s steps rather than frame time, so 1.5 s gives roughly 15 toggles of
        // the front effect between full and 30% opacity.
        while (elapsed < electricityDuration)
        {
            elapsed += blinkInterval;
            visible = !visible;

            electricityFrontRenderer.color = new Color(1f, 1f, 1f, visible ? 1f : 0.3f);
            yield return new WaitForSeconds(blinkInterval);
        }

        electricityBackRenderer.enabled = false;
        electricityFrontRenderer.enabled = false;
        // Control returns as soon as the effect ends, and ghost mode then starts as a grace
        // period.
        canMove = true;

        StartCoroutine(GhostModeCoroutine());
    }

    IEnumerator GhostModeCoroutine()
    {
        ghostMode = true;
        float elapsed = 0f;
        bool visible = true;
        float blinkInterval = 0.1f;

        // Runs for about ghostDuration in 0.1 s steps, roughly 50 blinks at 5 s.
        while (elapsed < ghostDuration)
        {
            elapsed += blinkInterval;
            visible = !visible;
            // While a fall and its fade-in hold the player, they set the alpha.
            if (canMove)
                spriteRenderer.color = new Color(1f, 1f, 1f, visible ? 1f : 0.3f);
            yield return new WaitForSeconds(blinkInterval);
        }

        // Restores full opacity only while not mid-fall; otherwise FadeIn sets the alpha itself.
        if (canMove)
            spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        ghostMode = false;
    }

    private IEnumerator ShowDialogCoroutine()
    {
        // Waits a second before showing the bubble, then hides it after dialogDuration.
        yield return new WaitForSeconds(1.0f);
        globeObject.SetActive(true);

        yield return new WaitForSeconds(dialogDuration);
        globeObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The hole check runs before the ghost check, so a fall can still happen in ghost mode;
        // requiring canMove stops a fall from retriggering during its own fall or fade.
        if (collision.gameObject.name.StartsWith("Hole") && canMove)
        {
            canMove = false;
            movementInput = Vector2.zero;
            StartCoroutine(FallCoroutine());
            GameEvents.DoFallingIntoTheHole();
        }

        // During ghost mode, laser and NPC entries are ignored, including NPC tracking, so an NPC
        // entered now cannot be interacted with until it is entered again.
        if (ghostMode) return;

        if (collision.gameObject.name == "Laser" && canMove)
        {
            canMove = false;
            movementInput = Vector2.zero;
            StartCoroutine(ElectrocuteCoroutine());
            GameEvents.DoHitPlayer();
        }
        else if (collision.gameObject.name.StartsWith("NPC") && canMove)
        {
            // Keeps only the latest NPC entered; OnInteract uses it.
            refNPCFound = collision.gameObject.GetComponent<NPCController>();
            GameEvents.DoNPCFound(collision.gameObject.name);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Clears the reference on leaving any NPC, even one other than the stored NPC, and
        // notifies GameEvents whatever the state of canMove or ghost mode.
        if (collision.gameObject.name.StartsWith("NPC"))
        {
            refNPCFound = null;
            GameEvents.DoPlayerLeft(collision.gameObject.name);
        }
    }

    public void ShowNextDialog()
    {
        if (dialogObject == null) return;

        StartCoroutine(ShowDialogCoroutine());
    }
}
