using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites of a body part for each injury state, and the pieces it bursts into.
/// </summary>
[Serializable]
public class InuredSpriteUnion
{
    public Sprite normalSprite;
    public Sprite topInjuredSprite;
    public Sprite bottomInjuredSprite;
    public Sprite bothInjuredSprite;
    public Sprite middleInjuredSprite;
    public List<Sprite> explodeInjuredSpriteList;
}
