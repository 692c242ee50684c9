/*
 * Lazily created cache that loads sprites from Resources by atlas path and frame name, and builds
 * SpriteInfo frame indexes for atlases. Each result is kept and returned on later calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteCache
{
	private static SpriteCache					_instance;

	private Dictionary<string, Sprite>			_sprites		= new Dictionary<string, Sprite>();
	private Dictionary<string, SpriteInfo>		_spriteInfos	= new Dictionary<string, SpriteInfo>();

	public static SpriteCache Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance					= new SpriteCache();
			}
			return _instance;
		}
	}

	public Sprite getGUISprite(string name)
	{
		return spriteFrameByName(name, ResourcePaths.FullAtlasPath + ResourcePaths.FullAtlasGui);
	}

	public Sprite spriteFrameByName(string frameName, string fileName)
	{
		// The lookup key is the atlas path, the separator and the frame name, which is the same
		// string passed to Resources.Load.
		return spriteByName(fileName + ResourcePaths.pathSeparator + frameName);
	}

	public Sprite spriteByName(string path)
	{
		Sprite sprite;
		if (!_sprites.TryGetValue(path, out sprite))
		{
			// Resources.Load returns null when nothing is found, and that null is cached too, so a
			// missing sprite is not looked up again.
			sprite							= Resources.Load<Sprite>(path);
			_sprites.Add(path, sprite);
		}
		return sprite;
	}

	public SpriteInfo spriteInfo(string name)
	{
		SpriteInfo info;
		if (!_spriteInfos.TryGetValue(name, out info))
		{
			info							= new SpriteInfo(ResourcePaths.FullAtlasPath + name);
			Sprite[] frames					= Resources.LoadAll<Sprite>(info.fileName);
			for (int i = 0; i < frames.Length; ++i)
			{
				info.addFrame(frames[i].name);
			}
			_spriteInfos.Add(name, info);
		}
		return info;
	}
}
