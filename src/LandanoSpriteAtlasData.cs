using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite atlas: the names of the sprites it holds.
/// </summary>
public class LandanoSpriteAtlasData : ScriptableObject
{
    public List<string> Sprites = new List<string>();
}
