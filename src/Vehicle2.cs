/*
 * Drives a jointed bicycle each physics step from the arrow keys or the on-screen flags in
 * FightSceneView, as long as the character has not detached from it. Forward and back run the
 * hinge motors of both wheels. Left and right push the body with a torque that fades as it spins
 * faster, and holding Space or the special button locks both wheels in place. Start must find
 * every named child, joint and rigidbody first, because Controller uses them without null checks.
 * Events from XJEventManager, registered while enabled, detach the rider or make single hand and
 * foot joints break.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ZendaRa;

/// <summary>
/// 自行车
/// </summary>
public class Vehicle2 : TK2DRootObject
{
    /// <summary>
    /// 后车轮刚体
    /// </summary>
    private Rigidbody2D backWheelRigidbody;
    /// <summary>
    /// 前车轮刚体
    /// </summary>
    private Rigidbody2D frontWheelRigidbody;
    /// <summary>
    /// 后齿轮圆盘刚体
    /// </summary>
    private Rigidbody2D gearRigidbody;

    private Rigidbody2D bodyFrontRigidbody;
    private Rigidbody2D bodyBackRigidbody;
    /// <summary>
    /// 后车轮关节
    /// </summary>
    private HingeJoint2D backWheelJoint;
    /// <summary>
    /// 前车轮关节
    /// </summary>
    private HingeJoint2D frontWheelJoint;
    /// <summary>
    /// 齿轮关节
    /// </summary>
    private HingeJoint2D gearJoint;

    //电机信息
    private JointMotor2D backWheelJointMotor;
    private JointMotor2D frontWheelJointMotor;
    private JointMotor2D gearJointMotor;

    /// <summary>
    /// 声音节奏
    /// </summary>
    public float toneTime;
    /// <summary>
    /// Seconds accumulated since the pedalling sound last played; compared against toneTime.
    /// </summary>
    private float toneTempTime;


    //手脚关节
    /// <summary>
    /// 左手
    /// </summary>
    FixedJoint2D leftHandJoint;
    /// <summary>
    /// 右手
    /// </summary>
    FixedJoint2D rightHandJoint;

    /// <summary>
    /// 左脚
    /// </summary>
    FixedJoint2D leftFootJoint;
    /// <summary>
    /// 右脚
    /// </summary>
    FixedJoint2D rightFootJoint;

    /// <summary>
    /// Filled in Start and destroyed as a group by OutOfVehicle.
    /// </summary>
    private List<FixedJoint2D> handsJoints = new List<FixedJoint2D>();

    private List<FixedJoint2D> footJoints = new List<FixedJoint2D>();

    //手的耐力
    public float handEndurance;
    //脚的耐力
    public float footEndurance;

    /// <summary>
    /// 电机动力
    /// </summary>
    public float motor;
    /// <summary>
    /// 车轮阻力
    /// </summary>
    public float wheelDamping;
    /// <summary>
    /// 最大转向力矩
    /// </summary>
    public float maxTorque;
    /// <summary>
    /// 躯干控制
    /// </summary>
    public float rotateForce;

    /// <summary>
    /// 最大旋转速度
    /// </summary>
    public float maxRotateSpeed;

    /// <summary>
    /// 速度重置
    /// </summary>
    private bool useBreak;

    /// <summary>
    /// Finds children by fixed hierarchy paths, so a missing path or component throws here. Motor
    /// settings are copied out of the joints because JointMotor2D is a struct: a change only takes
    /// effect once the copy is assigned back to the joint, which Controller does.
    /// </summary>
    private void Start()
    {
        bodyFrontRigidbody = transform.Find("Vehicle/Body_Front").GetComponent<Rigidbody2D>();
        bodyBackRigidbody = transform.Find("Vehicle/Body_Middle").GetComponent<Rigidbody2D>();

        backWheelRigidbody = transform.Find("Vehicle/BackWheel").GetComponent<Rigidbody2D>();
        frontWheelRigidbody = transform.Find("Vehicle/FrontWheel").GetComponent<Rigidbody2D>();
        
        //手关节
        FixedJoint2D[] handJoints = transform.Find("Vehicle/Body_Front").GetComponents<FixedJoint2D>();
        // Takes the first two FixedJoint2D on Body_Front as the hands, so that object needs at
        // least two of them.
        handsJoints.Add(handJoints[0]);
        handsJoints.Add(handJoints[1]);
        footJoints.Add(transform.Find("Vehicle/Pedal_1L").GetComponent<FixedJoint2D>());
        footJoints.Add(transform.Find("Vehicle/Pedal_2L").GetComponent<FixedJoint2D>());
        gearRigidbody = transform.Find("Vehicle/Gear").GetComponent<Rigidbody2D>();

        frontWheelJoint = frontWheelRigidbody.transform.GetComponent<HingeJoint2D>();
        backWheelJoint = backWheelRigidbody.transform.GetComponent<HingeJoint2D>();
        gearJoint = gearRigidbody.transform.GetComponent<HingeJoint2D>();

        frontWheelJointMotor = frontWheelJoint.motor;
        backWheelJointMotor = backWheelJoint.motor;
        gearJointMotor = gearJoint.motor;

        // These torque limits reach the joints only when Controller assigns the motor copies back,
        // on the first forward or back input.
        frontWheelJointMotor.maxMotorTorque = maxTorque;
        backWheelJointMotor.maxMotorTorque = maxTorque;

        frontWheelRigidbody.angularDrag = wheelDamping;
        backWheelRigidbody.angularDrag = wheelDamping;

        //手脚赋值
        leftHandJoint = handsJoints[0];
        rightHandJoint = handJoints[1];
        leftFootJoint = transform.Find("Vehicle/Pedal_1L").GetComponent<FixedJoint2D>();
        rightFootJoint = transform.Find("Vehicle/Pedal_2L").GetComponent<FixedJoint2D>();
    }

    private void FixedUpdate()
    {
        Controller();
    }

    /// <summary>
    /// 控制部分
    /// </summary>
    private void Controller()
    {
        // The gear disc copies the front wheel's rotation each step, so it turns with the wheel.
        gearRigidbody.rotation = frontWheelRigidbody.rotation;

        if (!Character.Instance.DetachVehicle)
        {
            if (Input.GetKey(KeyCode.UpArrow) || FightSceneView.Instance.moveForward)
            {
                // While the key is held, the sound plays at most once per toneTime seconds of
                // accumulated step time.
                if (toneTempTime >= toneTime)
                {
                    AudioManager.Instance.PlayTone("player102");
                    toneTempTime = 0;
                }
                else
                {
                    toneTempTime += Time.deltaTime;
                }
                frontWheelJoint.useMotor = true;
                frontWheelJointMotor.motorSpeed = motor;
                // Assigning the copy back is what applies motorSpeed; changing the copy alone does
                // nothing to the joint.
                frontWheelJoint.motor = frontWheelJointMotor;

                backWheelJoint.useMotor = true;
                backWheelJointMotor.motorSpeed = motor;
                backWheelJoint.motor = backWheelJointMotor;

                // The gear's motor runs only while pedalling forward; reverse switches it off.
                gearJoint.useMotor = true;
            }
            else if (Input.GetKey(KeyCode.DownArrow) || FightSceneView.Instance.moveBack)
            {
                if (toneTempTime >= toneTime)
                {
                    AudioManager.Instance.PlayTone("player102");
                    toneTempTime = 0;
                }
                else
                {
                    toneTempTime += Time.deltaTime;
                }

                frontWheelJoint.useMotor = true;
                frontWheelJointMotor.motorSpeed = -motor;
                frontWheelJoint.motor = frontWheelJointMotor;

                backWheelJoint.useMotor = true;
                backWheelJointMotor.motorSpeed = -motor;
                backWheelJoint.motor = backWheelJointMotor;

                gearJoint.useMotor = false;
            }
            else
            {
                frontWheelJoint.useMotor = false;
                backWheelJoint.useMotor = false;
                // Resetting to toneTime makes the next press play the sound on its first step.
                toneTempTime = toneTime;
            }

            if (Input.GetKey(KeyCode.LeftArrow) || FightSceneView.Instance.turnLeft)
            {
                // Torque shrinks linearly as the body spins faster. With rotateForce 100 and
                // maxRotateSpeed 200, an angular speed of 50 gives 100 × (1 − 0.25) = 75, and a
                // speed of 200 or more gives 0. Left pushes the middle body with positive torque;
                // right pushes the front body with negative torque.
                float torque = rotateForce * (1 - Mathf.Min(1, Mathf.InverseLerp(0, maxRotateSpeed, Mathf.Abs(bodyBackRigidbody.angularVelocity))));
                bodyBackRigidbody.AddTorque(torque);
            }
            else if (Input.GetKey(KeyCode.RightArrow) || FightSceneView.Instance.turnRight)
            {
                float torque = rotateForce * (1 - Mathf.Min(1, Mathf.InverseLerp(0, maxRotateSpeed, Mathf.Abs(bodyFrontRigidbody.angularVelocity))));
                bodyFrontRigidbody.AddTorque(-torque);
            }

            //速度重置
            if (Input.GetKey(KeyCode.Space) || FightSceneView.Instance.special3Down)
            {
                // Captures each wheel's current angle once per press and sets both limits to it,
                // which pins the wheel. useBreak stops the angle from being re-captured every step
                // while the button is held.
                if (!useBreak)
                {
                    backWheelJoint.useLimits = true;
                    frontWheelJoint.useLimits = true;

                    JointAngleLimits2D jointAngleLimits2DFront = new JointAngleLimits2D();
                    jointAngleLimits2DFront.max = frontWheelJoint.jointAngle;
                    jointAngleLimits2DFront.min = frontWheelJoint.jointAngle;

                    frontWheelJoint.limits = jointAngleLimits2DFront;

                    JointAngleLimits2D jointAngleLimits2Dback = new JointAngleLimits2D();
                    jointAngleLimits2Dback.max = backWheelJoint.jointAngle;
                    jointAngleLimits2Dback.min = backWheelJoint.jointAngle;

                    backWheelJoint.limits = jointAngleLimits2Dback;

                    useBreak = true;
                }
            }
            else
            {
                if (useBreak)
                {
                    // Releasing only turns the limits off; the last limit values stay stored on
                    // the joints.
                    backWheelJoint.useLimits = false;
                    frontWheelJoint.useLimits = false;

                    useBreak = false;
                }
            }
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {

    }

    public void OnDead(object sender, EventArgs args)
    {
    }

    public void OutOfVehicle(object sender, EventArgs args)
    {
        // Destroying the hand and foot joints, plus the body's spring and fixed joints, frees the
        // rider from the frame.
        foreach (FixedJoint2D fixedJoint2D in footJoints)
        {
            Destroy(fixedJoint2D);
        }

        foreach (FixedJoint2D fixedJoint2D in handsJoints)
        {
            Destroy(fixedJoint2D);
        }

        Destroy(transform.Find("Vehicle/Body_Front").GetComponent<SpringJoint2D>());
        Destroy(transform.Find("Vehicle/Body_Middle").GetComponent<FixedJoint2D>());
    }

    private void OnEnable()
    {
        // Each listener added here is removed in OnDisable, so handlers are not left registered
        // while the component is disabled.
        XJEventManager.Instance.AddListener("PlayerDead", OnDead);
        XJEventManager.Instance.AddListener("OutOfVehicle", OutOfVehicle);

        XJEventManager.Instance.AddListener("LeftArmBroke", LeftArmBroke);
        XJEventManager.Instance.AddListener("RightArmBroke", RightArmBroke);

        XJEventManager.Instance.AddListener("LeftLegBroke", LeftLegBroke);
        XJEventManager.Instance.AddListener("RightLegBroke", RightLegBroke);
    }

    private void OnDisable()
    {
        XJEventManager.Instance.RemoveListener("PlayerDead", OnDead);
        XJEventManager.Instance.RemoveListener("OutOfVehicle", OutOfVehicle);

        XJEventManager.Instance.RemoveListener("LeftArmBroke", LeftArmBroke);
        XJEventManager.Instance.RemoveListener("RightArmBroke", RightArmBroke);

        XJEventManager.Instance.RemoveListener("LeftLegBroke", LeftLegBroke);
        XJEventManager.Instance.RemoveListener("RightLegBroke", RightLegBroke);
    }

    public void LeftArmBroke(object sender, EventArgs args)
    {
        if (leftHandJoint != null)
        {
            // A break force of zero lets the physics break this joint as soon as any reaction
            // force acts on it.
            leftHandJoint.breakForce = 0;
        }
    }

    public void RightArmBroke(object sender, EventArgs args)
    {
        if (rightHandJoint != null)
        {
            rightHandJoint.breakForce = 0;
        }
    }

    public void LeftLegBroke(object sender, EventArgs args)
    {
        if (leftFootJoint != null)
        {
            leftFootJoint.breakForce = 0;
        }
    }

    public void RightLegBroke(object sender, EventArgs args)
    {
        if (rightFootJoint != null)
        {
            rightFootJoint.breakForce = 0;
        }
    }
}
