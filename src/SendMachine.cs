/*
 * A launcher arm that swings once on command and flings the rigidbodies inside its trigger.
 * OnMessage starts a swing only from WaitStart and plays attackAudio. FixedUpdate then rotates the
 * arm toward the rotation that turns orgDir into targetDir, at sendAngleSpeed degrees per second.
 * It then switches to InReturn and rotates back at backAngleSpeed until within 5 degrees of the
 * start, and becomes WaitStart again. While the arm is Running, each body in the trigger is pushed
 * along the arm's up axis.
 */
using UnityEngine;
using ZendaRa;

/// <summary>
/// 发射机械
/// </summary>
public class SendMachine : TK2DRootObject
{
    public float power;
    public Transform orgPos;
    public Transform orgDirPos;
    public Transform targetDirPos;
    public float sendAngleSpeed;
    public float backAngleSpeed;
    Vector3 orgDir;
    Vector3 targetDir;
    Quaternion orgRotation;
    Quaternion targetRotation;
    ActorState actorState;

    public string attackAudio = "TrianglePopup";

    void Start ()
    {
        rgdBody2D = GetComponent<Rigidbody2D> ();
        orgRotation = transform.rotation;
        // Both directions are sampled once from the marker transforms, so moving the markers later
        // has no effect.
        orgDir = (orgDirPos.position - orgPos.position).normalized;
        targetDir = (targetDirPos.position - orgPos.position).normalized;
    }

    void FixedUpdate ()
    {
        switch (actorState)
        {
            case ActorState.WaitStart:
                actorState = ActorState.WaitStart;
                break;
            case ActorState.Running:
                // The target is the start rotation composed with the turn from orgDir to
                // targetDir; for example, with orgDir right and targetDir up, the arm turns 90
                // degrees from its start.
                Quaternion turnTarget =orgRotation*Quaternion.FromToRotation (orgDir, targetDir);
                // Each step is capped at fixedDeltaTime*sendAngleSpeed degrees; 360 at a 0.02 step
                // gives 7.2 degrees, so a 90-degree swing takes about 13 steps.
                transform.rotation = Quaternion.RotateTowards (transform.rotation, turnTarget, Time.fixedDeltaTime * sendAngleSpeed);
                // The swing ends once its angular distance from the start reaches the target's
                // distance from the start.
                if (Quaternion.Angle (transform.rotation, orgRotation) >= Quaternion.Angle(turnTarget, orgRotation))
                {
                    targetRotation = transform.rotation;
                    actorState = ActorState.InReturn;
                }
                break;
            case ActorState.InReturn:
                transform.rotation = Quaternion.RotateTowards (transform.rotation, orgRotation, Time.fixedDeltaTime * backAngleSpeed);
                // The return is not snapped exactly, so an offset of under 5 degrees can remain
                // for the next swing.
                if (Quaternion.Angle (transform.rotation, orgRotation) < 5)
                {
                    actorState = ActorState.WaitStart;
                }
                break;
        }
    }

    public override void OnMessage (TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
        base.OnMessage (tK2DRootObject);
        // Messages that arrive during a swing or a return are ignored.
        if (actorState == ActorState.WaitStart)
        {
            actorState = ActorState.Running;
            if (attackAudio != null && attackAudio != string.Empty)
            {
                AudioManager.Instance.PlayTone(attackAudio);
            }
        }
    }

    private void OnTriggerEnter2D (Collider2D collision)
    {

    }

    private void OnTriggerStay2D (Collider2D collision)
    {
        if (actorState != ActorState.Running) return;
        Rigidbody2D rgd2D = collision.GetComponent<Rigidbody2D>();
        if (rgd2D != null)
        {
            Vector2 dir = transform.up;
            // The impulse is applied on every stay callback while Running, so a body that stays
            // inside across several steps is pushed repeatedly.
            rgd2D.AddForce (dir * power, ForceMode2D.Impulse);
            actorState = ActorState.Running;
        }
    }  
}
