/*
 * Rebuilds the gamble level label and progress gauge every frame, from the current user's level
 * and experience measured against that level's required exp.
 */
using UnityEngine;
using UnityEngine.UI;

public class GambleLevelUI : MonoBehaviour
{
	public Text textLevel;
	public Text textDescription;
	public GageUI gage;	

	public void Awake()
	{
		
	}

	public void Update()
	{
		textLevel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_58") + UserDataAccessor.currentUser.gambleLevel;
		textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_59");
		
        GAMBLE_LEVEL_DATA gambleData = MonoSingleton<DataManager>.Instance.GetGambleLevelData(UserDataAccessor.currentUser.gambleLevel);
        
		// The label truncates the percentage: 45 exp of 120 gives 4500 / 120 = 37.5, shown as 37%.
		gage.SetGageValue((float)(UserDataAccessor.currentUser.gambleExp / gambleData.exp), (int)(UserDataAccessor.currentUser.gambleExp * 100.0 / gambleData.exp) + "%");
	}
}
