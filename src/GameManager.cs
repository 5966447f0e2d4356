/*
 * Tracks remaining player lives and NPCs through GameEvents subscriptions made while the object is
 * enabled. Each fall or hit costs a life, and running out hides the player and signals game over.
 * Each NPC death shows the player's next dialog line, except the last, which swaps the player for
 * a fake-player instance. That last death then runs a timed closing exchange that ends in game
 * over.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
    [Header("Game Settings")]
    [SerializeField] private int npcCount = 5;
    [SerializeField] private int playerLives = 4;

    [Header("References")]
    [SerializeField] private CharacterController2D player;
    [SerializeField] private GameObject fakePlayerPrefab;
    private GameObject fakePlayerInstance;

    void OnEnable()
    {
        GameEvents.OnHitPlayer += HandleHitPlayer;
        // A fall and a laser hit each cost one life through the same handler.
        GameEvents.OnFallingIntoTheHole += HandleHitPlayer;
        GameEvents.OnNpcDied += HandleNpcDied;
    }
    void OnDisable()
    {
        GameEvents.OnHitPlayer -= HandleHitPlayer;
        GameEvents.OnFallingIntoTheHole -= HandleHitPlayer;
        GameEvents.OnNpcDied -= HandleNpcDied;
    }

    private void HandleHitPlayer()
    {
        playerLives--;
        // With the default of 4 lives, the fourth loss reaches this branch.
        if (playerLives <= 0)
        {
            player.enabled = false;
            player.gameObject.SetActive(false);
            GameEvents.DoGameOver();
        }
    }

    private void HandleNpcDied()
    {
        npcCount--;

        // Diálogo
        // Game over 
        if (npcCount == 0)
        {
            GameEvents.DoLastNPC();

            player.enabled = false;
            // Spawned at the player's position and rotation before the player is hidden, and given
            // the player's last facing.
            fakePlayerInstance = Instantiate(fakePlayerPrefab, player.transform.position, player.transform.rotation);
            fakePlayerInstance.GetComponent<FakePlayerController>().LookByDirectionX(player.LookDirectionX);
            player.gameObject.SetActive(false);
            // Destroys the controller component, not the GameObject, which stays inactive.
            Destroy(player);

            // Cambiar para hacer Zoom
            Camera.main.GetComponent<CameraZoom>().SetTarget(fakePlayerInstance.transform);

            StartCoroutine(GameEndCoroutine());
        }
        else
        {
            player.ShowNextDialog();
        }
    }

    private IEnumerator GameEndCoroutine()
    {
        yield return new WaitForSeconds(1.0f);

        // At least one active object tagged RealNPC must exist, or the index is out of range; the
        // last one in the returned array is used.
        GameObject[] npcObjects = GameObject.FindGameObjectsWithTag("RealNPC");
        RealNPCController lastNPC = npcObjects[npcObjects.Length - 1].GetComponent<RealNPCController>();
        lastNPC.LookAtTargetX(fakePlayerInstance);

        FakePlayerController fakePlayerController = fakePlayerInstance.GetComponent<FakePlayerController>();

        // Lines alternate every 2 s, fake player then NPC, three times each, followed by a 3 s
        // pause before the fake player dies.
        yield return new WaitForSeconds(0.5f);
        fakePlayerController.ShowNextDialog();
        yield return new WaitForSeconds(2.0f);
        lastNPC.ShowNextDialog();
        yield return new WaitForSeconds(2.0f);
        fakePlayerController.ShowNextDialog();
        yield return new WaitForSeconds(2.0f);
        lastNPC.ShowNextDialog();
        yield return new WaitForSeconds(2.0f);
        fakePlayerController.ShowNextDialog();
        yield return new WaitForSeconds(2.0f);
        lastNPC.ShowNextDialog();
        yield return new WaitForSeconds(3.0f);

        fakePlayerController.DieFakePlayer();

        // The zoom, the music fade and the death sequence start together; game over is raised 10 s
        // later.
        Camera.main.GetComponent<CameraZoom>().ZoomIn();
        GetComponent<MusicFadeOut>().StartFadeOut();
        yield return new WaitForSeconds(10.0f);

        GameEvents.DoGameOver();
    }
}
