/*
 * Reads text commands and turns each one into engine frames, queued control presses, messages to
 * the player controller, or pointer, selection and click events on menu buttons. It prints every
 * scene load, sound, game event and quit to the given writer. The constructor wires up all of
 * these printouts and then starts at Intro, so output begins before any command is read. Run
 * passes lines to Execute until the input ends or the quitting event sets HasQuit. The pointed and
 * selected fields remember which button last got enter or select, so the next point or select
 * command first sends exit or deselect to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The engine's part and no more: registers the four scenes, loads Intro, and turns command lines
/// into frames, presses, PlayerInput messages and UI events, printing what happens.
/// </summary>
public sealed class Host
{
    readonly TextWriter output;
    /// <summary>
    /// Buttons that last got pointer enter and select, or null; Move replaces them, sending exit or
    /// deselect to the old one before enter or select to the new one.
    /// </summary>
    GameObject pointed;
    GameObject selected;

    public Host(TextWriter output)
    {
        this.output = output;
        // Makes interpolated numbers print with a dot as the decimal separator whatever the
        // machine's locale; parsing in Number already names the invariant culture itself.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        foreach (KeyValuePair<string, Action> scene in Scenes.Builders)
        {
            // Each registered builder prints the load line before building, so it shows ahead of
            // anything the scene's scripts print once they wake; Game also prints its layout right
            // after building.
            Engine.AddScene(scene.Key, () =>
            {
                Print($"scene {scene.Key} loaded");
                scene.Value();
                if (scene.Key == "Game")
                    PrintLayout();
            });
        }
        Engine.soundStarted += clip => Print($"sound {clip}");
        // Application.Quit only raises this event, so setting HasQuit here is what stops Run and
        // any wait loop partway.
        Application.quitting += () =>
        {
            HasQuit = true;
            Print("the application quit");
        };
        GameEvents.OnFallingIntoTheHole += () => Print("event FallingIntoTheHole");
        GameEvents.OnHitPlayer += () => Print("event HitPlayer");
        GameEvents.OnNPCFound += npc => Print($"event NPCFound {npc}");
        GameEvents.OnPlayerLeft += npc => Print($"event PlayerLeft {npc}");
        GameEvents.OnNpcDied += () => Print("event NpcDied");
        GameEvents.OnLastNPC += () => Print("event LastNPC");
        GameEvents.OnGameOver += () => Print("event GameOver");
        // Has to come last: loading Intro already prints, so every handler above must be in place
        // first.
        Engine.Start("Intro");
    }

    public bool HasQuit { get; private set; }

    /// <summary>Reads commands, one a line, until the input ends or the application quits.</summary>
    public void Run(TextReader input)
    {
        string line;
        // A line is read only after the previous command has fully run, so a quit during a wait
        // stops reading at once.
        while (!HasQuit && (line = input.ReadLine()) != null)
            Execute(line);
    }

    public void Execute(string line)
    {
        // Runs of spaces count as one separator; a blank line gives no words and falls to the null
        // case, which does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "wait" when words.Length == 2 && Number(words[1], out float seconds) && seconds >= 0:
                // Steps whole frames: seconds divided by deltaTime, rounded to nearest with ties
                // to even. With a deltaTime of 0.02, wait 1 runs 50 frames and wait 0 runs none; a
                // quit ends the loop early.
                for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !HasQuit; i++)
                    Engine.Step();
                break;
            case "press" when words.Length == 2:
                // Press only queues the control for the next frame, so one frame is stepped to let
                // it act; an unknown path steps nothing.
                if (Engine.Press(words[1]))
                    Engine.Step();
                else
                    Print($"no control {words[1]}");
                break;
            case "move" when words.Length == 3 && Number(words[1], out float x) && Number(words[2], out float y):
                // Sent straight to the player with no frame stepped; frames run only on wait and
                // press.
                ToPlayer(player => player.OnMove(new InputValue(new Vector2(x, y))));
                break;
            case "interact" when words.Length == 1:
                ToPlayer(player => player.OnInteract());
                break;
            case "click" when words.Length == 2:
                Click(words[1]);
                break;
            // Without a name the pointer just leaves the last button and rests on none.
            case "point" when words.Length <= 2:
                pointed = Move(pointed, words.ElementAtOrDefault(1), g => g.GetComponent<IPointerExitHandler>()?.OnPointerExit(new PointerEventData()),
                    g => g.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(new PointerEventData()));
                break;
            case "select" when words.Length == 2:
                selected = Move(selected, words[1], g => g.GetComponent<IDeselectHandler>()?.OnDeselect(new BaseEventData()),
                    g => g.GetComponent<ISelectHandler>()?.OnSelect(new BaseEventData()));
                break;
            case "show" when words.Length == 1:
                // Lists only active objects of the loaded scene, prefabs left out, one line each.
                foreach (GameObject shown in Engine.Objects)
                    Print(Describe(shown));
                break;
            // Also catches known commands whose guard failed, such as a wrong word count or a
            // negative wait.
            default:
                Print($"unknown or malformed command: {line.Trim()} (wait S, press PATH, move X Y, interact, click NAME, point [NAME], select NAME, show)");
                break;
        }
    }

    static bool Number(string word, out float value) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    /// <summary>What PlayerInput does: the message goes to the player while it is active.</summary>
    void ToPlayer(Action<CharacterController2D> message)
    {
        // Looked up on every command among active objects, so after a scene change or while the
        // player is inactive the message is refused.
        CharacterController2D player = UnityEngine.Object.FindFirstObjectByType<CharacterController2D>();
        if (player)
            message(player);
        else
            Print("no player takes input here");
    }

    /// <summary>The menu buttons' onClick: Play and Quit call the UIManager.</summary>
    void Click(string name)
    {
        UIManager menu = UnityEngine.Object.FindFirstObjectByType<UIManager>();
        // A click needs both a UIManager in the scene and an active object of that name with a
        // selection handler; only Play and Quit then have an action.
        if (!menu || !Button(name))
            Print($"no button {name} here");
        else if (name == "Play")
            menu.Play();
        else if (name == "Quit")
            menu.Quit();
        else
            Print($"button {name} has no click");
    }

    /// <summary>Moves the pointer or the selection off the last button and onto the named one, if any.</summary>
    GameObject Move(GameObject last, string name, Action<GameObject> leave, Action<GameObject> enter)
    {
        // An unknown name keeps the old target and sends no events: point Play, then point Nope,
        // leaves Play pointed. A null name clears the target after a leave.
        GameObject next = name == null ? null : Button(name);
        if (name != null && !next)
        {
            Print($"no button {name} here");
            return last;
        }
        // Leave goes first, so enter never comes before the previous button's exit; pointing at
        // the same button again sends it exit, then enter.
        if (last)
            leave(last);
        if (next)
            enter(next);
        return next;
    }

    static GameObject Button(string name)
    {
        GameObject button = GameObject.Find(name);
        // An object counts as a button only if one of its components handles selection.
        return button && button.GetComponent<ISelectHandler>() != null ? button : null;
    }

    void PrintLayout()
    {
        // Only root objects are listed, so each emitter's beam child stays out; emitters report
        // their facing, other roots with a box collider report size, and the rest print nothing.
        foreach (GameObject part in Engine.Objects.Where(g => g.transform.parent == null))
        {
            if (part.GetComponent<LaserEmitter>())
                Print($"layout {part.name} at {(Vector2)part.transform.position} facing {part.transform.rotation.eulerAngles.z:0} degrees");
            else if (part.GetComponent<BoxCollider2D>() is BoxCollider2D box)
                Print($"layout {part.name} at {(Vector2)part.transform.position} size {box.size}");
        }
    }

    static string Describe(GameObject shown)
    {
        var parts = new List<string> { $"{shown.name} at {(Vector2)shown.transform.position}" };
        Vector3 scale = shown.transform.localScale;
        // Scale appears only when x or y differs from 1; z is ignored.
        if (scale.x != 1 || scale.y != 1)
            parts.Add($"scale {(Vector2)scale}");
        foreach (Component part in shown.GetComponents<Component>())
        {
            // One entry per component in order; kinds not listed, Transform among them, give null
            // and are dropped by the filter below. A laser's beam length is the beam's x scale
            // times its sprite's width, so with the 1-wide beam sprite from Scenes it equals that
            // x scale.
            parts.Add(part switch
            {
                SpriteRenderer r => r.enabled ? $"sprite {r.sprite?.name ?? "none"} alpha {r.color.a:0.00}" : "sprite hidden",
                Image i => $"image {i.sprite?.name ?? "none"}",
                TMP_Text t => $"text \"{t.text.Replace("\n", "\\n")}\"",
                CanvasGroup g => $"canvas alpha {g.alpha:0.00}",
                Camera c => $"camera size {c.orthographicSize:0.00}",
                Animator a => $"animation {a.stateName ?? "none"}",
                AudioSource s => $"volume {s.volume:0.00} {(s.isPlaying ? "playing" : "silent")}",
                ParticleSystem p => $"particles {(p.isPlaying ? "playing" : "stopped")}",
                LaserEmitter l => $"beam {(l.beamTrigger.enabled ? "on" : "off")} length {l.laserBeam.localScale.x * l.beamRenderer.sprite.bounds.size.x:0.00}"
                    + $" facing {l.transform.rotation.eulerAngles.z:0} degrees",
                _ => null
            });
        }
        return string.Join(", ", parts.Where(p => p != null));
    }

    void Print(string text) => output.WriteLine(text);
}
