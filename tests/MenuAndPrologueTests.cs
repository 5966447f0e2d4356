/*
 * Tests that drive the Intro menu, the prologue and the jump to Game through typed host commands,
 * then check printed output, sprite names, text and Engine.scene. Each test starts a fresh host at
 * Intro from Session. Scene changes are checked around timed waits, so the tests rely on the
 * delays between a click or press and the load.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuAndPrologueTests : Session
{
    [Fact]
    public void PlayClicksThenLoadsThePrologue()
    {
        // After 0.08 s the click sound has played but the scene is still Intro; one more 0.04 s
        // brings it to Prologue, so the load lands between those two times.
        Run("click Play", "wait 0.08");
        Assert.Contains("sound Click", Printed);
        Assert.Equal("Intro", Engine.scene);
        Run("wait 0.04");
        Assert.Equal("Prologue", Engine.scene);
    }

    [Fact]
    public void QuitClicksThenQuitsTheApplication()
    {
        Run("click Quit", "wait 1");
        // Dropping carriage returns lets the click and the quit lines match in order on any
        // newline style.
        Assert.Contains("sound Click\nthe application quit", Printed.Replace("\r", ""));
        Assert.True(host.HasQuit);
        Assert.Equal("Intro", Engine.scene);
    }

    [Fact]
    public void ButtonsShowTheHighlightWhilePointedOrSelected()
    {
        Image play = Get<Image>("Play"), quit = Get<Image>("Quit");
        Run("point Play");
        Assert.Equal("PlayHighlighted", play.sprite.name);
        // A bare point with no target clears the pointer, so Play goes back to its normal sprite.
        Run("point");
        Assert.Equal("PlayNormal", play.sprite.name);
        Run("select Play", "select Quit");
        Assert.Equal("PlayNormal", play.sprite.name);
        Assert.Equal("QuitHighlighted", quit.sprite.name);
    }

    [Fact]
    public void PrologueTypesEachLineAndWaitsForAPressThenShowsTheControls()
    {
        Run("click Play", "wait 0.2", "wait 0.5");
        TMP_Text story = Get<TMP_Text>("PrologueText"), prompt = Get<TMP_Text>("ContinueText");
        // After 0.7 s only part of the first line is typed, and the prompt stays empty until the
        // line is complete.
        Assert.InRange(story.text.Length, 5, 20);
        Assert.Equal("", prompt.text);
        // A press while the line is typed counts only in its own frame, so the wait after it still waits.
        Run("press <Keyboard>/space", "wait 4");
        Assert.Equal("Existe un mundo inundado de personas falsas.\n Esconden sus verdaderas intenciones tras máscaras.\n", story.text);
        Assert.Equal("Presione cualquier tecla/botón para continuar", prompt.text);
        for (int line = 2; line <= 6; line++)
            Run("press <Gamepad>/dpad/up", "wait 3");
        Assert.Equal("'Nada es más raro que la verdadera autenticidad.\n' - Ralph Waldo Emerson", story.text);
        Assert.Null(GameObject.Find("Controls"));
        Run("press <Gamepad>/buttonSouth", "wait 0.1");
        Assert.NotNull(GameObject.Find("Controls"));
        Assert.Equal("Prologue", Engine.scene);
        Run("press <Keyboard>/enter");
        Assert.Equal("Game", Engine.scene);
    }

    [Fact]
    public void EscapeSkipsThePrologueOnce()
    {
        Run("click Play", "wait 0.2", "wait 1", "press <Keyboard>/escape");
        Assert.Equal("Game", Engine.scene);
        // Counting the load line shows escape loads Game exactly once.
        Assert.Equal(1, Count("scene Game loaded"));
    }

    [Fact]
    public void TheHostSaysWhatItCannotDoAndGoesOn()
    {
        Run("jump", "wait soon", "move 1", "press <Keyboard>/nokey", "click Start", "select", "point Nothing", "move 1 0", "click Play", "wait 0.2");
        // Seven of the bad commands each print one error line; the run goes on, and click Play
        // still reaches the prologue.
        Assert.Equal(7, Printed.Split('\n').Count(l => l.StartsWith("unknown or malformed") || l.StartsWith("no control") || l.StartsWith("no button")));
        Assert.Contains("no player takes input here", Printed);
        Assert.Equal("Prologue", Engine.scene);
    }
}
