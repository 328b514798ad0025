using UnityEngine;

/// <summary>
/// The component on an atlas prefab (Resources/Prefab/Atlas/<name>): the atlas's sprites, looked up
/// by name.
/// </summary>
public class SpriteAtlas : MonoBehaviour
{
    public Sprite[] sprites = new Sprite[0];

    /// <summary>
    /// Returns null when the atlas holds no sprite of that name.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i] != null && sprites[i].name == spriteName)
            {
                return sprites[i];
            }
        }
        return null;
    }
}
