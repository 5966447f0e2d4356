/*
 * Fades an AudioSource's volume linearly to zero over fadeDuration seconds, then stops it. Calling
 * StartFadeOut again cancels the running fade and restarts from the current volume.
 */
using UnityEngine;
using System.Collections;

public class MusicFadeOut : MonoBehaviour
{
    public AudioSource musicSource;
    public float fadeDuration = 1.5f;

    Coroutine fadeRoutine;

    void Awake()
    {
        if (musicSource == null)
            musicSource = GetComponent<AudioSource>();
    }

    public void StartFadeOut()
    {
        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);

        fadeRoutine = StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        float startVolume = musicSource.volume;
        float time = 0f;

        while (time < fadeDuration)
        {
            musicSource.volume = Mathf.Lerp(startVolume, 0f, time / fadeDuration);
            time += Time.deltaTime;
            yield return null;
        }

        // Setting zero after the loop covers the last frame, since the lerp fraction stays below
        // one inside the loop.
        musicSource.volume = 0f;
        musicSource.Stop();
        fadeRoutine = null;
    }
}
