/*
 * Fetches a sprite from a Resources atlas prefab under Prefab/Atlas/. With save true, the atlas is
 * cached by name and reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoSingleton<SpriteManager>
{
    Dictionary<string, SpriteAtlas> _atlas = new Dictionary<string, SpriteAtlas>();

    /// <summary>
    /// Without save, each call instantiates the prefab, reads the sprite and destroys the instance.
    /// </summary>
    public Sprite GetSprite(string atlasName, string spriteName, bool save = false)
    {
        if(_atlas.ContainsKey(atlasName) && save == true)
        {
            return _atlas[atlasName].GetSprite(spriteName);
        }

        GameObject newAtlasObject = Instantiate(Resources.Load("Prefab/Atlas/" + atlasName), gameObject.transform) as GameObject;
        SpriteAtlas atlas = newAtlasObject.GetComponent<SpriteAtlas>();

        
        if (save == true)
        {
            _atlas.Add(atlasName, atlas);
        }
        Sprite sprite = atlas.GetSprite(spriteName);
        Destroy(atlas.gameObject);
        return sprite;
    }
}
