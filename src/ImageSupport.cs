using UnityEngine;

/// <summary>
/// Sprites from ImageManager. Grades count from 1, so grade 1 is ImageManager.grade[0].
/// </summary>
public class ImageSupport
{
	public static Sprite GetGradeSprite(int grade)
	{
		return MonoSingleton<ImageManager>.Instance.grade[grade - 1];
	}

	public static Sprite GetJobSprite(EJob job)
	{
		return MonoSingleton<ImageManager>.Instance.job[(int)job];
	}

	/// <summary>
	/// ImageManager holds no stone art of its own: a raid stone shows the sprite of its grade.
	/// </summary>
	public static Sprite GetStoneSprite(int stone)
	{
		return GetGradeSprite(stone);
	}

	/// <summary>
	/// The stone a raid boss of that grade drops.
	/// </summary>
	public static Sprite GetStoneSpriteRaidBoss(int grade)
	{
		return GetStoneSprite(grade);
	}
}
