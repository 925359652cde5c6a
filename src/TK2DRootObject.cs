using UnityEngine;

/// <summary>
/// Base of every trap, body part and vehicle: it takes messages from switches, forces, damage,
/// explosions, needles and the sound area.
/// </summary>
public class TK2DRootObject : MonoBehaviour
{
    protected Rigidbody2D rgdBody2D;
    public float damage;
    /// <summary>
    /// The layer mask a blast reaches, set by SetLayer.
    /// </summary>
    protected int layer;
    protected bool isPlayMusic;

    public virtual void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
    }

    /// <summary>
    /// Pushes the body; z carries the ForceMode2D as a number.
    /// </summary>
    public virtual void OnForce(Vector3 force)
    {
        if (rgdBody2D != null)
        {
            rgdBody2D.AddForce(force, (ForceMode2D)(int)force.z);
        }
    }

    public virtual void OnDamage(float damage)
    {
    }

    public virtual void OnExplode()
    {
    }

    public virtual void OnNeedle(Transform transform)
    {
    }

    public virtual void OnPlayAudio(bool isPlay)
    {
        isPlayMusic = isPlay;
    }

    /// <summary>
    /// Blasts reach the player, vehicle and NormalCollider layers.
    /// </summary>
    protected void SetLayer()
    {
        layer = LayerMask.GetMask("player", "vehicle", "NormalCollider");
    }
}
