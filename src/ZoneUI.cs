/*
 * A world map zone button that locks while its boss is respawning. OnEnable reads the user's stage
 * info: a bossKillTime of 0 leaves the button usable, while any other value disables it and starts
 * a per-frame countdown that unlocks it at the respawn time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoneUI : MonoBehaviour
{
	public Text _textRemainBossTime;
	public Button _btnZone;
	public int fieldNum;

	void OnEnable()
	{
		var fieldData = MonoSingleton<DataManager>.Instance.GetFieldData(fieldNum);
		var stageInfo = UserDataAccessor.currentUser.GetStageInfo(fieldNum);
		_textRemainBossTime.gameObject.SetActive(false);
		// Fields with no waves keep whatever interactable state the button already had.
		if (fieldData.waveCount > 0)
		{
			if (stageInfo.bossKillTime == 0)
			{
				_textRemainBossTime.gameObject.SetActive(false);
				_btnZone.interactable = true;
			}
			else
			{
				_btnZone.interactable = false;
				_textRemainBossTime.gameObject.SetActive(true);
				StartCoroutine(TimeCoroutine());
			}
		}
	}

	IEnumerator TimeCoroutine()
	{
		while (true)
		{
			// Waits a frame first, then refreshes once per frame.
			yield return null;
			var remainTS = GetRemainTime();
			// Fields are not zero-padded and Hours excludes days, so 1 h 5 m 9 s shows as 1:5:9.
			_textRemainBossTime.text = MonoSingleton<TextManager>.Instance.GetText("WordMap_BossTime") + "\n" + string.Format("{0}:{1}:{2}", remainTS.Hours, remainTS.Minutes, remainTS.Seconds) + "남음";
			if (remainTS.TotalSeconds <= 0)
			{
				var stageInfo = UserDataAccessor.currentUser.GetStageInfo(fieldNum);
				// Resetting bossKillTime to 0 makes later OnEnable calls treat the boss as back.
				stageInfo.bossKillTime = 0;
				_textRemainBossTime.gameObject.SetActive(false);
				_btnZone.interactable = true;
				yield break;
			}
		}
	}

	System.TimeSpan GetRemainTime()
	{
		var stageInfo = UserDataAccessor.currentUser.GetStageInfo(fieldNum);
		// bossKillTime holds ticks; the BossRegen script value is parsed as a float and truncated,
		// so "3600.5" adds 3600 seconds.
		System.DateTime respawnTime = new System.DateTime(stageInfo.bossKillTime);
		var regen = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("BossRegen"));
		respawnTime = respawnTime.AddSeconds(regen);
		return TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), respawnTime);
	}


}
