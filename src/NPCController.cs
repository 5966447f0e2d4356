/*
 * Drives a wandering NPC as a small state machine that alternates between walking in one of four
 * axis directions for a random time and standing idle for a random time. It turns whenever a
 * raycast finds an obstacle ahead. GameEvents broadcasts, matched by GameObject name, freeze it in
 * WaitForPlayer and later return it to idle. A last-NPC broadcast decides which prefab replaces it
 * when RemoveMask runs. Start calls BeginMoving so that a direction and a timer exist before
 * Update counts down.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class NPCController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform fakeNPCPrefab;
    [SerializeField] private Transform realNPCPrefab;

    [Header("Movement")]
    public float moveSpeed = 2f;

    [Header("Move Duration (seconds)")]
    public float moveTimeMin = 3f;
    public float moveTimeMax = 6f;

    [Header("Idle Duration (seconds)")]
    public float idleTimeMin = 0.5f;
    public float idleTimeMax = 1.5f;

    [Header("Wall Detection")]
    public float wallCheckDistance = 1f;
    public List<LayerMask> obstacleLayerList;

    private Vector2 direction;
    private float stateTimer;
    private Animator animator;
    private State state;
    /// <summary>
    /// Set by the OnLastNPC broadcast on each subscribed NPC; RemoveMask reads it to pick the real
    /// prefab over the fake one.
    /// </summary>
    private bool lastNPC;

    private enum State { Moving, Idle, WaitForPlayer }

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        GameEvents.OnNPCFound += DoNPCFound;
        GameEvents.OnPlayerLeft += DoPlayerLeft;
        GameEvents.OnLastNPC += DoLastNPC;
    }
    
    private void OnDestroy()
    {
        GameEvents.OnNPCFound -= DoNPCFound;
        GameEvents.OnPlayerLeft -= DoPlayerLeft;
        GameEvents.OnLastNPC -= DoLastNPC;
    }

    private void Start()
    {
        BeginMoving();
    }

    private void Update()
    {
        // Counts down in every state; in WaitForPlayer it just goes negative, which does no harm
        // because BeginIdle resets it.
        stateTimer -= Time.deltaTime;

        if (state == State.Moving)
        {
            MoveInDirection(direction);

            if (stateTimer <= 0f)
                BeginIdle();
        }
        else if (state == State.Idle)
        {
            if (stateTimer <= 0f)
                BeginMoving();
        }
        
        SetAnimation();
    }

    private void BeginMoving()
    {
        state = State.Moving;
        ChooseNewDirection();
        // Float Random.Range includes both ends, so with the defaults a walk lasts between 3 and 6
        // seconds.
        stateTimer = Random.Range(moveTimeMin, moveTimeMax);
    }

    private void BeginIdle()
    {
        state = State.Idle;
        stateTimer = Random.Range(idleTimeMin, idleTimeMax);
    }

    public void SetAnimation()
    {
        if (state == State.Moving)
        {
            animator.Play("Person_walk");
        }
        else if (state == State.Idle || state == State.WaitForPlayer)
        {
            animator.Play("Person_Idle");
        }
    }

    private void ChooseNewDirection()
    {
        // Integer Random.Range excludes the max, so this yields 0 to 3, one case per direction.
        switch(Random.Range(0, 4)) // (min, max)
        {
            case 0:
                direction = Vector2.up;
                break;
            case 1:
                direction = Vector2.down;
                break;
            case 2:
                direction = Vector2.left;
                break;
            case 3:
                direction = Vector2.right;
                break;
        }

        // Vertical directions have x equal to 0, so they keep the sprite facing right.
        LookAtTargetX();
    }

    private void MoveInDirection(Vector2 dir)
    {
        foreach (LayerMask mask in obstacleLayerList)
        {
            RaycastHit2D hit = Physics2D.Raycast(
                transform.position,
                dir,
                wallCheckDistance,
                mask
            );

            // A hit on any mask picks a fresh direction and skips movement this frame; the new
            // direction is only tested next frame, so it may also be blocked.
            if(hit.collider != null)
            {
                ChooseNewDirection();
                return;
            }
        }

        // Scaled by deltaTime, so at moveSpeed 2 and a 0.02 s frame the NPC moves 0.04 units.
        transform.position += (Vector3)(dir * moveSpeed * Time.deltaTime);
    }


    // Look at target. Mirror self in X axis if target is left
    public void LookAtTargetX()
    {
        Vector3 localScale = transform.localScale;

        if (direction.x < 0f)
        {
            localScale.x = -Mathf.Abs(localScale.x);
        }
        else
        {
            localScale.x = Mathf.Abs(localScale.x);
        }

        transform.localScale = localScale;
    }

    private void DoNPCFound(string name)
    {
        // The event reaches every NPC, so only the one whose name matches stops; Update has no
        // WaitForPlayer branch, so it stands still until DoPlayerLeft.
        if (name == this.gameObject.name)
            state = State.WaitForPlayer;
    }

    private void DoPlayerLeft(string name)
    {
        if (name == this.gameObject.name)
            BeginIdle();
    }

    private void DoLastNPC()
    {
        lastNPC = true;
    }

    public void RemoveMask()
    {
        // Announces the death before spawning the replacement at the same position and destroying
        // this object.
        GameEvents.DoNpcDied();
        if (lastNPC)
            Instantiate(realNPCPrefab, transform.position, Quaternion.identity);
        else
            Instantiate(fakeNPCPrefab, transform.position, Quaternion.identity);

        Destroy(this.gameObject);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        // Shows in the editor the ray that MoveInDirection casts for wall checks.
        Gizmos.DrawLine(transform.position, (Vector2)transform.position + direction * wallCheckDistance);
    }
}
