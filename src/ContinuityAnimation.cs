/*
 * Cycles a SpriteRenderer through the sprites list, advancing one sprite each time frameTime
 * seconds add up; it starts playing, and Play turns it on or off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A frame-by-frame sprite animation that runs while playing and enabled.
/// </summary>
public class ContinuityAnimation : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    public float frameTime = 0.1f;
    private SpriteRenderer spriteRenderer;
    private bool isPlaying = true;
    private float timer;
    private int index;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Play(bool isPlay)
    {
        isPlaying = isPlay;
    }

    void Update()
    {
        if (!isPlaying || sprites.Count == 0)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= frameTime)
        {
            // Resetting to zero drops any overshoot. The index wraps, so with three sprites it
            // goes 1, 2, 0, and the first change shows index 1.
            timer = 0;
            index = (index + 1) % sprites.Count;
            spriteRenderer.sprite = sprites[index];
        }
    }
}
