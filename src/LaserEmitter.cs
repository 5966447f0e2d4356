/*
 * Cycles a 2D laser between a hidden phase and a firing phase on a timer. Every frame it re-aims
 * and stretches the beam from the emitter's position along its local right axis, up to the first
 * wall hit or to maxDistance. Update flips the phase, then calls UpdateLaser, then optionally
 * calls RotateEmitter, which sweeps the emitter back and forth between two angles. The gizmo pass
 * repeats the same raycast for editor display.
 */
using UnityEngine;

public class LaserEmitter : MonoBehaviour
{
    public float activeTime = 2f;
    public float cooldownTime = 2f;

    public LayerMask wallLayer;
    [Header("Raycast")]
    public float maxDistance = 50f;

    public SpriteRenderer laserSprite;

    [Header("Refs")]
    public Transform laserBeam;        // Objeto raíz del láser
    public SpriteRenderer beamRenderer; // Sprite del rayo
    public BoxCollider2D beamTrigger;   // Trigger interactivo

    [Header("Rotation")]
    [SerializeField] bool isRotateActive;
    [SerializeField] float startAngle;
    [SerializeField] float endAngle = 90f;
    [Range(0.1f, 1f)][SerializeField] float rotationSpeed = 1f;
    float timer;
    bool isActive;
    float t;

    [Header("Gizmos")]
    public bool drawGizmos = true;
    public Color gizmoColorNoHit = Color.cyan;
    public Color gizmoColorHit = Color.red;

    void Start()
    {
        // Random.Range with int arguments excludes the upper bound, so activeTime becomes 2 and
        // cooldownTime becomes 2 or 3, replacing the Inspector values.
        activeTime = Random.Range(2, 3);
        cooldownTime = Random.Range(2, 4);
        // The first activation comes after one full cooldown, with the beam hidden and its trigger off.
        laserSprite.enabled = false;
        beamRenderer.enabled = false;
        beamTrigger.enabled = false;
        timer = cooldownTime;
    }

    void Update()
    {
        // The timer counts down in both phases. When it reaches zero the phase flips and the timer
        // reloads with the new phase's duration.
        timer -= Time.deltaTime;

        if (isActive)
        {
            if (timer <= 0f)
            {
                laserSprite.enabled = false;
                beamRenderer.enabled = false;
                beamTrigger.enabled = false;
                isActive = false;
                timer = cooldownTime;
            }
        }
        else
        {
            if (timer <= 0f)
            {
                beamRenderer.enabled = true;
                beamTrigger.enabled = true;
                isActive = true;
                timer = activeTime;
            }
        }

        // The beam is repositioned every frame even while hidden, so it is already aligned when it
        // turns on.
        UpdateLaser();

        if (isRotateActive)
            RotateEmitter();
    }

    void UpdateLaser()
    {
        Vector2 dir = transform.right;
        Vector3 start = transform.position;

        RaycastHit2D hit = Physics2D.Raycast(start, dir, maxDistance, wallLayer);
        // Without a wall hit, the beam spans the full maxDistance.
        float hitDistance = hit.collider ? hit.distance : maxDistance;

        laserBeam.right = dir;
        laserBeam.position = start;

        // === ESCALADO REAL ===
        float spriteBaseLength = beamRenderer.sprite.bounds.size.x;
        // The scale is the wanted length divided by the sprite's unscaled width. For example, a
        // 0.5-unit sprite and a wall 4 units away give an x scale of 8.
        float requiredScale = hitDistance / spriteBaseLength;

        laserBeam.localScale = new Vector3(
            requiredScale,
            laserBeam.localScale.y,
            1f
        );
    }

    void RotateEmitter()
    {
        t += Time.deltaTime * rotationSpeed;
        // PingPong folds the growing t back and forth within 0..1. With rotationSpeed 1 the
        // emitter turns from startAngle to endAngle in one second and returns in the next.
        float normalized = Mathf.PingPong(t, 1f);
        float angle = Mathf.Lerp(startAngle, endAngle, normalized);

        SetRotation(angle);
    }

    void SetRotation(float angle)
    {
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    // ====== DEBUG VISUAL ======
    void OnDrawGizmos()
    {
        if (!drawGizmos) return;

        Vector3 origin = transform.position;
        Vector3 dir = transform.right;

        // Uses the same ray as UpdateLaser, so the drawn line matches the beam's length.
        RaycastHit2D hit = Physics2D.Raycast(origin, dir, maxDistance, wallLayer);

        if (hit.collider != null)
        {
            Gizmos.color = gizmoColorHit;
            Gizmos.DrawLine(origin, hit.point);
            Gizmos.DrawSphere(hit.point, 0.08f);
        }
        else
        {
            Gizmos.color = gizmoColorNoHit;
            Gizmos.DrawLine(origin, origin + dir * maxDistance);
        }

        // Punto del origen
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(origin, 0.06f);
    }
}
