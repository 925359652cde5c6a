// The engine's part: builds what a scene holds when SceneManager.sceneLoaded says it loaded, as the
// scene files would in Unity. MainScene: the MainSceneManager with the four vehicle previews it
// switches. A stage: the FightSceneManager, the rider on the chosen character's vehicle, and the
// finish TriggerController whose event wins the stage. Everything else the game's code creates.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZendaRa;

/// <summary>
/// Gathers what Program drives on a built stage: the manager, rider, vehicle, finish trigger and
/// the trunk collider that touches the finish.
/// </summary>
public class Stage
{
    public FightSceneManager manager;
    public Character rider;
    public TK2DRootObject vehicle;
    public TriggerController finish;
    public Collider2D mainPart;
}

public static class Scenes
{
    /// <summary>The stage built last.</summary>
    public static Stage stage;

    /// <summary>
    /// Picks the builder by scene name. A name starting with Stage builds a stage, and any other
    /// name except MainScene builds nothing.
    /// </summary>
    public static void Build(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MainScene")
        {
            BuildMainScene();
        }
        else if (scene.name.StartsWith("Stage"))
        {
            // The index is capped at 2. For example, "3" parses to 3, is capped to 2 and gives the
            // bicycle. int.Parse throws on text that is not a number.
            stage = BuildStage(Math.Min(2, int.Parse(CustomGamedata.Instance.dataUnion.currSelectCharacter)));
        }
    }

    public static MainSceneManager BuildMainScene()
    {
        // AddComponent runs Awake at once, so MainSceneManager.Instance is set before the previews
        // exist. Start, which pushes HomeSceneContext, runs later in a frame.
        var manager = new GameObject("MainSceneManager").AddComponent<MainSceneManager>();
        for (int i = 0; i < 4; i++)
        {
            // Creation order becomes child order, so Vehicle0 to Vehicle3 are the indexes
            // ChangeVehicle compares against.
            new GameObject("Vehicle" + i).transform.SetParent(manager.transform);
        }
        return manager;
    }

    public static Stage BuildStage(int vehicle)
    {
        var built = new Stage();
        // The manager comes first so its OnEnable registers the GameWin listener before the finish
        // exists.
        built.manager = new GameObject("FightSceneManager").AddComponent<FightSceneManager>();
        built.rider = BuildRider();
        // This is looked up after BuildRider because Part creates the object at this path. It is
        // the collider Program sends to the finish.
        built.mainPart = built.rider.transform.Find("Player/pigu/shenti/shenti/shenti").GetComponent<Collider2D>();
        // The cast gives the nested conditional a common type. 0 picks the car, 1 the one-wheeler,
        // and any other value the bicycle.
        built.vehicle = vehicle == 0 ? BuildCar(built.rider) : vehicle == 1 ? (TK2DRootObject)BuildOneWheeler(built.rider) : BuildBicycle(built.rider);
        GameObject finish = new GameObject("Finish");
        finish.transform.position = new Vector3(50, 0, 0);
        finish.AddComponent<BoxCollider2D>();
        built.finish = finish.AddComponent<TriggerController>();
        built.finish.triggerEvent = "GameWin";
        // touchBody matches the tag BuildRider gives the trunk, and triggerEvent is the event name
        // FightSceneManager listens for.
        built.finish.touchBody = "mainPart";
        return built;
    }

    /// <summary>The ragdoll at the paths Character looks up, each limb hinged to the part it hangs from.</summary>
    public static Character BuildRider()
    {
        GameObject root = new GameObject("Rider");
        Character rider = root.AddComponent<Character>();
        rider.health = 100;
        rider.motorOfLittleArm = 200;
        rider.motorOfBigArm = 150;
        rider.motorOfThigh = 100;
        rider.motorOfLeg = 100;
        rider.maxTorqueOfJoint = 500;
        rider.maxEnduranceForceOfFixedJoint = 1000;
        // The hip is a bare Rigidbody2D with no BodyComponent or joint of its own. The trunk and
        // both thighs hang from it.
        Rigidbody2D hip = Add<Rigidbody2D>(root, "Player/pigu/pigu/pigu");
        BodyComponent trunk = Part(rider, "Player/pigu/shenti/shenti/shenti", BodyType.Trunk, hip, BrokeEventType.WAISTBROKE);
        trunk.tag = "mainPart";
        Part(rider, "Player/pigu/shenti/tou/tou/tou", BodyType.Head, trunk.GetComponent<Rigidbody2D>(), BrokeEventType.DEAD);
        // For each side, the upper arm hangs from the trunk, the forearm from the upper arm, the
        // thigh from the hip, and the lower leg from the thigh.
        foreach (string side in new[] { "1", "2" })
        {
            BodyType first = side == "1" ? BodyType.Dabi1 : BodyType.Dabi2;
            BodyComponent bigArm = Part(rider, "Player/pigu/shenti/dabi" + side + "/dabi" + side + "/dabi" + side, first, trunk.GetComponent<Rigidbody2D>(), BrokeEventType.ARMBROKE);
            // BodyType puts each piece after its parent, so first + 2 reaches the forearm type.
            // For example, Dabi1 (2) + 2 is Xiaobi1 (4), and Dabi2 (6) + 2 is Xiaobi2 (8). The
            // legs work the same way, with Datui1 (10) + 2 giving Xiaotui1 (12).
            Part(rider, "Player/pigu/shenti/dabi" + side + "/xiaobi" + side + "/xiaobi" + side + "/xiaobi" + side, first + 2, bigArm.GetComponent<Rigidbody2D>(), BrokeEventType.ARMBROKE);
            BodyType thighType = side == "1" ? BodyType.Datui1 : BodyType.Datui2;
            BodyComponent thigh = Part(rider, "Player/pigu/datui" + side + "/datui" + side + "/datui" + side, thighType, hip, BrokeEventType.LEGBROKE);
            Part(rider, "Player/pigu/datui" + side + "/xiaotui" + side + "/xiaotui" + side + "/xiaotui" + side, thighType + 2, thigh.GetComponent<Rigidbody2D>(), BrokeEventType.LEGBROKE);
        }
        return rider;
    }

    /// <summary>
    /// Each part gets a body, a sprite renderer, a polygon collider, a BodyComponent and a hinge to
    /// its parent. The joint is recorded with the part as side A (TopInjured) and the parent as
    /// side B (BottomInjured).
    /// </summary>
    private static BodyComponent Part(Character rider, string path, BodyType type, Rigidbody2D parent, BrokeEventType broke)
    {
        GameObject go = Add<Rigidbody2D>(rider.gameObject, path).gameObject;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<PolygonCollider2D>();
        BodyComponent part = go.AddComponent<BodyComponent>();
        part.bodyType = type;
        part.maxEndureForce = 50;
        HingeJoint2D hinge = go.AddComponent<HingeJoint2D>();
        hinge.connectedBody = parent;
        rider.jointObjectList.Add(new JointObject
        {
            name = go.name,
            joint = hinge,
            pointObjectA = go.transform,
            injuredTypeA = InjuredType.TopInjured,
            pointObjectB = parent.transform,
            injuredTypeB = InjuredType.BottomInjured,
            brokeEventType = broke,
        });
        return part;
    }

    /// <summary>Vehicle0: the frame (jiazi) with wheels and the jet, holding the rider's hip and thighs.</summary>
    public static Vehicle0 BuildCar(Character rider)
    {
        GameObject root = new GameObject("Vehicle0");
        Vehicle0 car = root.AddComponent<Vehicle0>();
        car.wheelTorque = 1000;
        car.wheelPow = 800;
        car.firePow = 50;
        car.toneTime = 0.5f;
        car.rotatepow = 30;
        // SetField finds each mass by name, public or not. A misspelt name makes GetField return
        // null, and the call then throws.
        foreach (string mass in new[] { "massOfBigWheel", "massOfShelf", "massOfSmallWheel", "massOfJet" })
        {
            SetField(car, mass, 1f);
        }
        Rigidbody2D jiazi = Add<Rigidbody2D>(root, "Vehicle0/bone/jiazi/jiazi/jiazi");
        // Both wheels are hinged to the frame body made just above.
        Hinge(root, "Vehicle0/bone/dalun/dalun/dalun", jiazi);
        Hinge(root, "Vehicle0/bone/xiaolun/xiaolun/xiaolun", jiazi);
        Rigidbody2D jet = Add<Rigidbody2D>(root, "Vehicle0/bone/fushou/pensheqi/pensheqi/pensheqi");
        Add<Transform>(jet.gameObject, "Butt");
        Add<ParticleSystem>(jet.gameObject, "Flame");
        // Three fixed joints bind the frame to the jet.
        for (int i = 0; i < 3; i++)
        {
            jiazi.gameObject.AddComponent<FixedJoint2D>().connectedBody = jet;
        }
        // Passing true also makes the frame hold the hip and thighs back, giving six seat joints
        // instead of three.
        Seat(rider, jiazi, true);
        return car;
    }

    /// <summary>Vehicle1: body, wheel and power wheel, the pole with the hand holds, the foot holds.</summary>
    public static Vehicle1 BuildOneWheeler(Character rider)
    {
        GameObject root = new GameObject("Vehicle1");
        Vehicle1 wheeler = root.AddComponent<Vehicle1>();
        wheeler.motor = 600;
        wheeler.toneTime = 0.5f;
        wheeler.limitOfRight = -20;
        wheeler.limitOfLeft = 20;
        wheeler.damping = 10;
        wheeler.jumpMaxDistance = 1.5f;
        wheeler.jumpForce = 50;
        wheeler.powOfBalance = 0.5f;
        wheeler.strengthOfHand = 1000;
        wheeler.strengthOfFoot = 1000;
        Rigidbody2D body = Add<Rigidbody2D>(root, "Vehicle1/cheshen/cheshen/cheshen");
        Add<Transform>(body.gameObject, "center");
        // TransCenter sits one unit below the body's origin, and center sits at the origin.
        Add<Transform>(body.gameObject, "TransCenter").localPosition = new Vector3(0, -1, 0);
        // This is the hinge Program reads useMotor from. It is also the object that carries
        // WheelOfVehicle1.
        Hinge(root, "Vehicle1/cheshen/lunzi/lunzi/lunzi", body).gameObject.AddComponent<WheelOfVehicle1>();
        Rigidbody2D power = Add<Rigidbody2D>(root, "Vehicle1/cheshen/lunzi/lunzi/PowerWheel");
        // The power wheel is tied to the body by three springs and one fixed joint.
        for (int i = 0; i < 3; i++)
        {
            power.gameObject.AddComponent<SpringJoint2D>().connectedBody = body;
        }
        power.gameObject.AddComponent<FixedJoint2D>().connectedBody = body;
        // The body holds both lower legs, the arm holds both forearms, and the pole is sprung to
        // the trunk and the hip.
        Hold(body.gameObject, rider, "Player/pigu/datui2/xiaotui2/xiaotui2/xiaotui2", "Player/pigu/datui1/xiaotui1/xiaotui1/xiaotui1");
        GameObject arm = Add<Rigidbody2D>(root, "Vehicle1/cheshen/chegan/shoubi/shoubi/shoubi").gameObject;
        Hold(arm, rider, "Player/pigu/shenti/dabi1/xiaobi1/xiaobi1/xiaobi1", "Player/pigu/shenti/dabi2/xiaobi2/xiaobi2/xiaobi2");
        GameObject pole = Add<Rigidbody2D>(root, "Vehicle1/cheshen/chegan/chegan/chegan").gameObject;
        pole.AddComponent<SpringJoint2D>().connectedBody = rider.transform.Find("Player/pigu/shenti/shenti/shenti").GetComponent<Rigidbody2D>();
        pole.AddComponent<SpringJoint2D>().connectedBody = rider.transform.Find("Player/pigu/pigu/pigu").GetComponent<Rigidbody2D>();
        Seat(rider, body, false);
        return wheeler;
    }

    /// <summary>Vehicle2: front and middle body, two wheels, the gear, the pedals and the hand holds.</summary>
    public static Vehicle2 BuildBicycle(Character rider)
    {
        GameObject root = new GameObject("Vehicle2");
        Vehicle2 bicycle = root.AddComponent<Vehicle2>();
        bicycle.toneTime = 0.5f;
        bicycle.motor = 600;
        bicycle.wheelDamping = 1;
        bicycle.maxTorque = 1000;
        bicycle.rotateForce = 100;
        bicycle.maxRotateSpeed = 200;
        // The bicycle's parts sit under a child named Vehicle, unlike the other two builders.
        Rigidbody2D front = Add<Rigidbody2D>(root, "Vehicle/Body_Front");
        Rigidbody2D middle = Add<Rigidbody2D>(root, "Vehicle/Body_Middle");
        Hold(front.gameObject, rider, "Player/pigu/shenti/dabi2/xiaobi2/xiaobi2/xiaobi2", "Player/pigu/shenti/dabi1/xiaobi1/xiaobi1/xiaobi1");
        front.gameObject.AddComponent<SpringJoint2D>().connectedBody = rider.transform.Find("Player/pigu/shenti/shenti/shenti").GetComponent<Rigidbody2D>();
        middle.gameObject.AddComponent<FixedJoint2D>().connectedBody = rider.transform.Find("Player/pigu/pigu/pigu").GetComponent<Rigidbody2D>();
        Hinge(root, "Vehicle/BackWheel", middle);
        Hinge(root, "Vehicle/FrontWheel", front);
        Hinge(root, "Vehicle/Gear", middle);
        // Each pedal holds one lower leg, and the gear hinges to the middle body.
        Hold(Add<Rigidbody2D>(root, "Vehicle/Pedal_1L").gameObject, rider, "Player/pigu/datui2/xiaotui2/xiaotui2/xiaotui2");
        Hold(Add<Rigidbody2D>(root, "Vehicle/Pedal_2L").gameObject, rider, "Player/pigu/datui1/xiaotui1/xiaotui1/xiaotui1");
        Seat(rider, middle, false);
        return bicycle;
    }

    /// <summary>The rider's hip and thighs fixed to the seat; on the car the frame holds them back.</summary>
    private static void Seat(Character rider, Rigidbody2D seat, bool seatHolds)
    {
        // A FixedJoint2D on each of the hip and both thighs ties it to the seat. When seatHolds is
        // true, a matching joint on the seat ties back to that part.
        foreach (string path in new[] { "Player/pigu/pigu/pigu", "Player/pigu/datui1/datui1/datui1", "Player/pigu/datui2/datui2/datui2" })
        {
            Transform part = rider.transform.Find(path);
            part.gameObject.AddComponent<FixedJoint2D>().connectedBody = seat;
            if (seatHolds)
            {
                seat.gameObject.AddComponent<FixedJoint2D>().connectedBody = part.GetComponent<Rigidbody2D>();
            }
        }
    }

    private static void Hold(GameObject holder, Character rider, params string[] parts)
    {
        foreach (string path in parts)
        {
            // Find returns null for a path BuildRider did not make, and this line then throws.
            holder.AddComponent<FixedJoint2D>().connectedBody = rider.transform.Find(path).GetComponent<Rigidbody2D>();
        }
    }

    private static HingeJoint2D Hinge(GameObject root, string path, Rigidbody2D to)
    {
        // Add creates a new Rigidbody2D at the path, and the hinge on it connects to the given
        // body.
        HingeJoint2D hinge = Add<Rigidbody2D>(root, path).gameObject.AddComponent<HingeJoint2D>();
        hinge.connectedBody = to;
        return hinge;
    }

    /// <summary>Adds the component to the object at the path under root, making the missing objects on the way.</summary>
    public static T Add<T>(GameObject root, string path) where T : Component
    {
        // Each segment is looked for only among the current object's direct children. For example,
        // "Vehicle0/bone/jiazi/jiazi/jiazi" under a root yields five nested objects, the three
        // named jiazi being separate levels. Missing objects are parented with SetParent(current,
        // false), so their local position stays at zero.
        Transform current = root.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = current.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(current, false);
            }
            current = next;
        }
        // Every GameObject already has a Transform that cannot be added again, so for Transform
        // the object found or made at the path is returned.
        return typeof(T) == typeof(Transform) ? current as T : current.gameObject.AddComponent<T>();
    }

    /// <summary>Sets a [SerializeField] field, as the scene's saved values would.</summary>
    public static void SetField(object target, string name, object value)
    {
        // GetField with these flags finds public or private fields declared on the target's type.
        // A private field declared only on a base class is not found.
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
