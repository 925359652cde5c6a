/*
 * Drives a scripted device that either slides or swings between an original pose and a target
 * pose. OnMessage reads ToggleState: "0" sends the device toward the target, and any other value
 * except "error" sends it back. FixedUpdate then steps it on each physics tick by actorState and
 * actorType. Rotate devices switch to Finish when they arrive and to WaitStart when they return,
 * while Move devices stay in their state. With isCloseAfterTrigger set, only the first accepted
 * message has any effect.
 */
using UnityEngine;
using System;
using ZendaRa.Racing;

public class NormalDevice : TK2DRootObject {

    [Tooltip("Actor Type(Move or Rotate ..)")]
    public ActorType actorType;
    [Tooltip("The Original Position(Move and Rotate can use it)")]
    public Transform orgPos;

    [Tooltip("The Original Direction Position(Rotate can use it)")]
    public Transform orgDirPos;
    /// <summary>
    /// This is the unit direction from orgPos to orgDirPos, captured once in Start for Rotate
    /// devices. Together with targetDir it sets the swing angle.
    /// </summary>
    private Vector3 orgDir;
    [Tooltip("The Target Direction Position(Rotate can use it)")]
    public Transform targetDirPos;
    private Vector3 targetDir;
    private ActorState actorState;
    [Tooltip("The Angle Speed Of Sending(Rotate can use it)")]
    public float sendAngleSpeed;
    [Tooltip("The Angle Speed Of Returning(Rotate can use it)")]
    public float backAngleSpeed;
    private Quaternion orgRotation;
    private Quaternion targetRotation;

    [Tooltip("Does the device close after trigger ?")]
    public bool isCloseAfterTrigger;
    [Tooltip("The  Speed Of Sending(Move can use it)")]
    public Transform targetMovePos;
    [Tooltip("The Move Speed Of Sending(Move can use it)")]
    public float sendSpeed;
    [Tooltip("The Move Speed Of Returning(Move can use it)")]
    public float backSpeed;
    /// <summary>
    /// Set true in Start and cleared after the first accepted message when isCloseAfterTrigger is
    /// on. Nothing here sets it back.
    /// </summary>
    private bool isCanTrigger;
    private void Start()
    {
        isCanTrigger = true;
        rgdBody2D = GetComponent<Rigidbody2D>();
        switch(actorType)
        {
            case ActorType.Move:
            break;
            case ActorType.Rotate:
                orgRotation = transform.rotation;
                // Rotate needs orgPos, orgDirPos and targetDirPos assigned, because these
                // positions are read here without checks.
                orgDir = (orgDirPos.position - orgPos.position).normalized;
                targetDir = (targetDirPos.position - orgPos.position).normalized;
            break;
        }
    }
    private void FixedUpdate()
    {
        switch(actorState)
        {
            case ActorState.WaitStart:
            break;
            case ActorState.Running:
                switch (actorType)
                {
                    case ActorType.Move:
                        // Move slides the body toward targetMovePos at sendSpeed units per second,
                        // for example 2 × 0.02 = 0.04 units per 0.02 s step. MoveTowards stops
                        // exactly on the target.
                        rgdBody2D.position = Vector3.MoveTowards(rgdBody2D.position, targetMovePos.position, sendSpeed * Time.fixedDeltaTime);
                        break;
                    case ActorType.Rotate:
                        // The swing target is the start rotation followed by the turn that maps
                        // orgDir onto targetDir; for example, (1,0) to (0,1) gives 90°.
                        Quaternion turnTarget = orgRotation * Quaternion.FromToRotation(orgDir, targetDir);

                        transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTarget , Time.fixedDeltaTime * sendAngleSpeed);
                        // Arrival is judged by the angle from the start rotation: once the device
                        // has turned at least as far as the target, the pose is stored and the
                        // send ends. At sendAngleSpeed 90 and a 0.02 s step, a 90° swing takes 50
                        // steps.
                        if (Quaternion.Angle(transform.rotation, orgRotation) >= Quaternion.Angle(turnTarget, orgRotation))
                        {
                            targetRotation = transform.rotation;
                            actorState = ActorState.Finish;
                        }
                        break;
                }
                    
            break;
            case ActorState.Finish:
            break;
            case ActorState.InReturn:
                switch (actorType)
                {
                    case ActorType.Move:
                        rgdBody2D.position = Vector3.MoveTowards(rgdBody2D.position, orgPos.position, backSpeed * Time.fixedDeltaTime);
                        break;
                    case ActorType.Rotate:
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, orgRotation, Time.fixedDeltaTime * backAngleSpeed);
                        // The return counts as done within 5° of the start rotation, so up to 5°
                        // of offset can remain when the state goes back to WaitStart.
                        if (Quaternion.Angle(transform.rotation, orgRotation) < 5)
                        {
                            actorState = ActorState.WaitStart;
                        }
                        break;
                }
            break;
        }
    }

    public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
        // The base handler runs on every message, even when triggering is closed or the value is
        // rejected.
        base.OnMessage(tK2DRootObject, null);
        if (!isCanTrigger)
        {
            return;
        }
        // args is read without a null check, so callers must pass a parameter that carries
        // ToggleState.
        string value = args.GetValue("ToggleState");
        if (value == "error")
        {
            return;
        }
        actorState = value == "0" ? ActorState.Running : ActorState.InReturn;
        if (isCloseAfterTrigger)
        {
            isCanTrigger = false;
        }
    }

   private void OnTriggerEnter2D(Collider2D collision) 
   {
   }

   private void OnTriggerStay2D(Collider2D collision)
   {
   }
}
