/*
 * Drives a physics vehicle from keyboard or on-screen input. A motorised hinge on the big wheel
 * moves it forward or back, torque on the jiazi body tilts it, and a force along the jet's local
 * right axis pushes it, with a flame particle system and a repeating tone while thrust is held.
 * Start finds the parts by fixed child paths, sets their masses, and moves the jiazi centre of
 * mass to the big wheel. The OutOfVehicle event breaks three fixed joints on jiazi, and once the
 * character is dead Update only turns the motor off.
 */
using UnityEngine;
using ZendaRa;
/// <summary>
/// 小车类
/// </summary>
public class Vehicle0 : TK2DRootObject
{
    public HingeJoint2D bigWheelJoint;
    /// <summary>
    /// JointMotor2D is a struct, so this is a copy: each change to motorSpeed must be written back
    /// through bigWheelJoint.motor to take effect.
    /// </summary>
    JointMotor2D bigWheelMotor;
    ParticleSystem.MinMaxCurve curve;
    Rigidbody2D jiazi;

    public Rigidbody2D littleWheel;
    public Rigidbody2D jet;
    public ParticleSystem jetObject;
    public Transform butt;
    /// <summary>
    /// Three of the FixedJoint2D components on jiazi, picked in Start; OutOfVehicle breaks them.
    /// </summary>
    FixedJoint2D bottomFixed;
    FixedJoint2D bottomFixed2;
    FixedJoint2D bottomFixed3;

    /// <summary>
    /// 轮子的力矩
    /// </summary>
    public float wheelTorque;
    /// <summary>
    /// 轮子的速度
    /// </summary>
    public float wheelPow;
    /// <summary>
    /// 火箭喷射速度
    /// </summary>
    public float firePow;
    /// <summary>
    /// 声音播放间隔
    /// </summary>
    public float toneTempTime;
    /// <summary>
    /// Minimum seconds between repeats of the thrust tone; toneTempTime counts up towards it.
    /// </summary>
    public float toneTime;
    /// <summary>
    /// 翻转力矩
    /// </summary>
    public float rotatepow;
    /// <summary>
    /// These four masses are written onto the rigidbodies in Start, replacing whatever mass those
    /// bodies had.
    /// </summary>
    [SerializeField]
    /// <summary>
    /// 装备质量
    /// </summary>
    float massOfBigWheel;
    [SerializeField]
    float massOfShelf;
    [SerializeField]
    float massOfSmallWheel;
    [SerializeField]
    float massOfJet;
    void Start()
    {
        bigWheelJoint = transform.Find("Vehicle0/bone/dalun/dalun/dalun").GetComponent<HingeJoint2D>();

        littleWheel = transform.Find("Vehicle0/bone/xiaolun/xiaolun/xiaolun").GetComponent<Rigidbody2D>();

        jiazi = transform.Find("Vehicle0/bone/jiazi/jiazi/jiazi").GetComponent<Rigidbody2D>();

        jet = transform.Find("Vehicle0/bone/fushou/pensheqi/pensheqi/pensheqi").GetComponent<Rigidbody2D>();
        butt = transform.Find("Vehicle0/bone/fushou/pensheqi/pensheqi/pensheqi/Butt");
        jetObject = jet.transform.Find("Flame").GetComponent<ParticleSystem>();

        // The indices 3 to 5 need at least six FixedJoint2D components on jiazi, taken in the
        // order GetComponents returns them.
        FixedJoint2D[] joints = transform.Find("Vehicle0/bone/jiazi/jiazi/jiazi").GetComponents<FixedJoint2D>();
        bottomFixed = joints[3];
        bottomFixed2 = joints[4];
        bottomFixed3 = joints[5];

        bigWheelMotor = bigWheelJoint.motor;
        bigWheelMotor.maxMotorTorque = wheelTorque;

        // A temporary object placed at the big wheel and parented to jiazi keeps its world
        // position, so its localPosition is the wheel's position in jiazi's local space, which is
        // the space centerOfMass uses; the object is destroyed at the end of Start.
        GameObject g = new GameObject();
        g.transform.position = bigWheelJoint.transform.position;
        g.transform.SetParent(jiazi.transform);
        jiazi.centerOfMass = g.transform.localPosition;

        bigWheelJoint.transform.GetComponent<Rigidbody2D>().mass = massOfBigWheel;
        littleWheel.mass = massOfSmallWheel;
        jet.mass = massOfJet;
        jiazi.mass = massOfShelf;
        curve = new ParticleSystem.MinMaxCurve();
        curve.constantMax = jetObject.main.startSpeed.constantMax;
        curve.constantMin = jetObject.main.startSpeed.constantMin;

        Destroy(g);
    }
    void OnEnable()
    {
        Singleton<XJEventManager>.Instance.AddListener("PlayerDead", OnDead);
        Singleton<XJEventManager>.Instance.AddListener("OutOfVehicle", OutOfVehicle);
    }
    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("PlayerDead", OnDead);
        Singleton<XJEventManager>.Instance.RemoveListener("OutOfVehicle", OutOfVehicle);
    }
    void Update()
    {
        if(Character.Instance.CharacterDead)
        {
            bigWheelJoint.useMotor = false;
            return;
        }

        // Keyboard arrows and the on-screen FightSceneView flags drive the same way; forward takes
        // priority when both directions are held.
        if (Input.GetKey(KeyCode.UpArrow)|| FightSceneView.Instance.moveForward)
        {
            if(Character.Instance.CharacterDead)
            {
                bigWheelJoint.useMotor = false;
                return;
            }
            bigWheelJoint.useMotor = true;
            bigWheelMotor.motorSpeed = wheelPow;
            bigWheelJoint.motor = bigWheelMotor;
        }

        else if (Input.GetKey(KeyCode.DownArrow) || FightSceneView.Instance.moveBack)
        {
            if(Character.Instance.CharacterDead)
            {
                bigWheelJoint.useMotor = false;
                return;
            }
            bigWheelJoint.useMotor = true;
            bigWheelMotor.motorSpeed = -wheelPow;
            bigWheelJoint.motor = bigWheelMotor;
        }
        else
        {
            // With no drive input the motor is switched off, so the wheel rolls freely instead of
            // holding a speed.
            bigWheelJoint.useMotor = false;
        }

        if (Input.GetKey(KeyCode.LeftArrow) || FightSceneView.Instance.turnLeft)
        {
            if(Character.Instance.CharacterDead)
            {
                return;
            }
            // Positive torque turns jiazi counterclockwise and negative torque clockwise; a return
            // here also skips the jet and key-up handling for this frame.
            jiazi.AddTorque(rotatepow, ForceMode2D.Force); 
        }
        else if (Input.GetKey(KeyCode.RightArrow) || FightSceneView.Instance.turnRight)
        {
            if(Character.Instance.CharacterDead)
            {
                return;
            }
            jiazi.AddTorque(-rotatepow, ForceMode2D.Force); 
        }

        if (Input.GetKey(KeyCode.Space) || FightSceneView.Instance.special1Down)
        {
            if(Character.Instance.CharacterDead)
            {
                return;
            }
            // Thrust follows the jet's local right axis, so the push direction turns with the jet.
            jet.AddForce(new Vector2(jet.transform.right.x, jet.transform.right.y) * firePow);
            // Holding thrust with toneTime 0.5 plays the tone on the first frame, because release
            // sets toneTempTime to toneTime, then resets to 0 and adds deltaTime each frame until
            // it reaches 0.5 again.
            if (toneTempTime >= toneTime)
            {
                toneTempTime = 0;
                AudioManager.Instance.PlayTone("player100");
            }
            else
            {
                toneTempTime += Time.deltaTime;
            }
            if (!jetObject.isEmitting)
            {
                // Clear removes leftover particles before Play restarts emission, so a new burst
                // does not mix with the tail of the last one.
                jetObject.Clear();
                jetObject.Play();
            }
        }
        else
        {
            toneTempTime = toneTime;
            if (jetObject.isEmitting)
            {
                jetObject.Stop();
            }
        }

        // This runs after the drive branch, so on the frame an arrow key is released the motor is
        // off even if an on-screen flag would still drive it.
        if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow))
        {
            bigWheelJoint.useMotor = false;
        }
    }

    /// <summary>
    /// A breakForce of 0 makes each joint break on the next physics step. A broken joint is
    /// destroyed and then compares equal to null, so the checks make repeated events harmless.
    /// </summary>
    public void OutOfVehicle(object sender, System.EventArgs args)
    {
        if (bottomFixed != null)
        {
            bottomFixed.breakForce = 0;
        }

        if (bottomFixed2 != null)
        {
            bottomFixed2.breakForce = 0;
        }

        if (bottomFixed3 != null)
        {
            bottomFixed3.breakForce = 0;
        }
    }

    public void OnDead(object sender, System.EventArgs args)
    {

    }
}
