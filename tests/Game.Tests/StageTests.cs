/*
 * Tests play inside a stage: the on-screen controls and timer, pause and victory, the rider's
 * injury and death, and the three vehicles. Harness.EnterStage(n), or the local Enter, chooses
 * character n on the home view and clicks its first stage; Scenes.stage then exposes rider,
 * vehicle, finish and mainPart. Keys sets the state of every KeyCode and steps one frame, Break
 * zeroes a joint's breakForce and steps one frame, and Hear records posted XJEventManager events.
 * Dispose removes every listener Hear added. Expected angular velocities use a 0.02 step, the same
 * per-frame time that makes 50 frames add one second to the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZendaRa;
using Xunit;

public class StageTests : IDisposable
{
    /// <summary>
    /// Each listener is kept with its key so Dispose can remove exactly what Hear added from the
    /// shared event manager.
    /// </summary>
    private readonly List<(string, EventHandler)> listeners = new List<(string, EventHandler)>();

    public void Dispose()
    {
        // xUnit calls Dispose after each test, so handlers never fire into a later test's list.
        listeners.ForEach(l => XJEventManager.Instance.RemoveListener(l.Item1, l.Item2));
    }

    /// <summary>Records the names of these events as they are posted.</summary>
    private List<string> Hear(params string[] keys)
    {
        var heard = new List<string>();
        foreach (string key in keys)
        {
            // foreach gives each iteration its own key variable, so every listener records its own
            // event name.
            EventHandler listener = (sender, args) => heard.Add(key);
            XJEventManager.Instance.AddListener(key, listener);
            listeners.Add((key, listener));
        }
        return heard;
    }

    /// <summary>Enters the stage with head and trunk holding two burst pieces each, as the rider's prefab would.</summary>
    private static Stage Enter(int character)
    {
        // Runs when the stage scene has loaded and before the tests touch it, so head and trunk
        // already carry two burst sprites each.
        UnityAction<Scene, LoadSceneMode> pieces = (scene, mode) =>
        {
            foreach (string part in new[] { "shenti/tou/tou/tou", "shenti/shenti/shenti" })
            {
                Part<BodyComponent>(part).injuredSpriteUnion = new InuredSpriteUnion { explodeInjuredSpriteList = new List<Sprite> { Resources.Load<Sprite>("Art/a"), Resources.Load<Sprite>("Art/b") } };
            }
        };
        HomeSceneView home = Harness.Boot();
        home.Characters[character].onClick.Invoke();
        SceneManager.sceneLoaded += pieces;
        // The array is indexed by character to pick that character's list; its first button is the
        // open stage.
        new[] { home.Levels_1, home.Levels_2, home.Levels_3, home.Levels_4 }[character][0].onClick.Invoke();
        Engine.Frames(3);
        // Unhooked at once so later loads, such as a second Enter, are not changed.
        SceneManager.sceneLoaded -= pieces;
        return Scenes.stage;
    }

    private static T Part<T>(string path)
    {
        // Paths are relative to the rider's "Player/pigu/" node.
        return Scenes.stage.rider.transform.Find("Player/pigu/" + path).GetComponent<T>();
    }

    private static T[] Of<T>(string vehiclePath)
    {
        return Scenes.stage.vehicle.transform.Find(vehiclePath).GetComponents<T>();
    }

    /// <summary>Holds exactly these keys for one frame.</summary>
    private static void Keys(params KeyCode[] keys)
    {
        // Every key is written on every call, so a key left out of the arguments is released, not
        // left held from the last call.
        foreach (KeyCode key in Enum.GetValues<KeyCode>())
        {
            Input.SetKey(key, keys.Contains(key));
        }
        Engine.Frame();
    }

    private static void Break(string path)
    {
        // A breakForce of 0 makes the joint break on the next physics step, hence the frame.
        Part<Joint2D>(path).breakForce = 0;
        Engine.Frame();
    }

    private static void Win(Stage stage)
    {
        // Calls the trigger handler by name with the main part, so no physics overlap is needed to
        // win.
        stage.finish.SendMessage("OnTriggerStay2D", stage.mainPart);
        Engine.Frame();
    }

    [Fact]
    public void HeldControlsSetTheFlagsAndTimeCountsUntilTheWin()
    {
        Stage stage = Harness.EnterStage(1);
        FightSceneView view = FightSceneView.Instance;
        string[] names = { "TurnLeft", "TurnRight", "Forward", "Back", "Special1", "Special2", "Special3" };
        Func<bool>[] flags = { () => view.turnLeft, () => view.turnRight, () => view.moveForward, () => view.moveBack, () => view.special1Down, () => view.special2Down, () => view.special3Down };
        // Each control must set exactly its own flag while held and clear all of them on release.
        foreach (string name in names)
        {
            EventTrigger control = view.transform.Find(name).GetComponent<EventTrigger>();
            control.OnPointerDown(new PointerEventData(null));
            // Keeps the names whose flag reads true; only the pressed control's name may remain.
            Assert.Equal(new[] { name }, names.Where((n, i) => flags[i]()));
            control.OnPointerUp(new PointerEventData(null));
            Assert.DoesNotContain(flags, f => f());
        }

        float used = view.usedTime;
        // 50 frames add one second, so each frame counts 0.02 s; the check uses three decimal
        // places.
        Engine.Frames(50);
        Assert.Equal(used + 1f, view.usedTime, 3);
        // After the win the timer stops, so 20 more frames change nothing.
        Win(stage);
        used = view.usedTime;
        Engine.Frames(20);
        Assert.Equal(used, view.usedTime);
    }

    [Fact]
    public void PauseStopsTimeUntilContinueAndRestartsOrGoesHome()
    {
        Stage stage = Harness.EnterStage(1);
        string scene = SceneManager.GetActiveScene().name;
        // Pause sets timeScale to 0, which freezes the timer over 10 frames.
        FightSceneView.Instance.transform.Find("Pause").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0, Time.timeScale);
        Assert.True(Harness.Logged("Audio: ButtonClick"));
        float used = FightSceneView.Instance.usedTime;
        Engine.Frames(10);
        Assert.Equal(used, FightSceneView.Instance.usedTime);
        // Continue puts timeScale back to 1 and removes the pause view after a frame, and the
        // timer runs again.
        PauseGameView.Instance.KeepGoing_Button.onClick.Invoke();
        Engine.Frame();
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("Canvas/PauseGameView(Clone)"));
        Assert.True(FightSceneView.Instance.usedTime > used);

        FightSceneView.Instance.transform.Find("Pause").GetComponent<Button>().onClick.Invoke();
        // Restart reloads the same scene with a new Stage and must reset the timeScale that pause
        // set to 0.
        PauseGameView.Instance.Restart_Button.onClick.Invoke();
        Engine.Frames(2);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.NotSame(stage, Scenes.stage);
        Assert.Equal(1, Time.timeScale);

        FightSceneView.Instance.transform.Find("Pause").GetComponent<Button>().onClick.Invoke();
        // Return to menu also restores timeScale, or the home scene would stay frozen.
        PauseGameView.Instance.ReturnMenu_Button.onClick.Invoke();
        Engine.Frames(2);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void FinishWinsAndShowsTheTimeWithRestartAndReturn()
    {
        Stage stage = Harness.EnterStage(0);
        string scene = SceneManager.GetActiveScene().name;
        // 30 frames at 0.02 s make 0.6 s; the range leaves room for the frames around entry and
        // the win.
        Engine.Frames(30);
        Win(stage);
        Assert.True(FightSceneManager.instance.isWin);
        // The victory view appears one frame after isWin is set.
        Engine.Frame();
        VectoryView victory = GameObject.Find("Canvas/VectoryView(Clone)").GetComponent<VectoryView>();
        // The time label uses the default float ToString of usedTime.
        Assert.Equal(FightSceneView.Instance.usedTime.ToString(), victory.timeText.text);
        Assert.InRange(FightSceneView.Instance.usedTime, 0.6f, 0.7f);

        victory.RestartButton.onClick.Invoke();
        Engine.Frames(2);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.NotSame(stage, Scenes.stage);
        // A restart clears isWin, so the new stage can be won again.
        Assert.False(FightSceneManager.instance.isWin);
        Win(Scenes.stage);
        Engine.Frame();
        GameObject.Find("Canvas/VectoryView(Clone)").GetComponent<VectoryView>().ReturnButton.onClick.Invoke();
        Engine.Frames(2);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ArrowsOrFlagsDriveTheLimbMotorsByDirection()
    {
        Character rider = Harness.EnterStage(0).rider;
        HingeJoint2D[] limbs = { rider.littleArm_Left, rider.bigArm_Right, rider.thigh_Left, rider.leg_Right };
        // Each motor reads as "speed/torque", or "off" when the joint's motor is disabled.
        Func<string> motors = () => string.Join(" ", limbs.Select(j => j.useMotor ? j.motor.motorSpeed + "/" + j.motor.maxMotorTorque : "off"));

        Keys(KeyCode.LeftArrow);
        // Each direction has its own sign pattern at torque 500: bigArm_Right is 150 for left and
        // -150 for right and back.
        Assert.Equal("200/500 150/500 100/500 100/500", motors());
        Keys();
        Assert.Equal("off off off off", motors());
        // Setting an on-screen flag drives the motors with no key held.
        FightSceneView.Instance.turnRight = true;
        Keys();
        Assert.Equal("-200/500 -150/500 100/500 -100/500", motors());
        FightSceneView.Instance.turnRight = false;
        Keys(KeyCode.DownArrow);
        Assert.Equal("200/500 -150/500 -100/500 100/500", motors());
    }

    /// <summary>A flag with a key, Z to let go, and a dead rider who takes no input.</summary>
    [Fact]
    public void KeysJoinTheFlagsZFreesTheSeatAndTheDeadTakeNoInput()
    {
        Character rider = Harness.EnterStage(0).rider;
        HingeJoint2D arm = rider.bigArm_Right;
        // Back flag and left key together give back's -150, not left's 150.
        FightSceneView.Instance.moveBack = true;
        Keys(KeyCode.LeftArrow);
        Assert.Equal(-150, arm.motor.motorSpeed);
        FightSceneView.Instance.moveBack = false;
        // Left flag and right key together give left's 150, not right's -150.
        FightSceneView.Instance.turnLeft = true;
        Keys(KeyCode.RightArrow);
        Assert.Equal(150, arm.motor.motorSpeed);
        FightSceneView.Instance.turnLeft = false;

        // While seated, every rider part sits on the "vehicle" layer.
        BodyComponent[] parts = rider.GetComponentsInChildren<BodyComponent>();
        Assert.All(parts, p => Assert.Equal(LayerMask.NameToLayer("vehicle"), p.gameObject.layer));
        var heard = Hear("OutOfVehicle");
        // Z removes the FixedJoint2D on pigu and both datui parts, moves every part to the
        // "player" layer and posts OutOfVehicle.
        Keys(KeyCode.Z);
        Assert.All(new[] { "pigu/pigu", "datui1/datui1/datui1", "datui2/datui2/datui2" }, p => Assert.Empty(Part<Transform>(p).GetComponents<FixedJoint2D>()));
        Assert.All(parts, p => Assert.Equal(LayerMask.NameToLayer("player"), p.gameObject.layer));
        Assert.Contains("OutOfVehicle", heard);

        Keys(KeyCode.LeftArrow);
        // 100 damage on the trunk kills the rider. The later right key and the release leave the
        // motor where it was before death, on at 150.
        Part<BodyComponent>("shenti/shenti/shenti").OnDamage(100);
        Keys(KeyCode.RightArrow);
        Keys();
        Assert.True(arm.useMotor);
        Assert.Equal(150, arm.motor.motorSpeed);
    }

    [Fact]
    public void BloodAtZeroKillsOnceWithTheCharactersToneAndLeavesTheVehicle()
    {
        Stage stage = Harness.EnterStage(1);
        var heard = Hear("PlayerDead", "OutOfVehicle");
        BodyComponent trunk = stage.mainPart.GetComponent<BodyComponent>();
        // 99 damage leaves the rider alive; the next 1 kills. The extra 10 posts nothing more, so
        // death fires once.
        trunk.OnDamage(99);
        Assert.Empty(heard);
        trunk.OnDamage(1);
        trunk.OnDamage(10);
        // OutOfVehicle is posted before PlayerDead.
        Assert.Equal(new[] { "OutOfVehicle", "PlayerDead" }, heard);
        Assert.True(stage.rider.CharacterDead);
        // With character 1 the death sound key is playerDead2, logged once.
        Assert.Single(Harness.Log, "Audio: playerDead2");
        float used = FightSceneView.Instance.usedTime;
        // One frame later the seat and handle joints are gone and the timer has stopped.
        Engine.Frame();
        Assert.Empty(Of<FixedJoint2D>("Vehicle1/cheshen/cheshen/cheshen"));
        Assert.Empty(Of<SpringJoint2D>("Vehicle1/cheshen/chegan/chegan/chegan"));
        Assert.Equal(used, FightSceneView.Instance.usedTime);
    }

    [Fact]
    public void AfterAWinNoBlowPostsPlayerDead()
    {
        // Enter is used so head and trunk have burst pieces, which lets the strong force below
        // actually burst the head.
        Stage stage = Enter(1);
        Win(stage);
        var heard = Hear("PlayerDead");
        BodyComponent head = Part<BodyComponent>("shenti/tou/tou/tou");
        head.OnDamage(500);
        head.OnForce(new Vector3(0, 500, 1));
        Break("shenti/tou/tou/tou");
        // Once the stage is won, none of these blows posts PlayerDead or marks the rider dead.
        Assert.Empty(heard);
        Assert.False(stage.rider.CharacterDead);
    }

    [Fact]
    public void BrokenJointsPostTheSideInjureBothPartsAndReleaseTheRope()
    {
        Stage stage = Harness.EnterStage(1);
        var heard = Hear("LeftArmBroke", "RightArmBroke", "LeftLegBroke", "RightLegBroke", "PlayerDead");
        BodyComponent thigh = Part<BodyComponent>("datui1/datui1/datui1");
        // Breaking the seat joint on datui1 logs the missing-config message as it stands, leaves
        // the thigh Complete and posts no event.
        thigh.GetComponent<FixedJoint2D>().breakForce = 0;
        Engine.Frame();
        Assert.True(Harness.Logged("不存在此关节的配置数据datui1"));
        Assert.Equal(BodyComponent.BodyCompoonentStatus.Complete, thigh.Status);
        Assert.Empty(heard);

        BodyComponent arm = Part<BodyComponent>("shenti/dabi1/dabi1/dabi1"), trunk = stage.mainPart.GetComponent<BodyComponent>();
        // An inactive child registered as the brokenRope of the "dabi1" joint entry; the checks
        // below expect it unparented and active.
        GameObject rope = new GameObject("Rope");
        rope.transform.SetParent(arm.transform);
        rope.SetActive(false);
        stage.rider.jointObjectList.Find(j => j.name == "dabi1").brokenRope = rope;
        // Gives the trunk its injured sprites so the combined state can be checked by sprite name.
        trunk.injuredSpriteUnion.bottomInjuredSprite = Resources.Load<Sprite>("Art/bottom");
        trunk.injuredSpriteUnion.bothInjuredSprite = Resources.Load<Sprite>("Art/both");
        // Seven breaks give six events: parts numbered 1 post the Right events and 2 the Left, and
        // the trunk break posts none.
        foreach (string path in new[] { "shenti/dabi1/dabi1/dabi1", "shenti/dabi1/xiaobi1/xiaobi1/xiaobi1", "shenti/dabi2/xiaobi2/xiaobi2/xiaobi2", "datui1/datui1/datui1", "datui2/xiaotui2/xiaotui2/xiaotui2", "shenti/shenti/shenti", "shenti/dabi2/dabi2/dabi2" })
        {
            Break(path);
        }
        Assert.Equal(new[] { "RightArmBroke", "RightArmBroke", "LeftArmBroke", "RightLegBroke", "LeftLegBroke", "LeftArmBroke" }, heard);
        Assert.Equal(BodyComponent.BodyCompoonentStatus.TopInjured, Part<BodyComponent>("shenti/dabi1/xiaobi1/xiaobi1/xiaobi1").Status);
        // An extra TopInjured break on an arm that is already injured turns it BothInjured.
        arm.BodyJointBreak(InjuredType.TopInjured, null);
        Assert.Equal(BodyComponent.BodyCompoonentStatus.BothInjured, arm.Status);
        Assert.Equal(BodyComponent.BodyCompoonentStatus.BothInjured, trunk.Status);
        Assert.Equal("both", trunk.SpriteRenderer.sprite.name);
        Assert.Null(rope.transform.parent);
        Assert.True(rope.activeSelf);

        // Breaking the head joint kills, so PlayerDead comes last.
        Break("shenti/tou/tou/tou");
        Assert.Equal("PlayerDead", heard.Last());
        Assert.True(stage.rider.CharacterDead);
    }

    [Fact]
    public void CharacterZeroPostsNoLimbEvents()
    {
        Harness.EnterStage(0);
        var heard = Hear("LeftArmBroke", "RightArmBroke", "LeftLegBroke", "RightLegBroke");
        // For character 0 the breaks still injure the part but post no limb event.
        Break("shenti/dabi1/dabi1/dabi1");
        Break("datui2/xiaotui2/xiaotui2/xiaotui2");
        Assert.Empty(heard);
        Assert.Equal(BodyComponent.BodyCompoonentStatus.TopInjured, Part<BodyComponent>("shenti/dabi1/dabi1/dabi1").Status);
    }

    [Fact]
    public void BodyPartsTakeScaledDamageBleedAndHeadOrTrunkBurst()
    {
        Stage stage = Enter(1);
        var heard = Hear("PlayerDead");
        BodyComponent arm = Part<BodyComponent>("shenti/dabi1/xiaobi1/xiaobi1/xiaobi1"), head = Part<BodyComponent>("shenti/tou/tou/tou"), trunk = stage.mainPart.GetComponent<BodyComponent>();
        // The expected 80 follows from 10 damage times an endurance of 2, taken from 100.
        arm.damageEndurance = 2;
        arm.OnDamage(10);
        Assert.Equal(80, stage.rider.Blood);

        // An inactive "Blood(Clone)" child; the joint break switches it on.
        GameObject blood = new GameObject("Blood(Clone)");
        blood.transform.SetParent(arm.transform);
        blood.SetActive(false);
        arm.bloodingTime = 1;
        Break("shenti/dabi1/xiaobi1/xiaobi1/xiaobi1");
        Assert.True(blood.activeSelf);
        // With bloodingTime 1 the blood object still exists after 195 frames and is destroyed by
        // frame 205.
        Engine.Frames(195);
        Assert.False(blood == null);
        Engine.Frames(10);
        Assert.True(blood == null);

        // A needle on the trunk does not kill; on the head, below, it does.
        trunk.OnNeedle(null);
        // With z = 1 the x and y set the velocity exactly (x becomes 50) and nothing bursts.
        head.OnForce(new Vector3(50, 0, 1));
        Assert.Equal(50, head.Rgdbody2D.velocity.x, 3);
        Assert.DoesNotContain(head.explodeGameObjs, p => p.activeSelf);
        Assert.Empty(heard);
        // With z = 0 this push bursts the head: both pieces go active, unparented and at the
        // head's velocity, the head sprite is cleared and PlayerDead is posted.
        head.OnForce(new Vector3(0, 60, 0));
        Assert.Equal(2, head.explodeGameObjs.Count);
        Assert.All(head.explodeGameObjs, p => Assert.True(p.activeSelf && p.transform.parent == null && p.GetComponent<Rigidbody2D>().velocity == head.Rgdbody2D.velocity));
        Assert.Null(head.SpriteRenderer.sprite);
        Assert.Equal(new[] { "PlayerDead" }, heard);

        // A rock of mass 2 at speed 10 leaves the trunk whole; at speed 30 it bursts it.
        GameObject rock = new GameObject("Rock");
        rock.AddComponent<Rigidbody2D>().mass = 2;
        rock.GetComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
        trunk.SendMessage("OnCollisionEnter2D", new Collision2D(rock, Vector2.zero));
        Assert.DoesNotContain(trunk.explodeGameObjs, p => p.activeSelf);
        rock.GetComponent<Rigidbody2D>().velocity = new Vector2(30, 0);
        trunk.SendMessage("OnCollisionEnter2D", new Collision2D(rock, Vector2.zero));
        Assert.All(trunk.explodeGameObjs, p => Assert.True(p.activeSelf));
        // The trunk burst posts no second PlayerDead.
        Assert.Single(heard);

        Enter(1);
        Part<BodyComponent>("shenti/tou/tou/tou").OnNeedle(null);
        Assert.True(Scenes.stage.rider.CharacterDead);
    }

    [Fact]
    public void CarDrivesTiltsJetsAndLetsTheSeatGo()
    {
        Vehicle0 car = (Vehicle0)Harness.EnterStage(0).vehicle;
        Rigidbody2D frame = Of<Rigidbody2D>("Vehicle0/bone/jiazi/jiazi/jiazi")[0];
        // Up drives the big wheel at 800 with torque 1000, Down at -800, and no key switches the
        // motor off.
        Keys(KeyCode.UpArrow);
        Assert.True(car.bigWheelJoint.useMotor);
        Assert.Equal(800, car.bigWheelJoint.motor.motorSpeed);
        Assert.Equal(1000, car.bigWheelJoint.motor.maxMotorTorque);
        Keys(KeyCode.DownArrow);
        Assert.Equal(-800, car.bigWheelJoint.motor.motorSpeed);
        Keys();
        Assert.False(car.bigWheelJoint.useMotor);

        Keys(KeyCode.LeftArrow);
        // Rigidbody2D.angularVelocity is in degrees, hence Rad2Deg; a rate of 30 over one 0.02
        // step gives the expected tilt.
        Assert.Equal(30 * Mathf.Rad2Deg * 0.02f, frame.angularVelocity, 3);
        Keys(KeyCode.RightArrow);
        // Right cancels the left tilt back to 0.
        Assert.Equal(0, frame.angularVelocity, 3);

        // Space pushes the jet to x velocity 1, starts its particles and plays player100;
        // releasing stops the emission.
        Keys(KeyCode.Space);
        Assert.Equal(1f, car.jet.velocity.x, 3);
        Assert.True(car.jetObject.isEmitting);
        Assert.True(Harness.Logged("Audio: player100"));
        Keys();
        Assert.False(car.jetObject.isEmitting);

        Keys(KeyCode.UpArrow);
        // The frame's first three FixedJoint2D are kept; the rest are the seat joints that death
        // zeroes.
        FixedJoint2D[] seat = frame.GetComponents<FixedJoint2D>().Skip(3).ToArray();
        Part<BodyComponent>("shenti/shenti/shenti").OnDamage(100);
        Assert.All(seat, j => Assert.Equal(0, j.breakForce));
        // A frame after death the wheel motor is off despite Up, and only the three joints to the
        // jet remain.
        Engine.Frame();
        Assert.False(car.bigWheelJoint.useMotor);
        Assert.All(frame.GetComponents<FixedJoint2D>(), j => Assert.Same(car.jet, j.connectedBody));
        Assert.Equal(3, frame.GetComponents<FixedJoint2D>().Length);
    }

    [Fact]
    public void OneWheelerDrivesBalancesJumpsAndLetsGoWithTheLastHand()
    {
        Vehicle1 wheeler = (Vehicle1)Harness.EnterStage(1).vehicle;
        // The wheel motor runs at 600 with Up and -600 with Down, and no key switches it off.
        Keys(KeyCode.UpArrow);
        Assert.True(wheeler.wheel.useMotor);
        Assert.Equal(600, wheeler.wheel.motor.motorSpeed);
        Assert.True(Harness.Logged("Audio: player101"));
        Keys(KeyCode.DownArrow);
        Assert.Equal(-600, wheeler.wheel.motor.motorSpeed);
        Keys();
        Assert.False(wheeler.wheel.useMotor);

        Rigidbody2D body = wheeler.bodyOfVehicle;
        // A tilt of 30 is spun back against its sign, while a tilt of 10 gets no correction.
        foreach (var (angle, sign) in new[] { (30f, -1), (-30f, 1), (10f, 0) })
        {
            body.rotation = angle;
            body.angularVelocity = 0;
            Engine.Frame();
            Assert.Equal(sign * 100 * 0.5f * Mathf.Rad2Deg * 0.02f, body.angularVelocity, 3);
        }

        GameObject ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("ground") };
        Transform wheel = wheeler.wheel.transform;
        // Only a contact below the wheel with an object on the "ground" layer sets the static
        // onGround flag.
        foreach (var (other, y, onGround) in new[] { (ground, 1f, false), (new GameObject("Wall"), -1f, false), (ground, -1f, true) })
        {
            wheel.SendMessage("OnCollisionEnter2D", new Collision2D(other, new Vector2(0, wheel.position.y + y)));
            Engine.Frame();
            Assert.Equal(onGround, Vehicle1.onGround);
        }
        // At half time scale the flag still holds after one frame and is cleared after the second.
        Time.timeScale = 0.5f;
        Engine.Frame();
        Assert.True(Vehicle1.onGround);
        Engine.Frame();
        Assert.False(Vehicle1.onGround);

        // Space starts a jump and disables the PowerWheel joint.
        Keys(KeyCode.Space);
        Time.timeScale = 1;
        Engine.Frame();
        Assert.True(wheeler.IsJumping);
        Assert.False(Of<FixedJoint2D>("Vehicle1/cheshen/lunzi/lunzi/PowerWheel")[0].enabled);
        Keys();
        // Released in the air, the body's vertical speed reads 0; after a ground contact the next
        // frame leaves it rising.
        Assert.Equal(0, body.velocity.y);
        wheel.SendMessage("OnCollisionStay2D", new Collision2D(ground, new Vector2(0, wheel.position.y - 1)));
        Keys();
        Assert.True(body.velocity.y > 0);

        // Losing the right hand leaves the handle held by the left forearm, and the rider stays
        // attached.
        Break("shenti/dabi1/xiaobi1/xiaobi1/xiaobi1");
        Engine.Frame();
        FixedJoint2D hand = Assert.Single(Of<FixedJoint2D>("Vehicle1/cheshen/chegan/shoubi/shoubi/shoubi"));
        Assert.Equal(Part<Rigidbody2D>("shenti/dabi2/xiaobi2/xiaobi2/xiaobi2"), hand.connectedBody);
        Assert.False(Character.Instance.DetachVehicle);
        // Losing a lower leg leaves the seat held by the other leg.
        Break("datui1/xiaotui1/xiaotui1/xiaotui1");
        Engine.Frame();
        Assert.Equal(Part<Rigidbody2D>("datui2/xiaotui2/xiaotui2/xiaotui2"), Assert.Single(Of<FixedJoint2D>("Vehicle1/cheshen/cheshen/cheshen")).connectedBody);
        Keys(KeyCode.UpArrow);
        // With the last hand gone the rider detaches, the motor stops even with Up held, and the
        // seat joints go.
        Break("shenti/dabi2/xiaobi2/xiaobi2/xiaobi2");
        Engine.Frames(2);
        Assert.True(Character.Instance.DetachVehicle);
        Assert.False(wheeler.wheel.useMotor);
        Assert.Empty(Of<FixedJoint2D>("Vehicle1/cheshen/cheshen/cheshen"));
    }

    [Fact]
    public void BicycleDrivesTiltsBrakesAndLetsTheRiderGo()
    {
        Harness.EnterStage(2);
        HingeJoint2D front = Of<HingeJoint2D>("Vehicle/FrontWheel")[0], back = Of<HingeJoint2D>("Vehicle/BackWheel")[0], gear = Of<HingeJoint2D>("Vehicle/Gear")[0];
        Func<string> drive = () => $"{front.useMotor} {front.motor.motorSpeed} {back.useMotor} {back.motor.motorSpeed} {gear.useMotor} {back.motor.maxMotorTorque}";
        // Up runs both wheels and the gear at 600 with torque 1000; Down reverses the wheels and
        // leaves the gear off; no key turns all motors off but keeps the speed of -600.
        Keys(KeyCode.UpArrow);
        Assert.Equal("True 600 True 600 True 1000", drive());
        Assert.True(Harness.Logged("Audio: player102"));
        Keys(KeyCode.DownArrow);
        Assert.Equal("True -600 True -600 False 1000", drive());
        Keys();
        Assert.Equal("False -600 False -600 False 1000", drive());

        // The brake locks both limits at the angle read on the first Space frame (30); a later
        // angle of 50 is ignored while Space stays held.
        front.transform.rotation = Quaternion.Euler(0, 0, 30);
        Keys(KeyCode.Space);
        front.transform.rotation = Quaternion.Euler(0, 0, 50);
        Keys(KeyCode.Space);
        Assert.True(front.useLimits && back.useLimits);
        Assert.Equal(30, front.limits.min, 3);
        Assert.Equal(30, front.limits.max, 3);
        Keys();
        Assert.False(front.useLimits || back.useLimits);
        // A fresh press after a release reads the current angle of 50.
        Keys(KeyCode.Space);
        Assert.Equal(50, front.limits.max, 3);

        // Left spins the middle body positive and Right spins the front body negative, each at 100
        // over one 0.02 step.
        Keys(KeyCode.LeftArrow);
        Assert.Equal(100 * Mathf.Rad2Deg * 0.02f, Of<Rigidbody2D>("Vehicle/Body_Middle")[0].angularVelocity, 3);
        Keys(KeyCode.RightArrow);
        Assert.Equal(-100 * Mathf.Rad2Deg * 0.02f, Of<Rigidbody2D>("Vehicle/Body_Front")[0].angularVelocity, 3);

        // Losing the left forearm leaves the front body held by the right forearm.
        Break("shenti/dabi2/xiaobi2/xiaobi2/xiaobi2");
        Engine.Frame();
        Assert.Equal(Part<Rigidbody2D>("shenti/dabi1/xiaobi1/xiaobi1/xiaobi1"), Assert.Single(Of<FixedJoint2D>("Vehicle/Body_Front")).connectedBody);
        // On death every non-hinge anchored joint is removed from these parts, the hinges stay,
        // and Up no longer drives the front wheel.
        Part<BodyComponent>("shenti/shenti/shenti").OnDamage(100);
        Engine.Frame();
        foreach (string part in new[] { "Body_Front", "Body_Middle", "Pedal_1L", "Pedal_2L" })
        {
            Assert.DoesNotContain(Of<AnchoredJoint2D>("Vehicle/" + part), j => !(j is HingeJoint2D));
        }
        Keys(KeyCode.UpArrow);
        Assert.False(front.useMotor);
    }

    [Fact]
    public void VehiclePartsTakePushesWithTheModeInZ()
    {
        Stage stage = Harness.EnterStage(0);
        // Adds a VehicleComponent at this path; the frame lets its startup run before forces are
        // sent.
        VehicleComponent wheel = Scenes.Add<VehicleComponent>(stage.vehicle.gameObject, "Vehicle0/bone/xiaolun/xiaolun/xiaolun");
        Engine.Frame();
        Rigidbody2D body = wheel.GetComponent<Rigidbody2D>();
        // With z = 1 the push sets the velocity to (3, 4); with z = 0 the same method raised y by
        // 1 here, giving (3, 5).
        wheel.SendMessage("OnForce", new Vector3(3, 4, 1));
        Assert.Equal(new Vector2(3, 4), body.velocity);
        wheel.OnForce(new Vector3(0, 50, 0));
        Assert.Equal(new Vector2(3, 5), body.velocity);
    }
}
