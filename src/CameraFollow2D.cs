/*
 * Eases this object toward the target's position plus a fixed offset once per frame, after Update
 * calls have moved the target.
 */
using UnityEngine;

public class CameraFollow2D : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private Transform target;
    [SerializeField] private Vector3 offset;

    [Header("Follow Settings")]
    [SerializeField] private float smoothSpeed = 5f;

    void LateUpdate()
    {
        if (target == null) return;

        Vector3 desiredPosition = target.position + offset;
        // Closes smoothSpeed*deltaTime of the remaining gap each frame, e.g. 5/60 ≈ 8% at 60 fps;
        // Lerp clamps that fraction at 1.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed * Time.deltaTime);
        transform.position = smoothedPosition;
    }
}
