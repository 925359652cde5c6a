using UnityEngine;

public class WheelOfVehicle1 : TK2DRootObject
{

    /// <summary>
    /// Latch set by the collision callbacks and cleared every physics step, so onGround only stays
    /// true while contact keeps being reported.
    /// </summary>
    private bool onGroundDetect;

    void FixedUpdate()
    {
        if (onGroundDetect)
        {
            // Writes a static shared flag, so with several wheels the last FixedUpdate in a step
            // decides the value.
            Vehicle1.onGround = true;
            onGroundDetect = false;
        }
        else
        {
            Vehicle1.onGround = false;
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if(collision.gameObject.layer == LayerMask.NameToLayer("ground") || collision.gameObject.layer == LayerMask.NameToLayer("TriggerArea"))
        {
            // Only the first contact point is checked; a contact below the wheel centre counts as
            // ground, not a wall or ceiling.
            if (collision.contacts[0].point.y < transform.position.y)
            {
                onGroundDetect = true;
            }
        }

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("ground") || collision.gameObject.layer == LayerMask.NameToLayer("TriggerArea"))
        {
            if (collision.contacts[0].point.y < transform.position.y)
            {
                onGroundDetect = true;
            }
        }
    }
}
