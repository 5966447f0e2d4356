/*
 * Builds the four scenes in code. Each builder creates GameObjects with Make, adds the game's
 * components and fills their serialized fields through Set by field name, as a scene file would.
 * Builders run while the engine marks itself as building, so no Awake or OnEnable fires until the
 * whole scene exists and every reference is set. The Game builder makes three prefab bodies first
 * and hands them to Engine.Prefab, so NPCs and the game manager can point at templates that never
 * wake. Sprites carry only a name and a size.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The four scenes, built from the game's own classes with their fields set as a scene would set
/// them. Sprites and clips are named blanks.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Used twice: as the walls' layer number and, shifted to 1 &lt;&lt; 8 = 256, as the bit in the
    /// laser and NPC obstacle masks, so changing it keeps both in step.
    /// </summary>
    public const int WallLayer = 8;

    /// <summary>
    /// Keyed by the scene names Host registers with the engine; Intro is the one loaded at start.
    /// </summary>
    public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>
    {
        ["Intro"] = BuildIntro,
        ["Prologue"] = BuildPrologue,
        ["Game"] = BuildGame,
        ["CreditScene"] = BuildCredits,
    };

    static void BuildIntro()
    {
        MainCamera(Vector3.zero);
        GameObject menu = Make("Menu", Vector3.zero);
        menu.AddComponent<AudioSource>();
        // Field names are strings, so a renamed field makes Set throw MissingFieldException when
        // the scene loads, not at compile time.
        Set(menu.AddComponent<UIManager>(), "clickSound", new AudioClip("Click"));
        // Two buttons 100 apart, Play above Quit, each with normal and highlighted sprites named
        // after it, such as PlayNormal and PlayHighlighted.
        foreach ((string name, float y) in new[] { ("Play", 50f), ("Quit", -50f) })
        {
            GameObject button = Make(name, new Vector3(0, y, 0));
            button.AddComponent<Image>();
            Set(button.AddComponent<UIButtonSpriteSwap>(), "normalSprite", Blank(name + "Normal"), "highlightedSprite", Blank(name + "Highlighted"));
        }
    }

    static void BuildPrologue()
    {
        // The story text sits above the centre at y 100 and the continue prompt well below it at
        // -400.
        TMP_Text story = Make("PrologueText", new Vector3(0, 100, 0)).AddComponent<TMP_Text>();
        TMP_Text prompt = Make("ContinueText", new Vector3(0, -400, 0)).AddComponent<TMP_Text>();
        Image controls = Make("Controls", Vector3.zero).AddComponent<Image>();
        controls.sprite = Blank("Controls");
        Set(Make("Prologue", Vector3.zero).AddComponent<PrologueTypewriter>(), "prologueText", story, "continueText", prompt, "controlsImage", controls);
    }

    static void BuildCredits()
    {
        // Made directly rather than through Make so that it gets a RectTransform, the type
        // CreditsController's field takes; it sits at the root, at the origin.
        var credits = new GameObject("Credits", typeof(RectTransform));
        credits.AddComponent<TMP_Text>().text = "Credits";
        Set(Make("CreditsController", Vector3.zero).AddComponent<CreditsController>(), "creditsTransform", credits.GetComponent<RectTransform>());
    }

    /// <summary>A room of x -10..10 and y -6..6 inside its walls; the player starts in its middle.</summary>
    static void BuildGame()
    {
        // The fake NPC has particles but no bubble (null line), the real NPC has a bubble but no
        // particles, and the fake player has both.
        var fakeNpc = Masked("FakeNPC", withParticles: true, line: null);
        Set(fakeNpc.body.AddComponent<FakeNCPController>(), "maskObject", fakeNpc.mask, "particleFX", fakeNpc.particles);
        var realNpc = Masked("RealNPC", withParticles: false, line: "RealLine");
        // The tag is copied onto every clone of this prefab, since cloning copies tags.
        realNpc.body.tag = "RealNPC";
        Set(realNpc.body.AddComponent<RealNPCController>(), "maskObject", realNpc.mask, "globeObject", realNpc.bubble.globe,
            "dialogObject", realNpc.bubble.dialog, "dialogList", Lines("RealLine"));
        var fakePlayer = Masked("FakePlayer", withParticles: true, line: "FakeLine");
        Set(fakePlayer.body.AddComponent<FakePlayerController>(), "maskObject", fakePlayer.mask, "particleFX", fakePlayer.particles,
            "globeObject", fakePlayer.bubble.globe, "dialogObject", fakePlayer.bubble.dialog, "dialogList", Lines("FakeLine"));
        // Prefab takes the bodies and their children out of the scene list during the build, so
        // they are never woken and serve only as templates for Instantiate.
        foreach (GameObject prefab in new[] { fakeNpc.body, realNpc.body, fakePlayer.body })
            Engine.Prefab(prefab);

        // The player is a 0.8 by 0.8 box at the room's centre; its two electricity sprites start
        // hidden.
        GameObject player = Box("Player", 0, 0, 0.8f, 0.8f, "Player");
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        SpriteRenderer back = Sprite("ElectricityBack", player, "Electricity");
        SpriteRenderer front = Sprite("ElectricityFront", player, "Electricity");
        back.enabled = front.enabled = false;
        (GameObject globe, GameObject dialog) = Bubble(player, "PlayerLine");
        // The player's own bubble shows PlayerLine, and its globe starts hidden like every bubble.
        CharacterController2D controller = Set(player.AddComponent<CharacterController2D>(), "electricityBackRenderer", back, "electricityFrontRenderer", front,
            "fallSound", new AudioClip("Fall"), "electricitySound", new AudioClip("Electricity"), "globeObject", globe, "dialogObject", dialog);

        // The camera's z of -10 matches the follow offset, so the starting position and the offset
        // agree.
        GameObject camera = MainCamera(new Vector3(0, 0, -10));
        Set(camera.AddComponent<CameraFollow2D>(), "target", player.transform, "offset", new Vector3(0, 0, -10));
        camera.AddComponent<CameraZoom>();

        GameObject manager = Make("GameManager", Vector3.zero);
        AudioSource music = manager.AddComponent<AudioSource>();
        music.clip = new AudioClip("Music");
        // The music starts during the build, before any script wakes.
        music.Play();
        manager.AddComponent<MusicFadeOut>();
        // npcCount 5 matches the five spots below; the two are set separately and must be kept in
        // step.
        Set(manager.AddComponent<GameManager>(), "npcCount", 5, "player", controller, "fakePlayerPrefab", fakePlayer.body);

        GameObject hud = Make("HUD", Vector3.zero);
        var lives = new List<GameObject>();
        // Four life icons at x -8, -7, -6 and -5 along y 5.5, children of the HUD, passed in that
        // order.
        for (int i = 1; i <= 4; i++)
        {
            GameObject life = Make("Life" + i, new Vector3(-9 + i, 5.5f, 0), hud);
            life.AddComponent<Image>().sprite = Blank("Life");
            lives.Add(life);
        }
        Set(hud.AddComponent<HudManager>(), "goLives", lives, "canvasGroup", hud.AddComponent<CanvasGroup>());

        // Walls one unit thick: top and bottom centred at y ±6.5 give inner edges at ±6, and left
        // and right at x ±10.5 give ±10; widths 22 and 14 overlap at the corners.
        Box("WallTop", 0, 6.5f, 22, 1, "Wall").layer = WallLayer;
        Box("WallBottom", 0, -6.5f, 22, 1, "Wall").layer = WallLayer;
        Box("WallLeft", -10.5f, 0, 1, 14, "Wall").layer = WallLayer;
        Box("WallRight", 10.5f, 0, 1, 14, "Wall").layer = WallLayer;
        // Holes differ from walls only by their sprite and by staying on layer 0.
        Box("Hole1", -4, 0, 1, 1, "Hole");
        Box("Hole2", 4, -3, 1, 1, "Hole");
        // The first emitter, top left, faces 0 degrees and stays still; the second, bottom right,
        // starts at 165 and sweeps toward 200 at rotation speed 0.2.
        Laser("LaserEmitter1", new Vector3(-9, 4, 0), 0, false, 0);
        Laser("LaserEmitter2", new Vector3(9, -5, 0), 165, true, 200);

        // Every spot lies inside the walls and on neither hole; the NPCs are named NPC1 to NPC5 in
        // this order.
        Vector2[] spots = { new Vector2(6, 0), new Vector2(-7, -4), new Vector2(7, 4.5f), new Vector2(-6, 2), new Vector2(2, -4) };
        for (int i = 0; i < spots.Length; i++)
        {
            GameObject npc = Box("NPC" + (i + 1), spots[i].x, spots[i].y, 0.8f, 0.8f, "Person");
            npc.AddComponent<Animator>();
            Set(npc.AddComponent<NPCController>(), "fakeNPCPrefab", fakeNpc.body.transform, "realNPCPrefab", realNpc.body.transform,
                "obstacleLayerList", new List<LayerMask> { 1 << WallLayer });
        }
    }

    /// <summary>An emitter facing its angle, with its beam child `Laser`: a sprite of width 1 and a trigger running along its facing.</summary>
    static void Laser(string name, Vector3 position, float angle, bool sweeps, float endAngle)
    {
        GameObject emitter = Make(name, position);
        // The beam child is added after the rotation is set and takes its facing through its
        // parent.
        emitter.transform.rotation = Quaternion.Euler(0, 0, angle);
        emitter.AddComponent<SpriteRenderer>().sprite = Blank("Emitter");
        GameObject beam = Make("Laser", Vector3.zero, emitter);
        SpriteRenderer beamRenderer = beam.AddComponent<SpriteRenderer>();
        // Beam sprite and trigger are both 1 long and 0.2 thick. The 0.5 offset puts the trigger
        // from 0 to 1 along the beam's x, so it starts at the emitter and lies along its facing.
        beamRenderer.sprite = Blank("Beam", 1, 0.2f);
        BoxCollider2D trigger = beam.AddComponent<BoxCollider2D>();
        trigger.size = new Vector2(1, 0.2f);
        trigger.offset = new Vector2(0.5f, 0);
        // laserSprite and beamRenderer get the same renderer, and startAngle equals the initial
        // facing.
        Set(emitter.AddComponent<LaserEmitter>(), "wallLayer", (LayerMask)(1 << WallLayer), "laserSprite", beamRenderer, "laserBeam", beam.transform,
            "beamRenderer", beamRenderer, "beamTrigger", trigger, "isRotateActive", sweeps, "startAngle", angle, "endAngle", endAngle, "rotationSpeed", 0.2f);
    }

    /// <summary>A body for a prefab with a mask child, maybe particles and maybe a speech bubble.</summary>
    static (GameObject body, GameObject mask, ParticleSystem particles, (GameObject globe, GameObject dialog) bubble) Masked(string name, bool withParticles, string line)
    {
        // Bodies sit at the origin; where a copy appears is set by Instantiate.
        GameObject body = Make(name, Vector3.zero);
        body.AddComponent<SpriteRenderer>().sprite = Blank("Person");
        GameObject mask = Sprite("Mask", body, "Mask").gameObject;
        // The mask sits 0.3 above the body's centre.
        mask.transform.localPosition = new Vector3(0, 0.3f, 0);
        ParticleSystem particles = withParticles ? Make("Particles", Vector3.zero, body).AddComponent<ParticleSystem>() : null;
        // Without a line the bubble is the default pair of nulls. With one, the bubble shows the
        // line's first sprite, such as RealLine1, the same name as the first entry from Lines.
        return (body, mask, particles, line == null ? default : Bubble(body, line + "1"));
    }

    /// <summary>A hidden speech bubble `Globe` with its `Dialog` sprite.</summary>
    static (GameObject globe, GameObject dialog) Bubble(GameObject speaker, string line)
    {
        GameObject globe = Sprite("Globe", speaker, "Globe").gameObject;
        globe.transform.localPosition = new Vector3(0, 1, 0);
        GameObject dialog = Sprite("Dialog", globe, line).gameObject;
        // Deactivated during the build, which sends no messages because nothing is live yet.
        globe.SetActive(false);
        return (globe, dialog);
    }

    /// <summary>
    /// Sprite and collider get the same size, so what is drawn matches what collides.
    /// </summary>
    static GameObject Box(string name, float x, float y, float width, float height, string sprite)
    {
        GameObject box = Make(name, new Vector3(x, y, 0));
        box.AddComponent<SpriteRenderer>().sprite = Blank(sprite, width, height);
        box.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return box;
    }

    static GameObject MainCamera(Vector3 position)
    {
        GameObject camera = Make("Main Camera", position);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        return camera;
    }

    static SpriteRenderer Sprite(string name, GameObject parent, string sprite)
    {
        SpriteRenderer renderer = Make(name, Vector3.zero, parent).AddComponent<SpriteRenderer>();
        renderer.sprite = Blank(sprite);
        return renderer;
    }

    /// <summary>
    /// The parent is set before the position, so the position is local to the parent, or world
    /// space when there is none.
    /// </summary>
    static GameObject Make(string name, Vector3 position, GameObject parent = null)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.transform.localPosition = position;
        return made;
    }

    static Sprite Blank(string name, float width = 1, float height = 1) => new Sprite(name, width, height);

    /// <summary>
    /// Three sprites with suffixes 1 to 3, such as RealLine1 to RealLine3.
    /// </summary>
    static List<Sprite> Lines(string name) => new List<Sprite> { Blank(name + "1"), Blank(name + "2"), Blank(name + "3") };

    /// <summary>Sets serialized fields by name, as the scene file does.</summary>
    static T Set<T>(T target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            var name = (string)namesAndValues[i];
            var field = typeof(T).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            (field ?? throw new MissingFieldException(typeof(T).Name, name)).SetValue(target, namesAndValues[i + 1]);
        }
        return target;
    }
}
