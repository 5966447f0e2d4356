/*
 * Plays a game to its end through the session's commands and checks the credit scene that follows.
 * The constructor runs before each test: three falls into the hole, a fourth walk into Hole1 until
 * GameOver is printed, then up to 2 s for the credit scene to load, so every test starts on a
 * freshly loaded credit scene.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CreditsTests : Session
{
    /// <summary>Four falls end the game and load the credits.</summary>
    public CreditsTests()
    {
        StartGame();
        for (int i = 0; i < 3; i++)
            FallIntoHole();
        Assert.True(WalkInto("Hole1", "event GameOver"));
        Assert.True(RunUntil("scene CreditScene loaded", 2));
    }

    [Theory]
    [InlineData("press <Keyboard>/space")]
    [InlineData("press <Gamepad>/buttonEast")]
    [InlineData("wait 43.3")]
    public void AfterTheDelayAKeyAButtonOrTheTextScrollingOutLoadsTheMenu(string exit)
    {
        // 5.1 s is past the input delay, which the next test shows still holds at 4.8 s; after it,
        // either press, or waiting until the text has scrolled out, loads Intro.
        Run("wait 5.1", exit);
        Assert.Equal("Intro", Engine.scene);
    }

    [Fact]
    public void CreditsStartOneScreenBelowAndIgnoreInputUntilTheDelay()
    {
        RectTransform credits = Get<RectTransform>("Credits");
        // Presses at 1 s fall inside the delay and are ignored; at 4.8 s the text still sits one
        // screen height below, and 0.5 s later it has begun to rise.
        Run("wait 1", "press <Keyboard>/space", "press <Gamepad>/start", "wait 3.8");
        Assert.Equal("CreditScene", Engine.scene);
        Assert.Equal(-Screen.height, credits.anchoredPosition.y);
        Run("wait 0.5");
        Assert.True(credits.anchoredPosition.y > -Screen.height);
    }

    [Fact]
    public void ASecondGameStartsWithFullLivesAndNoStaleSubscribers()
    {
        Run("wait 5.1", "press <Keyboard>/space");
        StartGame();
        for (int i = 1; i <= 4; i++)
            Assert.NotNull(GameObject.Find("Life" + i));
        foreach (EventInfo gameEvent in typeof(GameEvents).GetEvents())
        {
            // Each event's handlers are read by reflection from the private static field of the
            // same name that backs a field-like event.
            var handlers = (Delegate)typeof(GameEvents).GetField(gameEvent.Name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The host's own printers stay; a script's handler must belong to a live object.
            Assert.All(handlers.GetInvocationList(), h => Assert.True(h.Target is not UnityEngine.Object script || script));
        }
        // The new game must count lives from four again: one fall removes only the fourth icon.
        FallIntoHole();
        Assert.Null(GameObject.Find("Life4"));
        Assert.NotNull(GameObject.Find("Life3"));
    }
}
