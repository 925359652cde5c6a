/*
 * A push zone: on every physics step that a collider on the vehicle or NormalCollider layer stays
 * inside, that collider's TK2DRootObject gets OnForce with the zone's up axis scaled by power.
 */
using UnityEngine;
public class ForceZone : TK2DRootObject
{
    public float power;
    private void Start()
    {
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("vehicle")
            || collision.gameObject.layer == LayerMask.NameToLayer("NormalCollider"))
        {
            TK2DRootObject obj = collision.GetComponent<TK2DRootObject>();
            if (obj != null)
            {
                // Unlike the impulse callers, z here is transform.up.z times power, which is 0
                // while the zone is rotated only about z.
                obj.OnForce(transform.up * power);
            }
        }
    }

    public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
    }
}
