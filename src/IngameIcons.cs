using UnityEngine;

/// <summary>
/// Holds the character icons of a race scene (one per GameplayManager.ECharacters value, in enum
/// order). GameplayManager reads them once from the object "IngameIcons" and then destroys it.
/// </summary>
public class IngameIcons : MonoBehaviour
{
    public Sprite[] iconSprites;
}
