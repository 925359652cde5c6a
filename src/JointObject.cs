/*
 * Serializable record for one breakable Joint2D: each side's transform and InjuredType, the rope
 * and blood objects, and a BrokeEventType.
 */
using System;
using UnityEngine;

[Serializable]
public class JointObject
{
    public string name;
    public Joint2D joint;
    public Transform pointObjectA;
    public InjuredType injuredTypeA;
    public Transform pointObjectB;
    public InjuredType injuredTypeB;
    public GameObject brokenRope;
    public GameObject bloodParticleSystem;

    public BrokeEventType brokeEventType;

}
