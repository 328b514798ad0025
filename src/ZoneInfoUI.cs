/*
 * A zone detail panel. SetZone opens it for a field, reading the field's wave count and the user's
 * stage info to enable the reward button, fill the progress gauge and show as many drop icons as
 * the field has. The field number is kept for the reward and entrance buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneInfoUI : MonoBehaviour
{
	public Text textZoneName;
	public Image imageProgress;
	public Text textProgress;
	public Text textGagePercent;
	public Button btnReceiveReward;
	public Image[] dropList = new Image[3];

	int _fieldNum;
	public void SetZone(int fieldNum)
	{
		gameObject.SetActive(true);
		_fieldNum = fieldNum;
		var fieldData = MonoSingleton<DataManager>.Instance.GetFieldData(fieldNum);
		var stageInfo = UserDataAccessor.currentUser.GetStageInfo(fieldNum);
		// Claimable only once the user's wave reaches the field's wave count and the reward has
		// not yet been taken.
		if (stageInfo.currentWave >= fieldData.waveCount && !stageInfo.receiveReward)
			btnReceiveReward.interactable = true;
		else
			btnReceiveReward.interactable = false;

		// Float division gives a percentage: 7 of 20 waves is 35, a 0.35 fill. Clamping keeps
		// waves beyond the count at 100.
		int percent = Mathf.Clamp((int)((float)stageInfo.currentWave / (float)fieldData.waveCount * 100),0,100);
		imageProgress.fillAmount = percent * 0.01f;
		textGagePercent.text = percent + "%";
		textProgress.text = "진행도 " + stageInfo.currentWave + "wave";
        int count = DataCalculator.Common.GetDropItemCount(fieldNum, 0);
		// Icons past the drop count are hidden; a count above three shows all three.
		for (int i = 0; i < dropList.Length; i++)
		{
			if (i < count)
				dropList[i].gameObject.SetActive(true);
			else
				dropList[i].gameObject.SetActive(false);
		}
	}

	public void OnBtnReceive()
	{
		var stageinfo = UserDataAccessor.currentUser.GetStageInfo(_fieldNum);
		// Marks the stored stage info, which SetZone reads, so the button stays disabled when the
		// panel is reopened.
		stageinfo.receiveReward = true;
		btnReceiveReward.interactable = false;
	}

	/// <summary>
	/// The scene changes only from Town, and the slot is saved first so that the chosen stage
	/// persists. From Battle the panel just closes.
	/// </summary>
	public void OnBtnEntrance()
	{
		if (Singleton<GameConfigManager>.Instance.currentScene == EScene.Town)
		{
			Singleton<GameConfigManager>.Instance.gameSetting.fieldNum = _fieldNum;
			UserDataAccessor.currentUser.currentStageValue = _fieldNum;
			Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
			MonoSingleton<GameManager>.Instance.ChangeScene(EScene.Battle);
		}
		else if (Singleton<GameConfigManager>.Instance.currentScene == EScene.Battle)
		{
		}
		gameObject.SetActive(false);
	}

	public void OnBtnClose()
	{
		gameObject.SetActive(false);
	}
	
}
