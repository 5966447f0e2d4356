/*
 * Animates a camera's orthographic size toward a chosen value over a fixed duration. Awake records
 * the starting size so ZoomOut can return to it. Each zoom request goes through StartZoom, which
 * stops an unfinished zoom before starting the new one.
 */
using UnityEngine;
using System.Collections;

public class CameraZoom : MonoBehaviour
{
    [Header("Zoom Settings")]
    [SerializeField] private float targetZoom = 3f;
    [SerializeField] private float duration = 1f;

    [Header("Referencias")]
    [SerializeField] private Camera cam;
    [SerializeField] private Transform target;
    private float originalZoom;
    private Coroutine zoomRoutine;

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }

    void Awake()
    {
        if (cam == null)
            cam = Camera.main;

        // Needs a camera, either assigned or found as the main camera; ZoomOut returns to this
        // size captured at load.
        originalZoom = cam.orthographicSize;
    }

    public void ZoomIn()
    {
        StartZoom(targetZoom);
    }

    public void ZoomOut()
    {
        StartZoom(originalZoom);
    }

    public void StartZoom(float zoomValue)
    {
        if (zoomRoutine != null)
            StopCoroutine(zoomRoutine);

        zoomRoutine = StartCoroutine(ZoomRoutine(zoomValue));
    }

    IEnumerator ZoomRoutine(float endZoom)
    {
        // Starts from the current size rather than the original, so an interrupted zoom carries on
        // from where it stopped; e.g. going from 5 to 3 over 1 s gives 4 at 0.5 s.
        float startZoom = cam.orthographicSize;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            cam.orthographicSize = Mathf.Lerp(startZoom, endZoom, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        cam.orthographicSize = endZoom;
        zoomRoutine = null;
    }
}
