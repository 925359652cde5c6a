/*
 * Drives a jointed 2D ragdoll character. Start finds eight hinge joints and the hip and thigh
 * fixed joints under fixed child paths, caches the hinge motors, sets break limits and builds a
 * joint-to-config lookup from jointObjectList. Each frame, Update reads the arrow keys or the
 * FightSceneView flags and calls the four Turn methods, which give each hinge motor a signed speed
 * or switch it off. Death travels through events: the Blood setter or a DEAD joint break posts
 * PlayerDead, OnDead (listening while enabled) sets the static dead flag, and that flag plays a
 * tone and sets DetachVehicle, which posts OutOfVehicle. BodyJointBreak takes a broken joint and
 * its owning body part, posts limb events and passes the injury to the body parts on both sides of
 * the joint.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ZendaRa;
using System;

/// <summary>
/// 角色类。
/// </summary>
public class Character : TK2DRootObject
{
    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        // The first Character to wake becomes Instance; later ones leave it pointing at the first,
        // and BodyJointBreak's death check reads that instance.
        if (Character.Instance == null)
        {
            Character.Instance = this;
        }
    }
    #region 字段
    /// <summary>
    /// 单例
    /// </summary>
    public static Character Instance = null;
    public Transform[] privateTrans;
    public Transform[] targetTrans;
    public Transform CopyTarget;
    /// <summary>
    /// 所有肉体
    /// </summary>
    public GameObject body;
    /// <summary>
    /// 肉体总血量。
    /// </summary>
    public float health;
    /// <summary>
    /// 目前肉体总血量。
    /// 血量为0时，将死亡。
    /// </summary>
    private float blood;
    /// <summary>
    /// 目前肉体总血量。
    /// </summary>
    public float Blood
    {
        get { return blood; }
        set
        {
            // 肉体总血量为0，死亡。
            blood = value;
            // The value is stored first, and PlayerDead is posted only while the character is
            // alive and the fight is not won. For example, with health 100, a write of -5 posts
            // once, and every later write at or below zero posts again until CharacterDead has
            // become true.
            if (blood <= 0 && CharacterDead == false && FightSceneManager.instance.isWin == false)
            {
                // The sender passed with this post is the boxed value true, not this object.
                Singleton<XJEventManager>.Instance.PostNotification("PlayerDead", true, new EventArgs());
            }
        }
    }
    /// <summary>
    /// 是否从载具脱离。
    /// </summary>
    private bool detachVehicle;
    /// <summary>
    /// 角色已经死亡。
    /// </summary>
    private static bool characterDead;
    /// <summary>
    /// 角色已经死亡。
    /// </summary>
    /// <value><c>true</c> if characterDead; otherwise, <c>false</c>.</value>
    public bool CharacterDead
    {
        get
        {
            return characterDead;
        }
        set
        {
            // The backing flag is static, so every Character instance reads and writes the same
            // dead state. Start resets it to false.
            characterDead = value;
            if (characterDead == true)
            {
                // Only a true write has side effects, and writing true again repeats them. The
                // tone name is the selected character index plus one, so currSelectCharacter "0"
                // plays "playerDead1". int.Parse throws if that string is not an integer.
                AudioManager.Instance.PlayTone("playerDead" + (int.Parse(CustomGamedata.Instance.dataUnion.currSelectCharacter) + 1));
                DetachVehicle = true;
            }
        }
    }
    /// <summary>
    /// 角色死亡监听
    /// </summary>
    public void OnDead(System.Object sender, System.EventArgs args)
    {
        // The guard stops repeated PlayerDead notifications, from the Blood setter and from DEAD
        // joint breaks, from replaying the death tone and re-posting OutOfVehicle.
        if (CharacterDead == false)
        {
            CharacterDead = true;
        }
    }
    /// <summary>
    /// 是否从载具脱离。
    /// </summary>
    /// <value><c>true</c> if detachVehicle; otherwise, <c>false</c>.</value>
    public bool DetachVehicle
    {
        get
        {
            return detachVehicle;
        }
        set
        {
            detachVehicle = value;
            // Every true write posts OutOfVehicle with this character as sender, even when the
            // character is already detached. Update's Z branch writes true on each frame that Z is
            // held.
            if (detachVehicle == true)
            {
                Singleton<XJEventManager>.Instance.PostNotification("OutOfVehicle", this, new EventArgs());
            }
        }
    }
    #region 以下是马达参数
    /// <summary>
    /// 小臂马达的旋转速度。
    /// </summary>
    public float motorOfLittleArm;
    /// <summary>
    /// 大臂马达的旋转速度。
    /// </summary>
    public float motorOfBigArm;
    /// <summary>
    /// 大腿马达的旋转速度。
    /// </summary>
    public float motorOfThigh;
    /// <summary>
    /// 小腿马达的旋转速度。
    /// </summary>
    public float motorOfLeg;
    /// <summary>
    /// 关节的最大可输出扭矩
    /// </summary>
    public float maxTorqueOfJoint;
    /// <summary>
    /// 固定铰链的最大可输出力。
    /// </summary>
    public float maxEnduranceForceOfFixedJoint;
    #endregion
    #region 以下是马达
    /// <summary>
    /// 小臂右马达。
    /// </summary>
    private JointMotor2D jointMotorLittleArm_R;
    /// <summary>
    /// 小臂左马达。
    /// </summary>
    private JointMotor2D jointMotorLittleArm_L;
    /// <summary>
    /// 大臂右马达。
    /// </summary>
    private JointMotor2D jointMotorBigArm_R;
    /// <summary>
    /// 大臂左马达。
    /// </summary>
    private JointMotor2D jointMotorBigArm_L;
    /// <summary>
    /// 大腿右马达。
    /// </summary>
    private JointMotor2D jointMotorThigh_R;
    /// <summary>
    /// 大腿左马达。
    /// </summary>
    private JointMotor2D jointMotorThigh_L;
    /// <summary>
    /// 小腿右马达。
    /// </summary>
    private JointMotor2D jointMotorLeg_R;
    /// <summary>
    /// 小腿左马达。
    /// </summary>
    private JointMotor2D jointMotorLeg_L;
    #endregion
    /// <summary>
    /// the Body of the character.
    /// </summary>
    private BodyComponent[] bodyArray;
    /// <summary>
    /// 身体的连接
    /// </summary>
    private List<FixedJoint2D> bodyJoint = new List<FixedJoint2D>();
    /// <summary>
    /// Maps each configured joint to its JointObject. It stays null until the last line of Start
    /// builds it from jointObjectList.
    /// </summary>
    private Dictionary<Joint2D, JointObject> jointObjectDictionary;
    /// <summary>
    /// 角色信息
    /// </summary>
    public List<JointObject> jointObjectList = new List<JointObject>();
    #region 关节
    /// <summary>
    /// 角色左大臂的关节。
    /// </summary>
    public HingeJoint2D bigArm_Left;
    /// <summary>
    /// 角色右大臂的关节。
    /// </summary>
    public HingeJoint2D bigArm_Right;
    /// <summary>
    /// 角色左小臂的关节。
    /// </summary>
    public HingeJoint2D littleArm_Left;
    /// <summary>
    /// 角色右小臂的关节。
    /// </summary>
    public HingeJoint2D littleArm_Right;
    /// <summary>
    /// 角色大腿的关节。
    /// </summary>  
    public HingeJoint2D thigh_Left;
    /// <summary>
    /// 角色大腿的关节。
    /// </summary>
    public HingeJoint2D thigh_Right;
    /// <summary>
    /// 角色小腿的关节。
    /// </summary>  
    public HingeJoint2D leg_Left;
    /// <summary>
    /// 角色小腿的关节。
    /// </summary>
    public HingeJoint2D leg_Right;
    #endregion
    #endregion
    void Start()
    {
        // Written to the field, not the property, so the Blood setter's death check does not run
        // at spawn.
        blood = health;
        // Resets the shared static flag directly, which skips the setter's tone and detach side
        // effects, so a new fight starts alive.
        characterDead = false;
        detachVehicle = false;
        // GetComponentsInChildren also returns a BodyComponent on this object itself. Each part
        // found is given this Character through Init at the end of Start.
        this.bodyArray = this.GetComponentsInChildren<BodyComponent>();
        // The hinges are found by fixed child paths. Transform.Find returns null for a path that
        // does not exist, so GetComponent then throws and the rest of Start never runs.
        bigArm_Left = this.transform.Find("Player/pigu/shenti/dabi2/dabi2/dabi2").GetComponent<HingeJoint2D>();
        bigArm_Right = this.transform.Find("Player/pigu/shenti/dabi1/dabi1/dabi1").GetComponent<HingeJoint2D>();
        littleArm_Left = this.transform.Find("Player/pigu/shenti/dabi2/xiaobi2/xiaobi2/xiaobi2").GetComponent<HingeJoint2D>();
        littleArm_Right = this.transform.Find("Player/pigu/shenti/dabi1/xiaobi1/xiaobi1/xiaobi1").GetComponent<HingeJoint2D>();
        leg_Right = this.transform.Find("Player/pigu/datui1/xiaotui1/xiaotui1/xiaotui1").GetComponent<HingeJoint2D>();
        leg_Left = this.transform.Find("Player/pigu/datui2/xiaotui2/xiaotui2/xiaotui2").GetComponent<HingeJoint2D>();
        thigh_Right = this.transform.Find("Player/pigu/datui1/datui1/datui1").GetComponent<HingeJoint2D>();
        thigh_Left = this.transform.Find("Player/pigu/datui2/datui2/datui2").GetComponent<HingeJoint2D>();

        // Each FixedJoint2D on the hip object and on both thigh objects is added to bodyJoint.
        // These joints get the break limits below and are destroyed by the Z key.
        FixedJoint2D[] hipJoints = this.transform.Find("Player/pigu/pigu/pigu").GetComponents<FixedJoint2D>();
        foreach (FixedJoint2D joint in hipJoints)
        {
            if(joint.connectedBody.gameObject.name == "jiazi")
            {

            }
            bodyJoint.Add(joint);
        }

        FixedJoint2D[] leftThighJoints = this.transform.Find("Player/pigu/datui2/datui2/datui2").GetComponents<FixedJoint2D>();
        foreach (FixedJoint2D joint in leftThighJoints)
        {
            if (joint.connectedBody.gameObject.name == "jiazi")
            {

            }
            bodyJoint.Add(joint);
        }

        FixedJoint2D[] rightThighJoints = this.transform.Find("Player/pigu/datui1/datui1/datui1").GetComponents<FixedJoint2D>();
        foreach (FixedJoint2D joint in rightThighJoints)
        {
            if (joint.connectedBody.gameObject.name == "jiazi")
            {

            }
            bodyJoint.Add(joint);
        }


        // JointMotor2D is a struct, so these fields hold copies. The maxMotorTorque written to
        // them below reaches a hinge only when a Turn method assigns the copy back through the
        // motor property.
        jointMotorLittleArm_R = littleArm_Right.motor;
        jointMotorLittleArm_L = littleArm_Left.motor;
        jointMotorBigArm_R = bigArm_Right.motor;
        jointMotorBigArm_L = bigArm_Left.motor;
        jointMotorThigh_R = thigh_Right.motor;
        jointMotorThigh_L = thigh_Left.motor;
        jointMotorLeg_R = leg_Left.motor;
        jointMotorLeg_L = leg_Right.motor;
        jointMotorLittleArm_R.maxMotorTorque = maxTorqueOfJoint;
        jointMotorLittleArm_L.maxMotorTorque = maxTorqueOfJoint;
        jointMotorBigArm_R.maxMotorTorque = maxTorqueOfJoint;
        jointMotorBigArm_L.maxMotorTorque = maxTorqueOfJoint;
        jointMotorThigh_R.maxMotorTorque = maxTorqueOfJoint;
        jointMotorThigh_L.maxMotorTorque = maxTorqueOfJoint;
        jointMotorLeg_R.maxMotorTorque = maxTorqueOfJoint;
        jointMotorLeg_L.maxMotorTorque = maxTorqueOfJoint;
        foreach (FixedJoint2D joint in bodyJoint)
        {
            // A negative limit makes the fixed joints effectively unbreakable by using
            // float.MaxValue. Zero or a positive value becomes both the force limit and the torque
            // limit; for example, 500 lets a joint break once the force or torque on it goes past
            // 500.
            if (maxEnduranceForceOfFixedJoint < 0)
            {
                joint.breakForce = float.MaxValue;
                joint.breakTorque = float.MaxValue;
            }
            else 
            {
            joint.breakForce = maxEnduranceForceOfFixedJoint;
            joint.breakTorque = maxEnduranceForceOfFixedJoint;
            }
        }
        foreach (var item in bodyArray)
        {
            item.Init(this);
        }
        // ToDictionary throws if two entries share a joint or if an entry's joint is null.
        jointObjectDictionary = jointObjectList.ToDictionary((jointObject) => jointObject.joint, (jointObject) => jointObject);
    }
    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
        // Character from receiving PlayerDead.
        Singleton<XJEventManager>.Instance.AddListener("PlayerDead", OnDead);
    }
    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("PlayerDead", OnDead);
    }
   
    void Update()
    {
        // Once dead, no input reaches the motors, so each hinge keeps the motor state it had in
        // the last live frame.
        if (characterDead == true)
        {
            return;
        }
        // Left/Right and Up/Down are each exclusive pairs, with Left and Up winning a tie, but one
        // key from each pair can act in the same frame. The vertical calls run second and
        // overwrite the speeds set by the horizontal ones, so Left plus Up leaves every hinge at
        // its Up speed.
        if (Input.GetKey(KeyCode.LeftArrow) || FightSceneView.Instance.turnLeft == true)
        {
            if (CharacterDead == true)
            {
                return;
            }
            this.LittleArmTurn(Direction.Left);
            this.BigArmTurn(Direction.Left);
            this.ThighTurn(Direction.Left);
            this.LegTurn(Direction.Left);
        }
        else if (Input.GetKey(KeyCode.RightArrow) || FightSceneView.Instance.turnRight == true)
        {
            if (CharacterDead == true)
            {
                return;
            }
            this.LittleArmTurn(Direction.Right);
            this.BigArmTurn(Direction.Right);
            this.ThighTurn(Direction.Right);
            this.LegTurn(Direction.Right);

        }
        if (Input.GetKey(KeyCode.UpArrow) || FightSceneView.Instance.moveForward == true)
        {
            if (CharacterDead == true)
            {
                return;
            }
            this.LittleArmTurn(Direction.Up);
            this.BigArmTurn(Direction.Up);
            this.ThighTurn(Direction.Up);
            this.LegTurn(Direction.Up);

        }
        else if (Input.GetKey(KeyCode.DownArrow) || FightSceneView.Instance.moveBack == true)
        {
            if (CharacterDead == true)
            {
                return;
            }
            this.LittleArmTurn(Direction.Down);
            this.BigArmTurn(Direction.Down);
            this.ThighTurn(Direction.Down);
            this.LegTurn(Direction.Down);
        }
        // Motors are switched off only when no arrow key is held and every FightSceneView flag is
        // false, which lets the hinges swing freely. Any held direction keeps them driven.
        if (FightSceneView.Instance.moveBack == false && FightSceneView.Instance.moveForward == false && FightSceneView.Instance.turnLeft == false && FightSceneView.Instance.turnRight == false
            && !Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow))
        {
            LittleArmTurn(Direction.None);
            BigArmTurn(Direction.None);
            ThighTurn(Direction.None);
            LegTurn(Direction.None);
        }

        // Holding Z destroys the hip and thigh fixed joints and moves every body part to the
        // "player" layer. DetachVehicle is set true here; its OutOfVehicle makes the vehicle let go too.
        if (Input.GetKey(KeyCode.Z))
        {
            if (CharacterDead == true)
            {
                return;
            }
            foreach (FixedJoint2D joint in bodyJoint)
            {
                Destroy(joint);
            }
            this.DetachVehicle = true;
            foreach (BodyComponent item in bodyArray)
            {
                // LayerMask.NameToLayer returns -1 when no layer named "player" exists.
                Utility.SetLayerId(item.transform, LayerMask.NameToLayer("player"));
            }
        }
    }

    public static void GameOver()
    {

    }
    /// <summary>
    /// Drives both little-arm hinges. Up and Right write -motorOfLittleArm, and Down and Left write
    /// +motorOfLittleArm; for example, motorOfLittleArm 200 gives -200 for Up. Any other Direction,
    /// such as None, turns the motors off. A null hinge is skipped, so the other side still works.
    /// </summary>
    public void LittleArmTurn(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                if (littleArm_Left != null)
                {
                    littleArm_Left.useMotor = true;
                    jointMotorLittleArm_L.motorSpeed = -motorOfLittleArm;
                    // The copy must be assigned back through the motor property, because changing
                    // the cached struct alone does not affect the hinge.
                    littleArm_Left.motor = jointMotorLittleArm_L;
                }
                if (littleArm_Right != null)
                {
                    littleArm_Right.useMotor = true;
                    jointMotorLittleArm_R.motorSpeed = -motorOfLittleArm;
                    // Only this case rewrites maxMotorTorque. The other cases send the value the
                    // cached copy received in Start.
                    jointMotorLittleArm_R.maxMotorTorque = maxTorqueOfJoint;
                    littleArm_Right.motor = jointMotorLittleArm_R;
                }
                break;
            case Direction.Down:
                if (littleArm_Left != null)
                {
                    littleArm_Left.useMotor = true;
                    jointMotorLittleArm_L.motorSpeed = motorOfLittleArm;
                    littleArm_Left.motor = jointMotorLittleArm_L;
                }
                if (littleArm_Right != null)
                {
                    littleArm_Right.useMotor = true;
                    jointMotorLittleArm_R.motorSpeed = motorOfLittleArm;
                    littleArm_Right.motor = jointMotorLittleArm_R;
                }
                break;
            case Direction.Left:
                if (littleArm_Left != null)
                {
                    littleArm_Left.useMotor = true;
                    jointMotorLittleArm_L.motorSpeed = motorOfLittleArm;
                    littleArm_Left.motor = jointMotorLittleArm_L;
                }
                if (littleArm_Right != null)
                {
                    littleArm_Right.useMotor = true;
                    jointMotorLittleArm_R.motorSpeed = motorOfLittleArm;
                    littleArm_Right.motor = jointMotorLittleArm_R;
                }
                break;
            case Direction.Right:
                if (littleArm_Left != null)
                {
                    littleArm_Left.useMotor = true;
                    jointMotorLittleArm_L.motorSpeed = -motorOfLittleArm;
                    littleArm_Left.motor = jointMotorLittleArm_L;
                }
                if (littleArm_Right != null)
                {
                    littleArm_Right.useMotor = true;
                    jointMotorLittleArm_R.motorSpeed = -motorOfLittleArm;
                    littleArm_Right.motor = jointMotorLittleArm_R;
                }
                break;
            default:
                if (littleArm_Left != null)
                {
                    littleArm_Left.useMotor = false;
                }
                if (littleArm_Right != null)
                {
                    littleArm_Right.useMotor = false;
                }
                break;
        }
    }

    /// <summary>
    /// Drives both big-arm hinges. Up and Left write +motorOfBigArm, and Down and Right write
    /// -motorOfBigArm. So for Up and Down the big arm turns opposite to the little arm, while for
    /// Left and Right both use the same sign. Other directions release the motors, and a null hinge
    /// is skipped.
    /// </summary>
    public void BigArmTurn(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                if (bigArm_Left != null)
                {
                    bigArm_Left.useMotor = true;
                    jointMotorBigArm_L.motorSpeed = motorOfBigArm;
                    bigArm_Left.motor = jointMotorBigArm_L;
                }
                if (bigArm_Right != null)
                {
                    bigArm_Right.useMotor = true;
                    jointMotorBigArm_R.motorSpeed = motorOfBigArm;
                    bigArm_Right.motor = jointMotorBigArm_R;
                }
                break;
            case Direction.Down:
                if (bigArm_Left != null)
                {
                    bigArm_Left.useMotor = true;
                    jointMotorBigArm_L.motorSpeed = -motorOfBigArm;
                    bigArm_Left.motor = jointMotorBigArm_L;
                }
                if (bigArm_Right != null)
                {
                    bigArm_Right.useMotor = true;
                    jointMotorBigArm_R.motorSpeed = -motorOfBigArm;
                    bigArm_Right.motor = jointMotorBigArm_R;
                }
                break;
            case Direction.Left:
                if (bigArm_Left != null)
                {
                    bigArm_Left.useMotor = true;
                    jointMotorBigArm_L.motorSpeed = motorOfBigArm;
                    bigArm_Left.motor = jointMotorBigArm_L;
                }
                if (bigArm_Right != null)
                {
                    bigArm_Right.useMotor = true;
                    jointMotorBigArm_R.motorSpeed = motorOfBigArm;
                    bigArm_Right.motor = jointMotorBigArm_R;
                }
                break;
            case Direction.Right:
                if (bigArm_Left != null)
                {
                    bigArm_Left.useMotor = true;
                    jointMotorBigArm_L.motorSpeed = -motorOfBigArm;
                    bigArm_Left.motor = jointMotorBigArm_L;
                }
                if (bigArm_Right != null)
                {
                    bigArm_Right.useMotor = true;
                    jointMotorBigArm_R.motorSpeed = -motorOfBigArm;
                    bigArm_Right.motor = jointMotorBigArm_R;
                }
                break;
            default:
                if (bigArm_Left != null)
                {
                    bigArm_Left.useMotor = false;
                }
                if (bigArm_Right != null)
                {
                    bigArm_Right.useMotor = false;
                }
                break;
        }
    }
    /// <summary>
    /// Down is the only direction that writes a negative speed. Up, Left and Right all write
    /// +motorOfThigh to both thigh hinges, so turning either way drives the thighs the same way.
    /// Other directions release the motors.
    /// </summary>
    public void ThighTurn(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                if (thigh_Left != null)
                {
                    thigh_Left.useMotor = true;
                    jointMotorThigh_L.motorSpeed = motorOfThigh;
                    thigh_Left.motor = jointMotorThigh_L;
                }
                if (thigh_Right != null)
                {
                    thigh_Right.useMotor = true;
                    jointMotorThigh_R.motorSpeed = motorOfThigh;
                    thigh_Right.motor = jointMotorThigh_R;
                }
                break;
            case Direction.Down:
                if (thigh_Left != null)
                {
                    thigh_Left.useMotor = true;
                    jointMotorThigh_L.motorSpeed = -motorOfThigh;
                    thigh_Left.motor = jointMotorThigh_L;
                }
                if (thigh_Right != null)
                {
                    thigh_Right.useMotor = true;
                    jointMotorThigh_R.motorSpeed = -motorOfThigh;
                    thigh_Right.motor = jointMotorThigh_R;
                }
                break;
            case Direction.Left:
                if (thigh_Left != null)
                {
                    thigh_Left.useMotor = true;
                    jointMotorThigh_L.motorSpeed = motorOfThigh;
                    thigh_Left.motor = jointMotorThigh_L;
                }
                if (thigh_Right != null)
                {
                    thigh_Right.useMotor = true;
                    jointMotorThigh_R.motorSpeed = motorOfThigh;
                    thigh_Right.motor = jointMotorThigh_R;
                }
                break;
            case Direction.Right:
                if (thigh_Left != null)
                {
                    thigh_Left.useMotor = true;
                    jointMotorThigh_L.motorSpeed = motorOfThigh;
                    thigh_Left.motor = jointMotorThigh_L;
                }
                if (thigh_Right != null)
                {
                    thigh_Right.useMotor = true;
                    jointMotorThigh_R.motorSpeed = motorOfThigh;
                    thigh_Right.motor = jointMotorThigh_R;
                }
                break;
            default:
                if (thigh_Left != null)
                {
                    thigh_Left.useMotor = false;
                }
                if (thigh_Right != null)
                {
                    thigh_Right.useMotor = false;
                }
                break;
        }
    }
    /// <summary>
    /// Uses the same sign pattern as LittleArmTurn: Up and Right write -motorOfLeg, and Down and
    /// Left write +motorOfLeg. Other directions release the motors, and a null hinge is skipped.
    /// </summary>
    public void LegTurn(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                if (leg_Left != null)
                {
                    leg_Left.useMotor = true;
                    jointMotorLeg_L.motorSpeed = -motorOfLeg;
                    leg_Left.motor = jointMotorLeg_L;
                }
                if (leg_Right != null)
                {
                    leg_Right.useMotor = true;
                    jointMotorLeg_R.motorSpeed = -motorOfLeg;
                    leg_Right.motor = jointMotorLeg_R;
                }
                break;
            case Direction.Down:
                if (leg_Left != null)
                {
                    leg_Left.useMotor = true;
                    jointMotorLeg_L.motorSpeed = motorOfLeg;
                    leg_Left.motor = jointMotorLeg_L;
                }
                if (leg_Right != null)
                {
                    leg_Right.useMotor = true;
                    jointMotorLeg_R.motorSpeed = motorOfLeg;
                    leg_Right.motor = jointMotorLeg_R;
                }
                break;
            case Direction.Left:
                if (leg_Left != null)
                {
                    leg_Left.useMotor = true;
                    jointMotorLeg_L.motorSpeed = motorOfLeg;
                    leg_Left.motor = jointMotorLeg_L;
                }
                if (leg_Right != null)
                {
                    leg_Right.useMotor = true;
                    jointMotorLeg_R.motorSpeed = motorOfLeg;
                    leg_Right.motor = jointMotorLeg_R;
                }
                break;
            case Direction.Right:
                if (leg_Left != null)
                {
                    leg_Left.useMotor = true;
                    jointMotorLeg_L.motorSpeed = -motorOfLeg;
                    leg_Left.motor = jointMotorLeg_L;
                }
                if (leg_Right != null)
                {
                    leg_Right.useMotor = true;
                    jointMotorLeg_R.motorSpeed = -motorOfLeg;
                    leg_Right.motor = jointMotorLeg_R;
                }
                break;
            default:
                if (leg_Left != null)
                {
                    leg_Left.useMotor = false;
                }
                if (leg_Right != null)
                {
                    leg_Right.useMotor = false;
                }
                break;
        }
    }

    /// <summary>
    /// 身体部位的节点脱离。
    /// </summary>
    public void BodyJointBreak(Joint2D joint, BodyComponent self)
    {
        // Returns without effect until Start has built the lookup.
        if (this.jointObjectDictionary == null)
        {
            return;
        }
        // A joint with no JointObject entry is logged by its GameObject name and otherwise
        // ignored. It posts no event, tells no BodyComponent and shows no rope.
        if (!jointObjectDictionary.ContainsKey(joint))
        {
            Debugx.LogError("不存在此关节的配置数据" + joint.gameObject.name);
            return;
        }
        JointObject jointObject = jointObjectDictionary[joint];
        // The configured event type picks which notification, if any, is posted. WAISTBROKE and
        // unlisted types post nothing, but every known joint still reaches the body-part handling
        // after this switch.
        switch (jointObject.brokeEventType)
        {
            case BrokeEventType.ARMBROKE:
                // When the selected character is "0", limb-break notifications are not posted, but
                // the body-part handling after the outer switch still runs.
                if (CustomGamedata.Instance.dataUnion.currSelectCharacter == "0")
                {
                    break;
                }
                // The body part that owns the joint picks the side. Dabi1, Dabi1_2, Xiaobi1 and
                // HandRight post RightArmBroke, and the matching 2 types and HandLeft post
                // LeftArmBroke. Any other part type posts nothing.
                switch (self.bodyType)
                {
                    case BodyType.Dabi1:
                    case BodyType.Dabi1_2:
                    case BodyType.Xiaobi1:
                    case BodyType.HandRight:
                        Singleton<XJEventManager>.Instance.PostNotification("RightArmBroke", null, new EventArgs());

                        break;
                    case BodyType.Dabi2:
                    case BodyType.Dabi2_2:
                    case BodyType.Xiaobi2:
                    case BodyType.HandLeft:
                        Singleton<XJEventManager>.Instance.PostNotification("LeftArmBroke", null, new EventArgs());

                        break;
                    default:
                        break;
                }
                break;
            case BrokeEventType.LEGBROKE:
                if (CustomGamedata.Instance.dataUnion.currSelectCharacter == "0")
                {
                    break;
                }
                // The same side mapping as the arm case, using the Datui, Xiaotui and Foot body
                // types.
                switch (self.bodyType)
                {
                    case BodyType.Datui1:
                    case BodyType.Datui1_2:
                    case BodyType.Xiaotui1:
                    case BodyType.FootRight:
                        Singleton<XJEventManager>.Instance.PostNotification("RightLegBroke", null, new EventArgs());
                        break;
                    case BodyType.Datui2:
                    case BodyType.Datui2_2:
                    case BodyType.Xiaotui2:
                    case BodyType.FootLeft:
                        Singleton<XJEventManager>.Instance.PostNotification("LeftLegBroke", null, new EventArgs());
                        break;
                    default:
                        break;
                }
                break;
            case BrokeEventType.WAISTBROKE:
                break;
            case BrokeEventType.DEAD:
                // Reads the shared Instance rather than this object. The post is skipped once the
                // fight is won or the character is already dead, so a second DEAD joint does not
                // trigger death again.
                if (FightSceneManager.instance.isWin == false && Character.Instance.CharacterDead == false)
                {
                    Singleton<XJEventManager>.Instance.PostNotification("PlayerDead", null, new EventArgs());

                }
                break;
            default:
                break;
        }

        // The body on the far side of the joint may have no BodyComponent, in which case only self
        // is told. Each side gets its own injured type and point object from the JointObject.
        BodyComponent targetBody = joint.connectedBody.GetComponent<BodyComponent>();
        self.BodyJointBreak(jointObject.injuredTypeA, jointObject.pointObjectA);
        if (targetBody != null)
        {
            targetBody.BodyJointBreak(jointObject.injuredTypeB, jointObject.pointObjectB);
        }
        if (jointObject.brokenRope != null)
        {
            // The rope is unparented before it is activated, so it stays in the world rather than
            // following its former parent's transform or being hidden along with it.
            jointObject.brokenRope.transform.SetParent(null);

            jointObject.brokenRope.SetActive(true);
        }
    }
}
