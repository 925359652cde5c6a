/*
 * Runs a one-wheeled vehicle whose rider is held on by breakable hand and foot fixed joints and
 * two spring joints. On each physics step, unless the character is detached, Balance pushes the
 * body back when its tilt leaves a set range, and Controller damps the wheel, drives its hinge
 * motor and starts a jump. The jump coroutine frees a PowerWheel object, pushes it down and the
 * body up with a force that fades with distance, then turns the springs back on and relocks the
 * PowerWheel near the TransCenter point. Limb-break and OutOfVehicle events set joint break forces
 * to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZendaRa;
public class Vehicle1 : TK2DRootObject
{
    public Rigidbody2D bodyOfVehicle;
    public HingeJoint2D wheel;
    public float motor;

    JointMotor2D motorOfWheel;
    private FixedJoint2D lockWheelJoint;
    /// <summary>
    /// The three spring joints on PowerWheel; a jump turns them off while the wheel is pushed down
    /// and back on to pull it back.
    /// </summary>
    private List<SpringJoint2D> recycleSprings = new List<SpringJoint2D>();
    /// <summary>
    /// 手部关节
    /// </summary>
    public List<FixedJoint2D> handJoint = new List<FixedJoint2D>();
    /// <summary>
    /// 脚部关节
    /// </summary>
    public List<FixedJoint2D> footJoint = new List<FixedJoint2D>();
    /// <summary>
    /// 左手关节
    /// </summary>
    public FixedJoint2D leftHandJoint;
    /// <summary>
    /// 右手关节
    /// </summary>
    public FixedJoint2D rightHandJoint;
    /// <summary>
    /// 左脚关节
    /// </summary>
    public FixedJoint2D leftFootJoint;
    /// <summary>
    /// 右脚关节
    /// </summary>
    public FixedJoint2D rightFootJoint;
    /// <summary>
    /// 身体关节
    /// </summary>
    public SpringJoint2D bodyJoint;
    /// <summary>
    /// 臀部关节
    /// </summary>
    public SpringJoint2D hipJoint;

    Rigidbody2D wheelRigidbody;
    /// <summary>
    /// The TransCenter child of the body: the reference point the wheel is lined up with and jump
    /// distances are measured from.
    /// </summary>
    Transform transcenter;
    public float toneTime;
    float toneTempTime;

    /// <summary>
    /// Tilt limits in degrees, with the angle normalised to the range -180 to 180: below
    /// limitOfRight or above limitOfLeft, Balance applies a restoring torque.
    /// </summary>
    public int limitOfRight;
    public int damping;
    public int limitOfLeft;
    public float jumpMaxDistance;
    private float jumpMinDistance = 1f;
    public float jumpForce;
    public float powOfBalance;
    public float recoverDump;

    /// <summary>
    /// Set while a Jump coroutine runs, so Controller starts no second one.
    /// </summary>
    bool isJumping;
    /// <summary>
    /// Space pressed in a frame, kept until a physics step reads it.
    /// </summary>
    bool jumpKeyDown;
    public bool IsJumping { get { return isJumping; }set { isJumping = value; } }

    /// <summary>
    /// 是否在地面上
    /// </summary>
    public static bool onGround;

    /// <summary>
    /// 手可以承受的力量
    /// </summary>
    public float strengthOfHand;
    /// <summary>
    /// 脚可以承受的力量
    /// </summary>
    public float strengthOfFoot;

    void OnJointBreak(float breakForce)
    {
    }

    void Start()
    {
        bodyOfVehicle = transform.Find("Vehicle1/cheshen/cheshen/cheshen").GetComponent<Rigidbody2D>();
        wheel = transform.Find("Vehicle1/cheshen/lunzi/lunzi/lunzi").GetComponent<HingeJoint2D>();
        wheelRigidbody = wheel.GetComponent<Rigidbody2D>();

        motorOfWheel = wheel.motor;
        SpringJoint2D[] wheelSprings = transform.Find("Vehicle1/cheshen/lunzi/lunzi/PowerWheel").GetComponents<SpringJoint2D>();
        lockWheelJoint = transform.Find("Vehicle1/cheshen/lunzi/lunzi/PowerWheel").GetComponent<FixedJoint2D>();
        FixedJoint2D[] bodyJoints = transform.Find("Vehicle1/cheshen/cheshen/cheshen").GetComponents<FixedJoint2D>();
        // The array indices rely on the order of components on each object: body joints are left
        // then right foot, arm joints are right then left hand, and the cheshen springs are body
        // then hip.
        FixedJoint2D[] armJoints = transform.Find("Vehicle1/cheshen/chegan/shoubi/shoubi/shoubi").GetComponents<FixedJoint2D>();
        SpringJoint2D[] bodySpringJoint = transform.Find("Vehicle1/cheshen/chegan/chegan/chegan").GetComponents<SpringJoint2D>();
        Transform center = bodyOfVehicle.transform.Find("center");
        leftFootJoint = bodyJoints[0];
        rightFootJoint = bodyJoints[1];
        rightHandJoint = armJoints[0];
        leftHandJoint = armJoints[1];
        bodyJoint = bodySpringJoint[0];
        hipJoint = bodySpringJoint[1];
        handJoint.Add(rightHandJoint);
        handJoint.Add(leftHandJoint);
        footJoint.Add(rightFootJoint);
        footJoint.Add(leftFootJoint);
        // The centre child only marks where the centre of mass goes, so it is destroyed once that
        // position has been copied.
        bodyOfVehicle.centerOfMass = new Vector2(center.localPosition.x, center.localPosition.y);
        transcenter = bodyOfVehicle.transform.Find("TransCenter");

        Destroy(center.gameObject);
        recycleSprings.Add(wheelSprings[0]);
        recycleSprings.Add(wheelSprings[1]);
        recycleSprings.Add(wheelSprings[2]);

        // Hand and foot joints break on their own once the joint force goes above these strengths.
        foreach(FixedJoint2D fj in handJoint)
        {
            fj.breakForce = strengthOfHand;
        }
        foreach(FixedJoint2D fj in footJoint)
        {
            fj.breakForce = strengthOfFoot;
        }

    }

    public void LeftArmBroke(object sender, System.EventArgs args)
    {
        if (leftHandJoint != null)
        {
            leftHandJoint.breakForce = 0;
        }
    }

    public void RightArmBroke(object sender, System.EventArgs args)
    {
        if (rightHandJoint != null)
        {
            rightHandJoint.breakForce = 0;
        }
    }

    public void LeftLegBroke(object sender, System.EventArgs args)
    {
        if (leftFootJoint != null)
        {
            leftFootJoint.breakForce = 0;
        }
    }

    public void RightLegBroke(object sender, System.EventArgs args)
    {
        if (rightFootJoint != null)
        {
            rightFootJoint.breakForce = 0;
            Debug.Log("rightFootBroke");
        }
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space)) jumpKeyDown = true;
    }


    private void FixedUpdate()
    {
        if (Character.Instance.DetachVehicle)
        {
            // Once detached, balancing and input stop and the wheel rolls freely.
            wheel.useMotor = false;
            return;
        }
        Balance();
        Controller();
    }

    void Grab()
    {
    }

    void OnEnable()
    {
        Singleton<XJEventManager>.Instance.AddListener("PlayerDead", OnDead);
        Singleton<XJEventManager>.Instance.AddListener("OutOfVehicle", OutOfVehicle);
        Singleton<XJEventManager>.Instance.AddListener("LeftArmBroke", LeftArmBroke);
        Singleton<XJEventManager>.Instance.AddListener("RightArmBroke", RightArmBroke);
        Singleton<XJEventManager>.Instance.AddListener("LeftLegBroke", LeftLegBroke);
        Singleton<XJEventManager>.Instance.AddListener("RightLegBroke", RightLegBroke);
    }
    void OnDisable()
    {
        Singleton<XJEventManager>.Instance.RemoveListener("PlayerDead", OnDead);
        Singleton<XJEventManager>.Instance.RemoveListener("OutOfVehicle", OutOfVehicle);
        Singleton<XJEventManager>.Instance.RemoveListener("LeftArmBroke", LeftArmBroke);
        Singleton<XJEventManager>.Instance.RemoveListener("RightArmBroke", RightArmBroke);
        Singleton<XJEventManager>.Instance.RemoveListener("LeftLegBroke", LeftLegBroke);
        Singleton<XJEventManager>.Instance.RemoveListener("RightLegBroke", RightLegBroke);
    }


    void WheelFit()
    {
        // Only x is changed, so the PowerWheel and wheel stay under the body's TransCenter while
        // their height is left to the jump.
        lockWheelJoint.transform.position = new Vector2(transcenter.position.x,lockWheelJoint.transform.position.y);
        wheel.transform.position = new Vector2(transcenter.position.x, wheel.transform.position.y);
    }


    public void OnDead(object sender, System.EventArgs args)
    {
        print("PlayerDead");
    }
    public void OutOfVehicle(object sender, System.EventArgs args)
    {
        foreach(FixedJoint2D fj in footJoint)
        {
            if(fj!=null)
            {
                fj.breakForce = 0;
            }
        }
        foreach(FixedJoint2D fj in handJoint)
        {
            if(fj!=null)
            {
                fj.breakForce = 0;
            }
        }
        if(bodyJoint!=null)
        {
            bodyJoint.breakForce = 0;
        }
        if(hipJoint!=null)
        {
            hipJoint.breakForce = 0;
        }
        // Emptying the lists means Balance's RemoveAll finds nothing to remove afterwards, so this
        // path does not set DetachVehicle.
        footJoint.Clear();
        handJoint.Clear();
    }

    void Balance()
    {
        // Broken joints compare equal to null, so RemoveAll drops them. DetachVehicle is set only
        // on the step where this call removes the last hand joints, leaving the list empty.
        if (handJoint.RemoveAll(fj => fj == null) > 0 && handJoint.Count == 0)
        {
            Character.Instance.DetachVehicle = true;
        }
        // eulerAngles.z lies between 0 and 360, so values of 180 or more are moved down by 360:
        // 350 becomes -10.
        float bodyDegree = bodyOfVehicle.transform.eulerAngles.z % 360f;
        if (Mathf.Abs(bodyDegree) >= 180f)
        {
            bodyDegree -= 360;
        }
        if (bodyDegree < limitOfRight)
        {
            // The torque grows with the square of the overshoot: with limitOfRight -30, a tilt of
            // -40 gives 100 × powOfBalance of positive, counterclockwise torque back towards the
            // range.
            bodyOfVehicle.AddTorque(Mathf.Pow(bodyDegree - limitOfRight, 2) * powOfBalance, ForceMode2D.Force);
        }
        else if (bodyDegree > limitOfLeft)
        {
            bodyOfVehicle.AddTorque(Mathf.Pow(bodyDegree - limitOfLeft, 2) * -powOfBalance, ForceMode2D.Force);
        }
    }
    void Controller()
    {
        // The damping torque opposes the wheel's spin, and angularVelocity in degrees per second
        // is divided into turns: damping 10 at 720 degrees per second gives a torque of -20.
        wheelRigidbody.AddTorque(-damping * wheelRigidbody.angularVelocity / 360f, ForceMode2D.Force);

        if (Input.GetKey(KeyCode.UpArrow) || FightSceneView.Instance.moveForward)
        {
            if(toneTempTime >= toneTime)
            {
                AudioManager.Instance.PlayTone("player101");
                toneTempTime = 0;
            }
            else
            {
                toneTempTime += Time.deltaTime;
            }

            wheel.useMotor = true;
            motorOfWheel.motorSpeed = motor;
            wheel.motor = motorOfWheel;

        }
        else if (Input.GetKey(KeyCode.DownArrow) || FightSceneView.Instance.moveBack)
        {
            if(toneTempTime >= toneTime)
            {
                AudioManager.Instance.PlayTone("player101");
                toneTempTime = 0;
            }
            else
            {
                toneTempTime += Time.deltaTime;
            }

            wheel.useMotor = true;
            motorOfWheel.motorSpeed = -motor;
            wheel.motor = motorOfWheel;
        }
        else
        {
            toneTempTime = toneTime;

            wheel.useMotor = false;
        }

        // The flag is cleared even when a jump is already running, so a press during a jump is
        // dropped, not queued.
        if (Input.GetKeyDown(KeyCode.Space) || jumpKeyDown || FightSceneView.Instance.special2Down)
        {
            jumpKeyDown = false;
            if (!IsJumping)
            {
                StartCoroutine(Jump());
            }
        }

    }

    /// <summary>
    /// Locking stops both bodies, moves them onto TransCenter, resets the PowerWheel's rotation and
    /// turns its fixed joint on. Unlocking turns the springs and that joint off so the PowerWheel
    /// can move freely.
    /// </summary>
    void LockWheel(bool lockWheel)
    {
        Debug.Log("Lock");
        if (lockWheel)
        {
            lockWheelJoint.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
            wheelRigidbody.velocity = Vector3.zero;
            lockWheelJoint.transform.position = transcenter.position;
            wheel.transform.position = transcenter.position;
            lockWheelJoint.transform.localRotation = Quaternion.identity;
            lockWheelJoint.enabled = true;
        }
        else
        {
            Debug.Log("Unlock");

          foreach(SpringJoint2D spring in recycleSprings)
            {
                spring.enabled = false;
            }

            lockWheelJoint.enabled = false;
        }
    }

    IEnumerator Jump()
    {
        float distance = 0;
        IsJumping = true;
        LockWheel(false);
        // The force falls in a straight line from jumpForce at distance 0 to nothing at
        // jumpMaxDistance: with jumpForce 100 and a maximum of 2, a distance of 0.5 gives 75 up on
        // the body and 37.5 down on the PowerWheel.
        float k = 1.0f / jumpMaxDistance;
        yield return null;
        while (distance < jumpMaxDistance)
        {
            Vector3 pos = lockWheelJoint.transform.position;
            distance = (transcenter.position.y - pos.y);

            // If the PowerWheel has risen above TransCenter, it is moved back level with it and
            // the distance is taken as positive.
            if (distance < 0)
            {
                distance = -distance;
                pos.y = transcenter.position.y;
                lockWheelJoint.transform.position = pos;

            }
            
            float force = jumpForce * (1 - distance * k);
            lockWheelJoint.gameObject.GetComponent<Rigidbody2D>().AddForce(Vector2.down * force * 0.5f,ForceMode2D.Force);
            // The upward push on the body is applied only while onGround is true; the downward
            // push on the PowerWheel is applied every frame.
            if (onGround)
            {
                bodyOfVehicle.AddForce(Vector2.up * force,ForceMode2D.Force);
            }
            WheelFit();
            yield return null;

        }
        // The PowerWheel is placed at exactly jumpMaxDistance below TransCenter with no velocity,
        // then the turned-on springs pull it back up.
        lockWheelJoint.transform.position = new Vector2(transcenter.position.x ,transcenter.position.y - jumpMaxDistance);

        lockWheelJoint.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        foreach(SpringJoint2D spring in recycleSprings)
        {
            spring.enabled = true;
        }

        // Waits until the PowerWheel is back within jumpMinDistance of TransCenter, or above it,
        // before locking and allowing the next jump.
        while (distance > jumpMinDistance )
        {
            WheelFit();
            distance = transcenter.position.y - lockWheelJoint.transform.position.y;
            if (distance < 0)
            {
                break;
            }
            yield return null;
        }
        LockWheel(true);
        IsJumping = false;
        base.StopCoroutine(Jump());
    }
}
