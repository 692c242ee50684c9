/*
 * Groups the frame names of an atlas into animations, using the text before each name's last
 * underscore.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpriteInfo
{
	public class AnimationInfo
	{
		public string			name;
		public List<string>		frameNames		= new List<string>();
	}

	public string								fileName;
	public Dictionary<string, AnimationInfo>	animationsDic	= new Dictionary<string, AnimationInfo>();

	public SpriteInfo(string fileName)
	{
		this.fileName			= fileName;
	}

	public void addFrame(string frameName)
	{
		int sep					= frameName.LastIndexOf('_');
		int frameNumber;
		// Names with no underscore, a leading underscore, or a suffix that is not an integer are
		// skipped. For example, "run_03" joins the animation "run".
		if (sep <= 0 || !int.TryParse(frameName.Substring(sep + 1), out frameNumber))
		{
			return;
		}
		string animName			= frameName.Substring(0, sep);
		AnimationInfo animInfo;
		if (!animationsDic.TryGetValue(animName, out animInfo))
		{
			animInfo			= new AnimationInfo();
			animInfo.name		= animName;
			animationsDic.Add(animName, animInfo);
		}
		animInfo.frameNames.Add(frameName);
		// Ordinal order compares characters, so "run_02" comes before "run_10", but "run_10" comes
		// before "run_2".
		animInfo.frameNames.Sort(StringComparer.Ordinal);
	}
}
