/*
 * Handles menu buttons: Play and Quit each play an optional click sound, then wait 0.1 seconds.
 * After the wait they load the Prologue scene or quit the application.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class UIManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] AudioClip clickSound;
    AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Play()
    {
        StartCoroutine(LoadGame());
    }

    public void Quit()
    {
        StartCoroutine(ExitGame());
    }

    IEnumerator LoadGame()
    {
        if (audioSource != null && clickSound != null)
            audioSource.PlayOneShot(clickSound);
        // Esperar al final del sonido
        yield return new WaitForSeconds(0.1f);

        // The wait before this line uses scaled time, so with Time.timeScale at zero this load
        // never runs.
        SceneManager.LoadScene("Prologue");
    }

    IEnumerator ExitGame()
    {
        if (audioSource != null && clickSound != null)
            audioSource.PlayOneShot(clickSound);
        // Esperar al final del sonido
        yield return new WaitForSeconds(0.1f);

        // Application.Quit has no effect when running inside the Editor.
        Application.Quit();
    }
}
