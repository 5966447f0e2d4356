/*
 * Static event hub: code raises a game event by calling its Do method, which invokes every handler
 * subscribed to the matching event. With no subscribers, the null-conditional invoke makes the
 * call do nothing.
 */
using System;

public class GameEvents
{
    /// <summary>
    /// Because the events are static, handlers stay subscribed across scene loads until they are
    /// removed.
    /// </summary>
    public static event Action OnFallingIntoTheHole;
    public static event Action OnHitPlayer;
    public static event Action<string> OnNPCFound;
    public static event Action<string> OnPlayerLeft;
    public static event Action OnNpcDied;
    public static event Action OnLastNPC;
    public static event Action OnGameOver;

    public static void DoFallingIntoTheHole()
    {
        OnFallingIntoTheHole?.Invoke();
    }

    public static void DoHitPlayer()
    {
        OnHitPlayer?.Invoke();
    }

    public static void DoNPCFound(string npcName)
    {
        OnNPCFound?.Invoke(npcName);
    }

    public static void DoPlayerLeft(string npcName)
    {
        OnPlayerLeft?.Invoke(npcName);
    }

    public static void DoNpcDied()
    {
        OnNpcDied?.Invoke();
    }

    public static void DoLastNPC()
    {
        OnLastNPC?.Invoke();
    }

    public static void DoGameOver()
    {
        OnGameOver?.Invoke();
    }
}
