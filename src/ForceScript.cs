/*
 * Launches a physics body on command: the body can start frozen as a static body, and OnMessage
 * makes it dynamic and kicks it with one impulse of strength power.
 */
using UnityEngine;
public class ForceScript : TK2DRootObject
{
    public float power;
    public Transform forceDirection;
    public bool isInitStop;    
    private void Start()
    {
        rgdBody2D = GetComponent<Rigidbody2D>();
        if (isInitStop)
        {
            // rgdBody2D must be present, since Start and OnMessage both use it without a null
            // check.
            rgdBody2D.bodyType = RigidbodyType2D.Static;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
    }
    public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
        rgdBody2D.bodyType = RigidbodyType2D.Dynamic;
        // The impulse points along forceDirection's up axis and is applied at forceDirection's
        // position, so an off-centre point also spins the body.
        rgdBody2D.AddForceAtPosition(new Vector2(forceDirection.up.x, forceDirection.up.y) * power, forceDirection.position, ForceMode2D.Impulse);
    }
}
