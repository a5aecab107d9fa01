/*
 * A lazily created singleton that finds sprites by name. GetSprite loads every sprite under the
 * atlas name from Resources on first request and caches the array, even when it is empty. It then
 * returns the first sprite with the requested name, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpritesAtlas
{
	Sprite[] sprites;
    Dictionary<string, Sprite[]> atlases = new Dictionary<string, Sprite[]>();

	public SpritesAtlas ()
	{
	}

	static SpritesAtlas _instance = null;
	public static SpritesAtlas GetInstance ()
	{
		if (_instance == null) {
			_instance = new SpritesAtlas ();
		}
		return _instance;
	}

	public Sprite GetSprite (string atlasName, string spriteName)
	{
        if (!atlases.ContainsKey(atlasName))
        {
            sprites = Resources.LoadAll<Sprite>(atlasName);
            atlases.Add(atlasName, sprites);
        }
        else
        {
            sprites = atlases[atlasName];
        }

        foreach (Sprite sprite in sprites)
		{
			if(sprite.name == spriteName)
			{
				return sprite;
			}
		}
		return null;
	}
}
