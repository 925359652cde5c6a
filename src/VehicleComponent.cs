using UnityEngine;


/// <summary>
/// 载具上的组件脚本
/// </summary>
public class VehicleComponent : TK2DRootObject
{
    // Use this for initialization
    void Start()
    {
        // Fills the inherited rigidbody field that base force handling is expected to use.
        rgdBody2D = GetComponent<Rigidbody2D>();
    }

    public override void OnForce(Vector3 force)
    {
        base.OnForce(force);
    }
}
