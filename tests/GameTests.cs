/*
 * Plays the game scene through the session's text commands, such as clicks, key presses, movement
 * and waits, and checks what the scripts leave behind: positions, sprite colours, animator states,
 * enabled colliders, scene names and the printed event and sound lines. Most tests call StartGame
 * and then advance in 0.02-second frames, often polling for up to a fixed number of frames until a
 * state changes. Many asserts sit in narrow time windows, so a change to a speed or delay in the
 * game usually needs the waits and ranges here moved with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Session
{
    [Fact]
    public void PlayerFadesInThenMovesAtItsSpeedFacingItsLastHorizontalInput()
    {
        // Movement input before the fade-in ends must be ignored: 0.7 s after Play the player is
        // still at the origin and only part-way faded in.
        Run("click Play", "wait 0.2", "press <Keyboard>/escape", "move 1 -1", "wait 0.5");
        SpriteRenderer sprite = Get<SpriteRenderer>("Player");
        Transform player = sprite.transform;
        Assert.InRange(sprite.color.a, 0.3f, 0.4f);
        Assert.Equal(Vector2.zero, (Vector2)player.position);
        Run("wait 1.1", "move 1 -1", "wait 0.5");
        Assert.Equal(1f, sprite.color.a);
        // After 1.8 s the fade is done, and 0.5 s of input (1, -1) covers 2.5 units along the
        // diagonal, so the speed is 5 units a second with the input normalized.
        Assert.Equal(2.5f / MathF.Sqrt(2), player.position.x, 3);
        Assert.Equal(-2.5f / MathF.Sqrt(2), player.position.y, 3);
        Assert.Equal("Player_Walk", Get<Animator>("Player").stateName);
        // Only horizontal input turns the sprite: after left, then up, then none, the x scale
        // stays -1 and the animation is back to idle.
        Run("move -1 0", "wait 0.1", "move 0 1", "wait 0.1", "move 0 0", "wait 0.1");
        Assert.Equal(-1f, player.localScale.x);
        Assert.Equal("Player_Idle", Get<Animator>("Player").stateName);
    }

    [Fact]
    public void CameraEasesTowardThePlayerPlusItsOffset()
    {
        StartGame();
        // Sampled one frame after stopping, the camera must lag behind the player, between 0.5 and
        // 1.9 on x; two seconds later it has caught up on x with z held at -10.
        Run("move 1 0", "wait 0.4", "move 0 0", "wait 0.02");
        Vector3 camera = At("Main Camera");
        Assert.InRange(camera.x, 0.5f, 1.9f);
        Run("wait 2");
        Assert.Equal(At("Player").x, At("Main Camera").x, 3);
        Assert.Equal(-10f, At("Main Camera").z, 3);
    }

    [Fact]
    public void HoleShrinksThePlayerAwayThenRespawnsItFadingInAndCostsALife()
    {
        StartGame();
        Assert.True(WalkInto("Hole1", "event FallingIntoTheHole"));
        Assert.Contains("sound Fall", Printed);
        Transform player = Get<Transform>("Player");
        // One second into the fall the player is shrinking and the fourth life icon is already
        // gone.
        Run("wait 1");
        Assert.InRange(Mathf.Abs(player.localScale.x), 0.2f, 0.5f);
        Assert.Null(GameObject.Find("Life4"));
        Assert.NotNull(GameObject.Find("Life3"));
        // By 1.8 s the player is back at the origin at full size but invisible, then fades in over
        // the next 1.8 s.
        Run("wait 0.8");
        Assert.Equal(Vector2.zero, (Vector2)player.position);
        Assert.Equal(1f, Mathf.Abs(player.localScale.x));
        Assert.Equal(0f, Get<SpriteRenderer>("Player").color.a);
        Run("wait 1.8");
        Assert.Equal(1f, Get<SpriteRenderer>("Player").color.a);
    }

    [Fact]
    public void LasersSwitchSweepAndElectrocuteThePlayer()
    {
        StartGame();
        LaserEmitter beam = Get<LaserEmitter>("LaserEmitter1");
        Transform sweeper = Get<Transform>("LaserEmitter2");
        // The first cooldown: the beam is neither shown nor live.
        Assert.False(beam.beamTrigger.enabled || beam.laserSprite.enabled);
        Shock();
        Assert.True(beam.beamTrigger.enabled && beam.laserSprite.enabled);
        Assert.Contains("sound Electricity", Printed);
        Assert.True(Get<SpriteRenderer>("ElectricityBack").enabled);
        Assert.Null(GameObject.Find("Life4"));
        Run("wait 2");
        Assert.False(beam.beamTrigger.enabled || beam.laserSprite.enabled);
        Assert.False(Get<SpriteRenderer>("ElectricityBack").enabled);
        // The second emitter sweeps: over one second its z angle must change and end between 165
        // and 200 degrees.
        float angle = sweeper.rotation.eulerAngles.z;
        Run("wait 1");
        Assert.NotEqual(angle, sweeper.rotation.eulerAngles.z);
        Assert.InRange(sweeper.rotation.eulerAngles.z, 165, 200);
    }

    [Fact]
    public void GhostModeAfterAShockIgnoresLasersButNotHoles()
    {
        StartGame();
        Shock();
        Run("wait 1.6");
        LaserEmitter beam = Get<LaserEmitter>("LaserEmitter1");
        // Waits out the beam's current on phase and then its off phase, up to 300 frames (6 s)
        // each, so the check below falls 0.1 s into a fresh on phase while the player still stands
        // in the path; a single HitPlayer in all means the beam was ignored.
        for (int i = 0; i < 300 && beam.beamTrigger.enabled; i++)
            Run("wait 0.02");
        for (int i = 0; i < 300 && !beam.beamTrigger.enabled; i++)
            Run("wait 0.02");
        Run("wait 0.1");
        Assert.Equal(1, Count("event HitPlayer"));
        Assert.True(WalkInto("Hole1", "event FallingIntoTheHole", 1.5f));
    }

    [Fact]
    public void BeamStopsAtTheWallAheadOrElseStretchesToMaxDistance()
    {
        StartGame();
        LaserEmitter beam = Get<LaserEmitter>("LaserEmitter1");
        // With the right wall present the beam's x scale is 19, its length to that wall; one frame
        // after the wall is deactivated it stretches to maxDistance.
        Assert.Equal(19f, beam.laserBeam.localScale.x, 3);
        GameObject.Find("WallRight").SetActive(false);
        Run("wait 0.02");
        Assert.Equal(beam.maxDistance, beam.laserBeam.localScale.x, 3);
    }

    [Fact]
    public void NpcsWanderIdleAndWaitWhileThePlayerTouchesThem()
    {
        StartGame();
        Transform[] npcs = Engine.Objects.Where(g => g.name.StartsWith("NPC")).Select(g => g.transform).ToArray();
        int steps = 0;
        // Over 50 frames each moving NPC must step exactly 0.04 units a frame, 2 units a second,
        // and face the way it steps on x.
        for (int frame = 0; frame < 50; frame++)
        {
            Vector2[] before = npcs.Select(n => (Vector2)n.position).ToArray();
            Run("wait 0.02");
            for (int i = 0; i < npcs.Length; i++)
            {
                Vector2 step = (Vector2)npcs[i].position - before[i];
                if (step.magnitude == 0)
                    continue;
                steps++;
                Assert.Equal(0.04f, step.magnitude, 4);
                if (step.x != 0)
                    Assert.Equal(step.x < 0 ? -1f : 1f, npcs[i].localScale.x);
            }
        }
        // 200 to 250 steps in 50 frames means the NPCs walk in most frames; with five NPCs, 250
        // would mean every one moved in every frame.
        Assert.InRange(steps, 200, 250);
        Transform npc = npcs[0];
        Animator animator = npc.GetComponent<Animator>();
        Assert.Equal("Person_walk", animator.stateName);
        // Polls up to 6 s for the first NPC to leave its walk state, then checks that it stays put
        // for 0.3 s while idling.
        for (int i = 0; i < 300 && animator.stateName == "Person_walk"; i++)
            Run("wait 0.02");
        Vector3 resting = npc.position;
        Run("wait 0.3");
        Assert.Equal(resting, npc.position);
        Assert.True(WalkInto("NPC1", "event NPCFound NPC1"));
        Vector3 waiting = npc.position;
        Run("wait 3");
        Assert.Equal(waiting, npc.position);
        Assert.Equal("Person_Idle", animator.stateName);
        // Input along the vector from the NPC to the player walks the player straight away from
        // it; the NPC must be moving again within 1.6 s of stopping after PlayerLeft.
        Vector3 away = At("Player") - npc.position;
        Run($"move {away.x} {away.y}");
        Assert.True(RunUntil("event PlayerLeft NPC1", 1));
        Run("move 0 0", "wait 1.6");
        Assert.NotEqual(waiting, npc.position);
    }

    [Fact]
    public void NpcsTurnAtTheWallsAndStayInTheRoom()
    {
        StartGame();
        // 1500 frames are 30 s of wandering; in each frame every NPC must stay inside the room,
        // with 0.05 of slack beyond ±9 and ±5.
        for (int i = 0; i < 1500; i++)
        {
            Run("wait 0.02");
            foreach (GameObject npc in Engine.Objects.Where(g => g.name.StartsWith("NPC")))
            {
                Assert.InRange(npc.transform.position.x, -9.05f, 9.05f);
                Assert.InRange(npc.transform.position.y, -5.05f, 5.05f);
            }
        }
    }

    [Fact]
    public void UnmaskingAnNpcLeavesADyingFakeAndThePlayerSpeaksASecondLater()
    {
        StartGame();
        Assert.True(WalkInto("NPC1", "event NPCFound NPC1"));
        Vector2 spot = At("NPC1");
        // The timeline after interacting: the fake appears at once where the NPC stood, the speech
        // globe shows from 1 s to 3 s, the mask sits 2.3 units above the spot, particles play by 5
        // s with the fake part-way faded, and the fake is gone by 12.3 s.
        Run("interact", "wait 0.02");
        Assert.Contains("event NpcDied", Printed);
        Assert.Null(GameObject.Find("NPC1"));
        Assert.Equal(spot, (Vector2)At("FakeNPC(Clone)"));
        Assert.Null(GameObject.Find("RealNPC(Clone)"));
        Assert.Null(GameObject.Find("Globe"));
        Run("wait 1");
        Assert.NotNull(GameObject.Find("Globe"));
        Run("wait 2");
        Assert.Null(GameObject.Find("Globe"));
        Assert.Equal(spot.y + 2.3f, At("Mask").y, 3);
        Run("wait 2");
        Assert.True(Get<ParticleSystem>("Particles").isPlaying);
        Assert.InRange(Get<SpriteRenderer>("FakeNPC(Clone)").color.a, 0.2f, 0.5f);
        Run("wait 7.3");
        Assert.Null(GameObject.Find("FakeNPC(Clone)"));
    }

    [Fact]
    public void UnmaskingTheLastNpcShowsTheRealPersonThenTheEndingLoadsTheCredits()
    {
        StartGame();
        float facing = 0;
        foreach (string npc in new[] { "NPC1", "NPC2", "NPC3", "NPC4", "NPC5" })
        {
            // LastNPC must not be printed until the fifth NPC is unmasked.
            Assert.DoesNotContain("event LastNPC", Printed);
            Assert.True(WalkInto(npc, "event NPCFound " + npc, 60));
            facing = Get<Transform>("Player").localScale.x;
            Run("interact");
        }
        Assert.Contains("event LastNPC", Printed);
        Run("wait 0.02");
        Assert.Null(GameObject.Find("Player"));
        Assert.NotNull(GameObject.Find("RealNPC(Clone)"));
        // The fake player keeps the facing the real player had at the last NPC.
        Assert.Equal(facing, Get<Transform>("FakePlayer(Clone)").localScale.x);
        var lines = new List<string>();
        var shown = new List<string>();
        float smallestZoom = 5, volume = 1, alpha = 0;
        int frames = 0;
        // Samples the ending every frame until the scene changes, for at most 1500 frames (30 s).
        for (; frames < 1500 && Engine.scene == "Game"; frames++)
        {
            // Only names new since the previous frame are added, so a line that stays up for many
            // frames counts once, while one that leaves and returns counts again.
            List<string> now = Engine.Objects.Where(g => g.name == "Dialog").Select(g => g.GetComponent<SpriteRenderer>().sprite.name).ToList();
            lines.AddRange(now.Except(shown));
            shown = now;
            smallestZoom = Math.Min(smallestZoom, Camera.main.orthographicSize);
            volume = Get<AudioSource>("GameManager").volume;
            alpha = Get<CanvasGroup>("HUD").alpha;
            Run("wait 0.02");
        }
        Assert.Equal(new[] { "FakeLine1", "RealLine1", "FakeLine2", "RealLine2", "FakeLine3", "RealLine3" }, lines);
        // During the ending the camera zooms in from 5 to 3, the manager's audio fades to silence
        // and the HUD group's alpha reaches 1.
        Assert.Equal(3f, smallestZoom);
        Assert.Equal(0f, volume);
        Assert.Equal(1f, alpha, 3);
        // 25.5 to 26.5 s is 1275 to 1325 frames of 0.02 s from the last interaction to the
        // credits.
        Assert.InRange(frames * Time.deltaTime, 25.5f, 26.5f);
        Assert.Equal("CreditScene", Engine.scene);
    }

    [Fact]
    public void TheHitThatTakesTheLastLifeHidesThePlayerAndFadesToTheCredits()
    {
        StartGame();
        for (int i = 0; i < 3; i++)
            FallIntoHole();
        Assert.NotNull(GameObject.Find("Player"));
        Assert.True(WalkInto("Hole1", "event GameOver"));
        Assert.Null(GameObject.Find("Player"));
        Assert.Null(GameObject.Find("Life1"));
        // The fade to the credits ends between 1.4 and 1.6 s: at 1.4 s the scene is still Game
        // with the HUD alpha at 0.9 or more.
        Run("wait 1.4");
        Assert.Equal("Game", Engine.scene);
        Assert.InRange(Get<CanvasGroup>("HUD").alpha, 0.9f, 1f);
        Run("wait 0.2");
        Assert.Equal("CreditScene", Engine.scene);
    }

    /// <summary>Walks up into the first beam's path and stands there until it electrocutes the player.</summary>
    void Shock()
    {
        Run("move 0 1", "wait 0.74", "move 0 0");
        // Printed is checked first because the hit may already have come while walking; otherwise
        // up to 6 s are allowed for the beam's next on phase.
        Assert.True(Printed.Contains("event HitPlayer") || RunUntil("event HitPlayer", 6));
    }
}
