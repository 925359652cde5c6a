/*
 * A wind area that pushes objects away from its centre once it is started. isStart is set in the
 * inspector or by OnMessage, which also enables the child animation. While the zone is started,
 * each stay callback for a collider on the "player", "vehicle" or "NormalCollider" layer gives
 * that collider's TK2DRootObject a force of size power. The force points from the zone's position
 * toward the collider. OnPlayAudio plays playAudio at once and, while it is enabled, FixedUpdate
 * replays it every loopTime seconds.
 */
using UnityEngine;

/// <summary>
/// 风圈
/// </summary>
public class WindZone : TK2DRootObject
{
    public float power;
    BoxCollider2D boxCollider;
    ContinuityAnimation animation;
    public bool isStart;
    bool isPlayAudio;
    float runTimer;
    public string playAudio="WindZone";
    public float loopTime = 3;

    // Use this for initialization
    void Start()
    {
        boxCollider = transform.GetComponent<BoxCollider2D>();
        animation = GetComponentInChildren<ContinuityAnimation>();
        if (animation != null)
        {
            // The animation runs from the start only if the zone begins active.
            animation.enabled = isStart;
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {

    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (!isStart) return;
        if (collision.gameObject.layer == LayerMask.NameToLayer("player") || collision.gameObject.layer == LayerMask.NameToLayer("vehicle")
            || collision.gameObject.layer == LayerMask.NameToLayer("NormalCollider"))
        {
            TK2DRootObject root = collision.GetComponent<TK2DRootObject>();
            if (root != null)
            {
                Vector3 offset = collision.transform.position - transform.position;
                // Only the direction depends on position, not the distance; for example, an offset
                // of (3,4,0) with power 10 gives a force of (6,8,0).
                Vector3 dir = new Vector3(offset.normalized.x * power, offset.normalized.y * power, 0);
                root.OnForce(dir);
            }
        }
    }

    public override void OnMessage(TK2DRootObject tK2DRootObject, MyEventParameter args = null)
    {
        // Nothing in this class sets isStart back to false, so a message only ever starts the
        // zone.
        isStart = true;
        if (animation!=null)
        {
            animation.enabled = true;
        }
    }

    public override void OnPlayAudio(bool isPlay)
    {
        // Turning audio off stops the replays, but runTimer keeps its current value.
        isPlayAudio = isPlay;
        if (isPlayAudio && playAudio!=null && playAudio!=string.Empty)
        {
            ZendaRa.AudioManager.Instance.PlayTone(playAudio);
        }
    }

    private void FixedUpdate()
    {
        if (!isStart) return;
        if (isPlayAudio)
        {
            runTimer += Time.fixedDeltaTime;
            // With loopTime 3 and a 0.02 step, the sound repeats every 150 started steps.
            if (runTimer >= loopTime)
            {
                if (playAudio != null && playAudio != string.Empty)
                {
                    ZendaRa.AudioManager.Instance.PlayTone(playAudio);
                }
                runTimer = 0;
            }
        }
    }
}
