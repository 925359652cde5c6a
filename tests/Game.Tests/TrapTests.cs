/*
 * Exercises the racing traps, devices and camera. Each test enters stage 0 through Harness and
 * builds its objects in code. It then calls Unity messages by hand with SendMessage and steps time
 * with Engine.Frame or Engine.Frames. Afterwards it checks positions, velocities, Character blood,
 * destroyed objects and the audio lines collected in Harness.Log. The helpers at the top build the
 * shared pieces, so many asserted numbers come from values set there, such as Blaster's power 20
 * and radius 4 or Box's layer 10. The order of message calls and frame steps matters, because many
 * assertions read the state right after a call, before the next frame runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZendaRa;
using ZendaRa.Racing;
using Xunit;

public class TrapTests
{
    /// <summary>
    /// Stage entered by the current test. xUnit builds a fresh class instance for each [Fact], so
    /// every test must set this through Harness.EnterStage before anything reads Trunk.
    /// </summary>
    private Stage s;

    /// <summary>
    /// Body of the stage's main part, looked up on each read so it follows whichever stage s holds;
    /// all player velocities and positions asserted below come from here.
    /// </summary>
    private Rigidbody2D Trunk
    {
        get { return s.mainPart.GetComponent<Rigidbody2D>(); }
    }

    /// <summary>
    /// Creates a named object at (x, y) on the given layer and returns the requested component.
    /// Transform is taken from the object instead of added, because every GameObject already owns
    /// one and Unity will not add a second.
    /// </summary>
    private static T Put<T>(string name, float x, float y = 0, int layer = 0) where T : Component
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = new Vector3(x, y, 0);
        return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
    }

    /// <summary>A vehicle part with a body and a collider, on NormalCollider unless told.</summary>
    private static VehicleComponent Box(float x, float y = 0, int layer = 10)
    {
        // Layer 10 is the default; the blast and zone tests pass 0 or 8 to build parts that must
        // be left untouched.
        var box = Put<BoxCollider2D>("Box", x, y, layer).gameObject;
        box.AddComponent<Rigidbody2D>();
        return box.AddComponent<VehicleComponent>();
    }

    /// <summary>
    /// Builds an explosive on layer 10 with power 20, radius 4 and a 0.1 s delay, set by name
    /// through Scenes.SetField. With these values, parts 1, 2 and 3 units away are asserted to
    /// reach speeds 15, 10 and 5. That fits 20 × (1 − distance / 4).
    /// </summary>
    private static T Blaster<T>(float x) where T : Component
    {
        T blaster = Put<BoxCollider2D>("Blaster", x, 0, 10).gameObject.AddComponent<T>();
        blaster.gameObject.AddComponent<Rigidbody2D>();
        Scenes.SetField(blaster, "explodePower", 20f);
        Scenes.SetField(blaster, "explodeRadius", 4f);
        Scenes.SetField(blaster, "explodeDelayTime", 0.1f);
        return blaster;
    }

    private static Vector2 V(Component c)
    {
        return c.GetComponent<Rigidbody2D>().velocity;
    }

    /// <summary>
    /// Compares by the length of the difference, so all axes together must lie within 1e-3. Vector2
    /// arguments widen to Vector3 with z 0, and the failure message shows both vectors.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
    }

    /// <summary>
    /// Reads CameraMove's non-public instance field orthSize by reflection, so tests can check the
    /// value SetOrthSize stores without going through Camera.
    /// </summary>
    private static float OrthSize(CameraMove move)
    {
        return (float)typeof(CameraMove).GetField("orthSize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(move);
    }

    /// <summary>
    /// Counts log lines exactly equal to "Audio: " plus the name. Nothing here clears the log, so
    /// counts add up within a test, as when Stone goes from 1 to 2.
    /// </summary>
    private static int Tones(string name)
    {
        return Harness.Log.Count(line => line == "Audio: " + name);
    }

    /// <summary>
    /// A one-entry command list that sets ToggleState. "0" is the value the tests expect to run
    /// targets forward; an empty list is the case that moves nothing.
    /// </summary>
    private static List<MyArgs> State(string value)
    {
        return new List<MyArgs> { new MyArgs { key = "ToggleState", value = value } };
    }

    /// <summary>
    /// Builds a ToggleController at the origin whose enter commands are the given list and whose
    /// leftCommands always set state "1". In the NormalDevice test that exit command sends the door
    /// back.
    /// </summary>
    private static ToggleController Toggle(List<MyArgs> commands, params Component[] targets)
    {
        var toggle = Put<ToggleController>("Toggle", 0);
        toggle.commands = commands;
        toggle.leftCommands = State("1");
        toggle.targets = targets.Select(t => t.gameObject).ToList();
        return toggle;
    }

    /// <summary>
    /// Delivers one message and then runs the given frames, 1 by default, so movement the message
    /// starts is visible to the next assertion.
    /// </summary>
    private static void Send(Component to, string message, object arg, int frames = 1)
    {
        to.SendMessage(message, arg);
        Engine.Frames(frames);
    }

    /// <summary>Sends OnTriggerStay2D and runs a frame, n times, as the engine does while a collider stays.</summary>
    private static void Stay(Component to, Collider2D collider, int n = 1)
    {
        // Each pass also runs a frame, so n counts elapsed frames; charge and delay checks such as
        // PopupLift's depend on that count.
        for (int i = 0; i < n; i++)
        {
            Send(to, "OnTriggerStay2D", collider);
        }
    }

    [Fact]
    public void ProjectileDeviceAimsFiresItsShotsAndTheArrowSticksAndFiresTheHarpoonRope()
    {
        s = Harness.EnterStage(0);
        var dev = Put<ProjectileDevice>("Shooter", 0, 5);
        dev.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        // The barrel is both the aimed part and the launch point. Its right vector is the aim
        // direction checked after the stays.
        dev.device = dev.sendPos = Scenes.Add<Transform>(dev.gameObject, "barrel");
        Scenes.SetField(dev, "aimSpeed", 50f);
        dev.delayIime = 0.09f;
        dev.shootTime = 2;
        dev.damage = 10;
        dev.isBack = true;
        dev.audioName = "Stone";
        // The template arrow sits disabled under the barrel, and shots are clones found as
        // "arrow(Clone)". The last assertion expects the template's Kinematic body to have turned
        // Dynamic after the second shot.
        Arrow arrow = Scenes.Add<Arrow>(dev.device.gameObject, "arrow");
        arrow.enabled = false;
        arrow.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        arrow.gameObject.AddComponent<BoxCollider2D>();
        arrow.gameObject.AddComponent<SpringJoint2D>();
        arrow.fixedPos = dev.arrowInstance = arrow.transform;
        arrow.device = dev;
        arrow.power = 10;
        // The rope starts inactive with three children: a head fixed to the shooter, one hinged
        // link and a disabled tail. The hit must activate it, grow it to six children with the
        // tail last, and connect the tail to the trunk within 0.2 units.
        var rope = new GameObject("Rope");
        rope.SetActive(false);
        var harpoon = rope.AddComponent<Rope_Harpoon>();
        harpoon.ropePosNum = 3;
        harpoon.ropeStrength = 70;
        Scenes.Add<FixedJoint2D>(rope, "head").connectedBody = dev.GetComponent<Rigidbody2D>();
        Scenes.Add<HingeJoint2D>(rope, "link").gameObject.AddComponent<Rigidbody2D>();
        FixedJoint2D tail = Scenes.Add<FixedJoint2D>(rope, "tail");
        tail.enabled = false;
        dev.rope = rope.transform;
        dev.lastRope = tail.transform;
        Scenes.Add<ContinuityAnimation>(dev.gameObject, "flash");
        Engine.Frame();
        dev.OnPlayAudio(true);

        // Four stays at aimSpeed 50 turn the barrel straight down, right = (0, −1, 0), with no
        // shot yet. The fifth stay fires one clone and plays "Stone" once.
        Stay(dev, s.mainPart, 4);
        Near(new Vector3(0, -1, 0), dev.device.right);
        Assert.Null(GameObject.Find("arrow(Clone)"));
        Stay(dev, s.mainPart);
        Arrow shot = GameObject.Find("arrow(Clone)").GetComponent<Arrow>();
        Assert.Equal(1, Tones("Stone"));
        // After one frame the shot moves along the aim at arrow power 10, so its velocity is (0,
        // −10) and it has dropped below the shooter's y of 5.
        Engine.Frame();
        Near(new Vector2(0, -10), V(shot));
        Assert.True(shot.transform.position.y < 5);

        // Two enters from the same part apply only once. The trunk gains (0, −10) a single time
        // and blood drops by damage 10, from 100 to 90. The shot then parents to the trunk, turns
        // Static and disables its collider.
        Vector2 before = Trunk.velocity;
        shot.SendMessage("OnTriggerEnter2D", s.mainPart);
        shot.SendMessage("OnTriggerEnter2D", s.mainPart);
        Near(before + new Vector2(0, -10), Trunk.velocity);
        Assert.Equal(90, Character.Instance.Blood);
        Assert.Same(Trunk.transform, shot.transform.parent);
        Assert.Equal(RigidbodyType2D.Static, shot.GetComponent<Rigidbody2D>().bodyType);
        Assert.False(shot.GetComponent<Collider2D>().enabled);
        Assert.True(rope.activeSelf && tail.enabled);
        Assert.Same(Trunk, tail.connectedBody);
        Engine.Frame();
        Assert.Equal(6, rope.transform.childCount);
        Assert.Same(tail.transform, rope.transform.GetChild(5));
        Near(dev.transform.position, rope.transform.position);
        Assert.True(Vector2.Distance(Trunk.position, tail.transform.position) <= 0.2f);

        // Fifteen more stays reach a second shot and its second "Stone" tone.
        Stay(dev, s.mainPart, 15);
        Assert.Equal(2, Tones("Stone"));
        Assert.Equal(RigidbodyType2D.Dynamic, arrow.GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void NeedlePinsABodyThatEntersDamagesItOnceAndLetsItGo()
    {
        s = Harness.EnterStage(0);
        var needle = Put<Needle>("Needle", 0);
        needle.damage = 30;
        GameObject pin = Scenes.Add<HingeJoint2D>(needle.gameObject, "pin").gameObject;
        pin.SetActive(false);
        needle.needle = pin.transform;
        Engine.Frame();

        // Entry clones the inactive pin and hinges it to the trunk at the trunk's position. It
        // deals damage 30, taking blood from 100 to 70, with one "TouchNeedle" tone. A repeat
        // entry while pinned deals nothing.
        needle.SendMessage("OnTriggerEnter2D", s.mainPart);
        GameObject clone = GameObject.Find("pin(Clone)");
        Assert.Same(Trunk, clone.GetComponent<HingeJoint2D>().connectedBody);
        Near(Trunk.transform.position, clone.transform.position);
        Assert.Equal(70, Character.Instance.Blood);
        Assert.Equal(1, Tones("TouchNeedle"));
        needle.SendMessage("OnTriggerEnter2D", s.mainPart);
        Assert.Equal(70, Character.Instance.Blood);

        HingeJoint2D joint = clone.GetComponent<HingeJoint2D>();
        // Exit clears the joint's body and destroys the clone, which Unity's == null then reports.
        // A hit on the rider's head collider is expected to kill the character outright.
        Send(needle, "OnTriggerExit2D", s.mainPart);
        Assert.Null(joint.connectedBody);
        Assert.True(clone == null && GameObject.Find("pin(Clone)") == null);
        needle.SendMessage("OnTriggerEnter2D", s.rider.transform.Find("Player/pigu/shenti/tou/tou/tou").GetComponent<Collider2D>());
        Assert.True(Character.Instance.CharacterDead);
    }

    [Fact]
    public void NormalDeviceRunsOnStateZeroGoesBackOnOthersIgnoresErrorAndClosesAfterOneTrigger()
    {
        s = Harness.EnterStage(0);
        var door = Put<NormalDevice>("Door", 10);
        door.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        door.orgPos = Put<Transform>("org", 10);
        door.targetMovePos = Put<Transform>("target", 10, 2);
        door.sendSpeed = door.backSpeed = 10;
        var gate = Put<NormalDevice>("Gate", 20);
        gate.actorType = ActorType.Rotate;
        gate.orgPos = Put<Transform>("org", 20);
        gate.orgDirPos = Put<Transform>("from", 21);
        gate.targetDirPos = Put<Transform>("to", 20, 1);
        gate.sendAngleSpeed = gate.backAngleSpeed = 450;
        gate.isCloseAfterTrigger = true;
        // noState has no commands, so entering it must leave the door in place. toggle sends state
        // 0, which moves the door up 2 to its target and turns the gate a quarter turn, since
        // "from" lies one unit right of org and "to" one unit above.
        ToggleController noState = Toggle(new List<MyArgs>(), door, gate);
        ToggleController toggle = Toggle(State("0"), door, gate);
        Engine.Frame();

        Send(noState, "OnTriggerEnter2D", s.mainPart, 15);
        Near(new Vector3(10, 0, 0), door.transform.position);
        Send(toggle, "OnTriggerEnter2D", s.mainPart, 15);
        Near(new Vector3(10, 2, 0), door.transform.position);
        Assert.Equal(90, gate.transform.eulerAngles.z, 3);
        // Exit sends leftCommands state 1. The door returns to org, but the gate, marked
        // isCloseAfterTrigger, keeps its 90 degrees.
        Send(toggle, "OnTriggerExit2D", s.mainPart, 15);
        Near(new Vector3(10, 0, 0), door.transform.position);
        Assert.Equal(90, gate.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void SendMachineSwingsOnAMessageFlingsBodiesWhileSwingingAndSwingsBack()
    {
        s = Harness.EnterStage(0);
        // "from" lies right of org and "to" lies above it, so one swing turns the arm 90 degrees.
        var arm = Put<SendMachine>("Arm", 30);
        arm.orgPos = Put<Transform>("org", 30);
        arm.orgDirPos = Put<Transform>("from", 31);
        arm.targetDirPos = Put<Transform>("to", 30, 1);
        arm.sendAngleSpeed = arm.backAngleSpeed = 450;
        arm.power = 5;
        Collider2D box = Box(30, 1).GetComponent<Collider2D>();
        Engine.Frame();
        // Before any message the arm is idle, and a body inside it is not touched.
        arm.SendMessage("OnTriggerStay2D", box);
        Assert.Equal(Vector2.zero, V(box));

        // OnMessage starts the swing; a stay during it sets the body's velocity to the arm's up
        // vector times power 5.
        arm.OnMessage(null);
        Engine.Frame();
        arm.SendMessage("OnTriggerStay2D", box);
        Vector2 flung = V(box);
        Near(arm.transform.up * 5, flung);
        float most = 0;
        // Over 30 frames the angle peaks at exactly 90. After the second OnMessage at frame 12,
        // the arm ends within 5 degrees of its start, with a single "TrianglePopup" tone for the
        // whole cycle.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
            most = Math.Max(most, arm.transform.eulerAngles.z);
            if (i == 12)
            {
                arm.OnMessage(null);
            }
        }
        Assert.Equal(90, most, 3);
        Assert.True(Quaternion.Angle(Quaternion.identity, arm.transform.rotation) < 5);
        Assert.Equal(1, Tones("TrianglePopup"));
        // Once the arm is back at rest, a stay leaves the body's velocity as it was.
        arm.SendMessage("OnTriggerStay2D", box);
        Assert.Equal(flung, V(box));
    }

    [Fact]
    public void ForceScriptZoneAndWindPushTheirWays()
    {
        s = Harness.EnterStage(0);
        var rock = Put<ForceScript>("Rock", 40);
        Rigidbody2D body = rock.gameObject.AddComponent<Rigidbody2D>();
        // isInitStop makes the first frame leave the body Static, as checked after the frame.
        rock.isInitStop = true;
        rock.power = 3;
        // The direction child is rotated −90 degrees, so its up vector is (1, 0). OnMessage's
        // velocity of (3, 0) fits power 3 along that vector, with a negative, clockwise spin.
        rock.forceDirection = Scenes.Add<Transform>(rock.gameObject, "dir");
        rock.forceDirection.localPosition = new Vector3(0, 1, 0);
        rock.forceDirection.localRotation = Quaternion.Euler(0, 0, -90);
        var zone = Put<ForceZone>("Zone", 0);
        // The zone is turned 90 degrees, so its up vector is (−1, 0), the direction of the −0.2 x
        // change asserted for the trunk and the box.
        zone.transform.rotation = Quaternion.Euler(0, 0, 90);
        zone.power = 10;
        var wind = Put<WindZone>("Wind", 0, -2);
        wind.power = 10;
        wind.loopTime = 0.1f;
        var anim = Scenes.Add<ContinuityAnimation>(wind.gameObject, "anim");
        // box, on layer 10, gets pushed. player, on layer 8, must stay still under both the zone
        // and the wind.
        Collider2D box = Box(0).GetComponent<Collider2D>(), player = Box(0, 0, 8).GetComponent<Collider2D>();
        Engine.Frame();
        Assert.Equal(RigidbodyType2D.Static, body.bodyType);

        rock.OnMessage(null);
        Near(new Vector2(3, 0), body.velocity);
        Assert.True(body.angularVelocity < 0);

        Vector2 trunk = Trunk.velocity;
        // Before its OnMessage the wind, at y −2, adds nothing and its animation stays disabled,
        // so the only change comes from the zone.
        foreach (Collider2D c in new[] { s.mainPart, box, player })
        {
            zone.SendMessage("OnTriggerStay2D", c);
            wind.SendMessage("OnTriggerStay2D", c);
        }
        Near(trunk + new Vector2(-0.2f, 0), Trunk.velocity);
        Near(new Vector2(-0.2f, 0), V(box));
        Assert.Equal(Vector2.zero, V(player));
        Assert.False(anim.enabled);

        // OnMessage switches the wind on. The same stay now adds (0, 0.2) and enables the
        // animation. With audio allowed it plays "WindZone", which repeats within six frames at
        // loopTime 0.1.
        wind.OnPlayAudio(true);
        wind.OnMessage(null);
        wind.SendMessage("OnTriggerStay2D", box);
        Near(new Vector2(-0.2f, 0.2f), V(box));
        Assert.True(anim.enabled);
        Assert.Equal(1, Tones("WindZone"));
        Engine.Frames(6);
        Assert.Equal(2, Tones("WindZone"));
    }

    [Fact]
    public void BombLaunchedByAMessageClimbsHomesOnTheSenderAndBlastsOnTouchOrForce()
    {
        s = Harness.EnterStage(0);
        Bomb bomb = Blaster<Bomb>(6);
        // Rotated 90 degrees so its right vector points up; the projectile first climbs straight
        // from x 6.
        bomb.transform.rotation = Quaternion.Euler(0, 0, 90);
        bomb.isProjectile = true;
        bomb.currStartLineSpeed = 5;
        bomb.startMaxLineSpeed = 10;
        bomb.lineA = 100;
        bomb.maxLineHeight = 1;
        bomb.runSpeed = 8;
        // The toggle targets this bomb. still and box, at 60 and 62, are used only by the OnForce
        // blast further on.
        ToggleController toggle = Toggle(State("0"), bomb);
        Bomb still = Blaster<Bomb>(60);
        VehicleComponent box = Box(62);
        Engine.Frames(3);
        Near(new Vector3(6, 0, 0), bomb.transform.position);

        // The trunk position is captured at launch. After five frames x is unchanged and upward
        // speed has reached startMaxLineSpeed 10. After ten frames the bomb is at least
        // maxLineHeight 1 up, moves at runSpeed 8 toward that captured point, and faces along its
        // velocity.
        toggle.SendMessage("OnTriggerEnter2D", s.mainPart);
        Vector3 target = Trunk.position;
        Engine.Frames(5);
        Assert.Equal(6, bomb.transform.position.x, 3);
        Assert.True(V(bomb).y >= 10);
        Engine.Frames(5);
        Assert.True(bomb.transform.position.y >= 1);
        Assert.Equal(8, V(bomb).magnitude, 3);
        Near((target - bomb.transform.position).normalized, V(bomb).normalized);
        Near(V(bomb).normalized, bomb.transform.right);

        // A stay with the main part does not detonate the bomb, but a collider on layer 11 does.
        // The second stay after detonation adds no tone.
        bomb.SendMessage("OnTriggerStay2D", s.mainPart);
        Assert.Equal(0, Tones("Bomb"));
        Vector3 at = bomb.transform.position;
        BoxCollider2D ground = Put<BoxCollider2D>("Ground", 0, 0, 11);
        bomb.SendMessage("OnTriggerStay2D", ground);
        bomb.SendMessage("OnTriggerStay2D", ground);
        Assert.Equal(1, Tones("Bomb"));
        // OnForce detonates still. box, 2 units away, gets 20 × (1 − 2/4) = 10 along +x. A
        // "Hedan(Clone)" effect sits where the first bomb blew, and both bombs are gone after the
        // next frame.
        still.OnForce(Vector3.zero);
        Assert.Equal(2, Tones("Bomb"));
        Near(new Vector2(10, 0), V(box));
        Near(at, GameObject.Find("Hedan(Clone)").transform.position);
        Engine.Frame();
        Assert.True(bomb == null && still == null);
    }

    [Fact]
    public void LandMineBlastFallsOffWithDistanceChainsOnceAndLeavesItsEffect()
    {
        s = Harness.EnterStage(0);
        // next stands 3 units from mine, inside radius 4, so the blast sets it off too. That gives
        // two "Bomb" tones, and both mines are destroyed after one frame.
        LandMine mine = Blaster<LandMine>(100), next = Blaster<LandMine>(97);
        // Parts sit 1, 3 and 5 units away: 20 × (1 − 1/4) = 15, 20 × (1 − 3/4) = 5, and 5 units is
        // outside radius 4, so zero. other, on layer 0, is ignored even though it is 1 unit away.
        VehicleComponent near = Box(101), far = Box(103), outside = Box(105), other = Box(101, 0, 0);
        Engine.Frame();

        mine.OnMessage(null);
        Near(new Vector2(15, 0), V(near));
        Near(new Vector2(5, 0), V(far));
        Assert.Equal(Vector2.zero, V(outside));
        Assert.Equal(Vector2.zero, V(other));
        Assert.Equal(2, Tones("Bomb"));
        Near(mine.transform.position, GameObject.Find("DL_bz(Clone)").transform.position);
        Engine.Frame();
        Assert.True(mine == null && next == null);
        // The "DL_bz(Clone)" effect left at the mine's position is gone within 150 frames.
        Engine.Frames(150);
        Assert.Null(GameObject.Find("DL_bz(Clone)"));
    }

    [Fact]
    public void TntBlastsOnceAfterItsDelayAndFollowBombWhenAVehicleEnters()
    {
        s = Harness.EnterStage(0);
        TNT tnt = Blaster<TNT>(200);
        FollowBomb follow = Blaster<FollowBomb>(300);
        VehicleComponent a = Box(201), b = Box(301);
        Engine.Frame();

        // Repeated OnMessage calls and an OnForce within the delay yield a single blast: none
        // after three frames, one after eight. a, 1 unit away, gets 15.
        tnt.OnMessage(null);
        tnt.OnForce(Vector3.zero);
        Engine.Frame();
        tnt.OnMessage(null);
        Engine.Frames(2);
        Assert.Equal(0, Tones("Bomb"));
        Engine.Frames(5);
        Assert.Equal(1, Tones("Bomb"));
        Near(new Vector2(15, 0), V(a));
        Assert.True(tnt == null);

        // FollowBomb ignores OnForce and the finish collider. Two entries of the main part give
        // one blast after the delay; b, 1 unit away, gets 15, and the effect appears at the bomb's
        // x of 300.
        follow.OnForce(Vector3.one);
        follow.SendMessage("OnTriggerEnter2D", s.finish.GetComponent<Collider2D>());
        Engine.Frames(10);
        Assert.True(follow != null);
        follow.SendMessage("OnTriggerEnter2D", s.mainPart);
        follow.SendMessage("OnTriggerEnter2D", s.mainPart);
        Engine.Frames(8);
        Assert.True(follow == null);
        Near(new Vector2(15, 0), V(b));
        Near(new Vector3(300, 0, 0), GameObject.Find("Hedan(Clone)").transform.position);
        Assert.Equal(1, Tones("Bomb"));
    }

    [Fact]
    public void BridgeAndRopeBuildTheirChains()
    {
        s = Harness.EnterStage(0);
        // build makes a Bridge at (0, −10) with three children: a left stub at its origin, a right
        // stub at rightX, and a 1.5-wide hinged middle stub at x 1. The chain asserted later is
        // built from these in the first frame.
        Func<float, GameObject> build = rightX =>
        {
            var built = Put<Bridge>("Bridge", 0, -10).gameObject;
            Scenes.Add<Rigidbody2D>(built, "stubL");
            Scenes.Add<Rigidbody2D>(built, "stubR").transform.localPosition = new Vector3(rightX, 0, 0);
            HingeJoint2D stub = Scenes.Add<HingeJoint2D>(built, "stubM");
            stub.gameObject.AddComponent<Rigidbody2D>();
            stub.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1);
            stub.transform.localPosition = new Vector3(1, 0, 0);
            return built;
        };
        // With the right stub at 10, the bridge gains node1 to node6, nine children in all. node6
        // sits on the right stub with two hinges, one to node5 and one to the right stub, and
        // middle hinges to the left stub. With the right stub at 1, middle's second hinge goes
        // straight to the right stub.
        GameObject bridge = build(10), plank = build(1);
        Rigidbody2D left = bridge.transform.Find("stubL").GetComponent<Rigidbody2D>(), right = bridge.transform.Find("stubR").GetComponent<Rigidbody2D>();
        HingeJoint2D middle = bridge.transform.Find("stubM").GetComponent<HingeJoint2D>();
        // Spacing 0.5 shows as n3 at (0, −1.5) under the rope, which moves onto Top. n0 is fixed
        // to Top and n7 to Bottom, and n7 ends at Bottom's position.
        var rope = Put<Rope>("Rope", 0).gameObject;
        rope.GetComponent<Rope>().ropeSpacing = 0.5f;
        rope.GetComponent<Rope>().ropeStrength = 70;
        Rigidbody2D top = Put<Rigidbody2D>("Top", 50, 10), bottom = Put<Rigidbody2D>("Bottom", 50, 5);
        Scenes.Add<FixedJoint2D>(rope, "n0").connectedBody = top;
        for (int i = 1; i < 8; i++)
        {
            Scenes.Add<HingeJoint2D>(rope, "n" + i).gameObject.AddComponent<Rigidbody2D>();
        }
        Scenes.Add<FixedJoint2D>(rope, "n7").connectedBody = bottom;
        Engine.Frame();

        Assert.Equal(9, bridge.transform.childCount);
        Transform last = bridge.transform.Find("node6");
        Near(new Vector3(10, 0, 0), last.localPosition);
        Assert.Same(left, middle.connectedBody);
        Assert.Same(middle.GetComponent<Rigidbody2D>(), bridge.transform.Find("node1").GetComponent<HingeJoint2D>().connectedBody);
        HingeJoint2D[] ends = last.GetComponents<HingeJoint2D>();
        Assert.Same(bridge.transform.Find("node5").GetComponent<Rigidbody2D>(), ends[0].connectedBody);
        Assert.Same(right, ends[1].connectedBody);
        Assert.Same(plank.transform.Find("stubR").GetComponent<Rigidbody2D>(), plank.transform.Find("stubM").GetComponents<HingeJoint2D>()[1].connectedBody);

        Near(top.transform.position, rope.transform.position);
        Near(new Vector3(0, -1.5f, 0), rope.transform.Find("n3").localPosition);
        Near(bottom.transform.position, rope.transform.Find("n7").position);
        Assert.Same(rope.transform.GetChild(1).GetComponent<Rigidbody2D>(), rope.transform.Find("n2").GetComponent<HingeJoint2D>().connectedBody);
        // After 155 frames n6 has lost its hinge while n5 still has its own.
        Engine.Frames(155);
        Assert.Null(rope.transform.Find("n6").GetComponent<HingeJoint2D>());
        Assert.NotNull(rope.transform.Find("n5").GetComponent<HingeJoint2D>());
    }

    /// <summary>
    /// Builds a self-starting mover on a body at x. It goes to x + 2 at speed 10 and back at speed
    /// 5, with 0.1 s start and back delays.
    /// </summary>
    private static T Actor<T>(float x) where T : ActorController
    {
        T actor = Put<Rigidbody2D>("Hazard", x).gameObject.AddComponent<T>();
        actor.endPos = Put<Transform>("end", x + 2);
        actor.startDelayTime = actor.backDelayTime = 0.1f;
        actor.sendMoveSpeed = 10;
        actor.backMoveSpeed = 5;
        actor.isSelf = true;
        return actor;
    }

    [Fact]
    public void HazardWaitsRunsSnapsDwellsAndReturnsAndTheLiftStartsOnContact()
    {
        s = Harness.EnterStage(0);
        // The 60 sampled x values show the cycle. The hazard is still at frame 4 and at 401 by
        // frame 12. It holds at exactly 402 for at least five frames and is back at 400 at frames
        // 43 and 49 after the slower return. It is moving again by frame 56.
        ActorController hazard = Actor<ActorController>(400);
        hazard.isDamage = true;
        hazard.damage = 5;
        LiftActorController lift = Actor<LiftActorController>(450);
        var xs = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            xs.Add(hazard.transform.position.x);
        }
        Assert.Equal(400, xs[4]);
        Assert.Equal(401, xs[12], 3);
        Assert.Equal(402, xs.Max());
        Assert.True(xs.Count(x => x == 402) >= 5);
        Assert.True(xs[43] == 400 && xs[49] == 400 && xs[56] > 400);
        // The lift, though also isSelf, has not moved by itself and waits for the main part.
        Assert.Equal(450, lift.transform.position.x);

        // A collision with the main part deals damage 5, taking blood from 100 to 95.
        hazard.SendMessage("OnCollisionEnter2D", new Collision2D(s.mainPart.gameObject));
        Assert.Equal(95, Character.Instance.Blood);
        // After entry the lift is still at 450 after four frames and at 452 forty frames later. A
        // second entry returns it within thirty frames.
        lift.SendMessage("OnTriggerEnter2D", s.mainPart);
        Engine.Frames(4);
        Assert.Equal(450, lift.transform.position.x);
        Engine.Frames(40);
        Assert.Equal(452, lift.transform.position.x);
        lift.SendMessage("OnTriggerEnter2D", s.mainPart);
        Engine.Frames(30);
        Assert.Equal(450, lift.transform.position.x);
    }

    [Fact]
    public void ListenRangeFollowsTheMainPartThenLocksOn()
    {
        s = Harness.EnterStage(0);
        // With time stopped, entry moves the device to (0, 2.8) and the range follows it, and exit
        // keeps that point. Time.timeScale is global, so it goes back to 1, after which the device
        // returns to (0, 3). After an entry held for 11 frames, the device tracks the trunk even
        // after exit, ending at the trunk's new (5, 0).
        var range = Put<ListenRange>("Range", 0, 3);
        range.device = Put<Transform>("Device", 0, 3);
        Engine.Frame();

        Send(range, "OnTriggerEnter2D", s.mainPart);
        Time.timeScale = 0;
        Engine.Frame();
        Near(new Vector3(0, 2.8f, 0), range.device.position);
        Near(range.device.position, range.transform.position);
        Send(range, "OnTriggerExit2D", s.mainPart);
        Near(new Vector3(0, 2.8f, 0), range.device.position);
        Time.timeScale = 1;
        Engine.Frame();
        Near(new Vector3(0, 3, 0), range.device.position);
        Send(range, "OnTriggerEnter2D", s.mainPart, 11);
        range.SendMessage("OnTriggerExit2D", s.mainPart);
        Trunk.position = new Vector2(5, 0);
        Engine.Frame();
        Near(new Vector3(5, 0, 0), range.device.position);
    }

    [Fact]
    public void PopupLiftChargesThenLaunchesAndPressDeviceCyclesUntilResetByStart()
    {
        s = Harness.EnterStage(0);
        var pad = Put<PopupLift>("Pad", 0, -1);
        pad.gameObject.AddComponent<Rigidbody2D>();
        pad.power = 10;
        pad.delayTime = 0.1f;
        Engine.Frame();

        // The first four stays only charge: the pad stays still and the trunk is unchanged. Two
        // more stays and the pad rises at 60 while the trunk is still untouched. Two after that
        // add power 10 upward to the trunk.
        Vector2 v = Trunk.velocity;
        Stay(pad, s.mainPart, 4);
        Assert.Equal(Vector2.zero, V(pad));
        Near(v, Trunk.velocity);
        Stay(pad, s.mainPart, 2);
        Near(new Vector2(0, 60), V(pad));
        Near(v, Trunk.velocity);
        Stay(pad, s.mainPart, 2);
        Near(v + new Vector2(0, 10), Trunk.velocity);
        Stay(pad, s.mainPart, 2);
        // Exit does not stop the pad, and staying again for five frames plus one more frame moves
        // it up at 120. After the next exit a single stay adds nothing to the trunk, so charging
        // starts over.
        Send(pad, "OnTriggerExit2D", s.mainPart, 5);
        Near(new Vector2(0, 60), V(pad));
        Stay(pad, s.mainPart, 5);
        Engine.Frame();
        Near(new Vector2(0, 120), V(pad));
        Send(pad, "OnTriggerExit2D", s.mainPart);
        v = Trunk.velocity;
        Stay(pad, s.mainPart);
        Near(v, Trunk.velocity);

        // The press is still for three frames, and ten frames later it rises at 10 or more, then
        // loses 1 each frame. A collider named "end" costs the same 1, while one named "start"
        // leaves the velocity unchanged over three frames.
        var press = Put<PressDevice>("Press", 70);
        press.gameObject.AddComponent<Rigidbody2D>();
        press.sendIntervalTime = press.sendPowerLastTime = 0.1f;
        press.sendPower = 100;
        press.backPower = 50;
        Engine.Frames(3);
        Assert.Equal(Vector2.zero, V(press));
        Engine.Frames(10);
        float up = V(press).y;
        Assert.True(up >= 10);
        Engine.Frame();
        Assert.Equal(up - 1, V(press).y, 3);
        Send(press, "OnTriggerEnter2D", Put<BoxCollider2D>("end", 0));
        Assert.Equal(up - 2, V(press).y, 3);
        Send(press, "OnTriggerEnter2D", Put<BoxCollider2D>("start", 0), 3);
        Assert.Equal(up - 2, V(press).y, 3);
    }

    [Fact]
    public void ToggleAndTriggerPostTheirEventsMessageTargetsAndCountDown()
    {
        s = Harness.EnterStage(0);
        var heard = new List<object>();
        // The listener records each post's sender, so both the count and the sources can be
        // checked.
        XJEventManager.Instance.AddListener("LeftArmBroke", (sender, args) => heard.Add(sender));
        var rock = Put<ForceScript>("Rock", 80);
        rock.gameObject.AddComponent<Rigidbody2D>();
        rock.forceDirection = rock.transform;
        rock.power = 1;
        ToggleController toggle = Toggle(State("0"));
        toggle.triggerEvent = "LeftArmBroke";
        // Three triggers share the event and the rock target, with triggerTime 2, −1 and 0.
        var triggers = new[] { 2, -1, 0 }.Select(n =>
        {
            var t = Put<TriggerController>("Trigger", 0);
            t.triggerTime = n;
            t.triggerEvent = "LeftArmBroke";
            t.touchBody = "mainPart";
            t.delayTriggerTime = t.delaySingleTriggerTime = 0.1f;
            t.targets.Add(rock.gameObject);
            return t;
        }).ToArray();
        Engine.Frame();

        // The finish collider is ignored; the main part makes the toggle post once, as the sender.
        Send(toggle, "OnTriggerEnter2D", s.finish.GetComponent<Collider2D>());
        Send(toggle, "OnTriggerEnter2D", s.mainPart);
        Assert.Equal(new object[] { toggle }, heard);
        heard.Clear();
        // After four stays, triggers[0] has pushed the rock once along the rock's own up vector,
        // (0, 1), but its event arrives two frames later.
        Stay(triggers[0], s.finish.GetComponent<Collider2D>());
        Stay(triggers[0], s.mainPart, 4);
        Near(new Vector2(0, 1), V(rock));
        Assert.Empty(heard);
        Engine.Frames(2);
        Assert.Equal(new object[] { triggers[0] }, heard);
        // Each trigger gets six frames of stays twice. heard goes from 1 to 6: triggers[0], with
        // triggerTime 2, fires once more and is destroyed, while the other two fire twice each.
        // The rock gains 1 per firing, reaching 6.
        foreach (TriggerController t in triggers.Concat(triggers))
        {
            Send(t, "OnTriggerStay2D", s.mainPart, 6);
        }
        Assert.True(triggers[0] == null && triggers[1] != null && triggers[2] != null);
        Assert.Equal(6, heard.Count);
        Near(new Vector2(0, 6), V(rock));

        // After 1000 damage to the main part, neither the toggle nor triggers[1] posts the event,
        // yet the rock is still pushed, to 7.
        s.mainPart.GetComponent<BodyComponent>().OnDamage(1000);
        toggle.SendMessage("OnTriggerEnter2D", s.mainPart);
        Send(triggers[1], "OnTriggerStay2D", s.mainPart, 6);
        Assert.Equal(6, heard.Count);
        Near(new Vector2(0, 7), V(rock));

        // With only targets and delays set, eight stays push the rock once, to 8, and the trigger
        // is destroyed.
        var once = Put<TriggerController>("Once", 0);
        once.targets.Add(rock.gameObject);
        once.delaySingleTriggerTime = 0.02f;
        once.delayTriggerTime = 0.1f;
        Engine.Frame();
        Stay(once, s.mainPart, 8);
        Assert.True(once == null);
        Near(new Vector2(0, 8), V(rock));
    }

    [Fact]
    public void CanPlayAudioListerMoveAudioAndOnGroundSwitchAndPlaySounds()
    {
        s = Harness.EnterStage(0);
        ActorController actor = Actor<ActorController>(500);
        // Not self-starting and with no start delay, the actor moves only while its collider is
        // inside the CanPlay area. Its body is asleep after exit.
        actor.isSelf = false;
        actor.startDelayTime = 0;
        actor.audioName = "TouchNeedle";
        actor.loopTime = 0.1f;
        Collider2D body = actor.gameObject.AddComponent<BoxCollider2D>();
        var wind = Put<WindZone>("Wind", 0);
        var area = Put<CanPlay>("Area", 0);
        var lister = Put<AudioLister>("Lister", 0);
        lister.objs = new[] { actor.gameObject, wind.gameObject };
        var stone = Put<MoveAudioScript>("Stone", 0);
        Rigidbody2D rolling = stone.gameObject.AddComponent<Rigidbody2D>();
        var ground = Put<OnGround>("Ground", 0);
        Engine.Frames(5);
        Assert.Equal(500, actor.transform.position.x);

        Send(area, "OnTriggerEnter2D", body, 3);
        Assert.True(actor.transform.position.x > 500);
        Send(area, "OnTriggerExit2D", body);
        float x = actor.transform.position.x;
        Engine.Frames(3);
        Assert.Equal(x, actor.transform.position.x);
        Assert.False(actor.GetComponent<Rigidbody2D>().IsAwake());

        // The lister ignores the finish collider. Entry of the main part plays one sound for each
        // listed object. While the main part is inside, the actor moving in the area repeats
        // "TouchNeedle" at loopTime 0.1, and after exit no more plays.
        lister.SendMessage("OnTriggerEnter2D", s.finish.GetComponent<Collider2D>());
        Assert.Equal(0, Tones("WindZone") + Tones("TouchNeedle"));
        lister.SendMessage("OnTriggerEnter2D", s.mainPart);
        Assert.Equal(1, Tones("WindZone"));
        Assert.Equal(1, Tones("TouchNeedle"));
        Send(area, "OnTriggerEnter2D", body, 6);
        Assert.True(Tones("TouchNeedle") >= 2);
        Send(lister, "OnTriggerExit2D", s.mainPart);
        int played = Tones("TouchNeedle");
        Engine.Frames(10);
        Assert.Equal(played, Tones("TouchNeedle"));

        // Rolling at speed 1, the stone plays "Stone" once between frames 40 and 80. Once stopped,
        // it plays again within 150 frames.
        rolling.velocity = new Vector2(1, 0);
        Engine.Frames(40);
        Assert.Equal(0, Tones("Stone"));
        Engine.Frames(40);
        Assert.Equal(1, Tones("Stone"));
        rolling.velocity = Vector2.zero;
        Engine.Frames(150);
        Assert.Equal(2, Tones("Stone"));
        ground.SendMessage("OnCollisionEnter2D", new Collision2D(s.mainPart.gameObject));
        Assert.Equal(1, Tones("OnGround"));
    }

    [Fact]
    public void CameraShakesForItsTimeThenFollowsAndZoomRestoresTimeScale()
    {
        s = Harness.EnterStage(0);
        var go = new GameObject("Main Camera");
        Camera camera = go.AddComponent<Camera>();
        CameraMove move = go.AddComponent<CameraMove>();
        // CameraMove registers itself as Instance on creation and leaves the camera at size 3.9.
        move.moveToPlayerConfig = new CameraMoveToPlayerConfig { orthogMin = 3, orthogMax = 6 };
        move.smallCameraShakeConfig = new CameraShakeConfig { shakeTime = 0.1f };
        move.zoomConfig = new ZoomConfig { zoomTime = 0.1f };
        Assert.Same(move, CameraMove.Instance);
        Assert.Equal(3.9f, camera.orthographicSize);

        // Each stored size fits the argument times orthogMax 6, clamped to [3, 6]: 2 gives 12 and
        // then 6, 0.2 gives 1.2 and then 3, 0.6 gives 3.6. During the shake the call leaves 3
        // unchanged.
        move.SetCameraMode(CameraMode.FollowTarget, s.mainPart.transform);
        move.SetOrthSize(2);
        Assert.Equal(6f, OrthSize(move));
        move.SetOrthSize(0.2f);
        Assert.Equal(3f, OrthSize(move));
        move.SetCameraSmallShake();
        move.SetOrthSize(0.6f);
        Assert.Equal(3f, OrthSize(move));
        // The shake lasts shakeTime 0.1: the mode is still Shake after four frames and back to
        // FollowTarget after six.
        Engine.Frames(4);
        Assert.Equal(CameraMode.Shake, move.CameraMode);
        Engine.Frames(2);
        Assert.Equal(CameraMode.FollowTarget, move.CameraMode);
        move.SetOrthSize(0.6f);
        Assert.Equal(3.6f, OrthSize(move), 3);

        // Zoom at time scale 0.5 lasts more than eight frames. Then the mode returns to
        // FollowTarget and Time.timeScale to 1.
        TimeManager.Instance.SetTimeScale(0.5f);
        move.SetCameraMode(CameraMode.Zoom);
        Engine.Frames(8);
        Assert.Equal(CameraMode.Zoom, move.CameraMode);
        Engine.Frames(4);
        Assert.Equal(CameraMode.FollowTarget, move.CameraMode);
        Assert.Equal(1f, Time.timeScale);
    }
}
