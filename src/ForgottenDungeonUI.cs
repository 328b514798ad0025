/*
 * Runs the forgotten dungeon panel. ShowUI fills every label from the current user's dungeon
 * state, and the buttons start a floor challenge, a server-side sweep or a reset. Sweep and reset
 * send a GameSparks LogEventRequest, copy the returned state into the current user and redraw
 * through ShowUI. The request flag blocks a second sweep while one is pending. Update watches for
 * the date to change so that the paid-reset display switches to the free one without reopening the
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class ForgottenDungeonUI : MonoBehaviour
{
	public Text textRecordFloor;
	public Text textSweep;
	public Text textSweepDescription;
	public Text textSweepPoint;
    public Text textPiece;
	public Text textCurrentFloor;
	public Image imageIcon;
	public Text textLevel;
	public Text textChallenge;
	public Text textInitFree;
	public Text textDescription;
    public Text textManageRelic;
	public PopupForgottenDungeonSweepResult resultPopup;
	public SkeletonAnimation animSweep;   
	public Image imageSweepLock;
	public Image imageBack;
    public Image imageResetRuby;

    /// <summary>
    /// True when the stored reset time is not on today's date, which ShowUI treats as a free reset;
    /// Update polls only while this is false.
    /// </summary>
    private bool freeReset;

    /// <summary>
    /// Set while a sweep or reset request is in flight and cleared in both callback branches;
    /// OnBtnSweep returns early while it is set.
    /// </summary>
    private bool request;

    public void ShowUI()
	{
		// Hides the sweep overlay and animation, so both opening the panel and redrawing after a
		// sweep start from the idle view.
		imageBack.gameObject.SetActive(false);
		animSweep.gameObject.SetActive(false);
        gameObject.SetActive(true);
		textRecordFloor.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_184"), UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue);
		textSweepPoint.text = TextSupport.ToCommaString(UserDataAccessor.currentUser.relicPointValue);
        textPiece.text = TextSupport.ToCommaString(UserDataAccessor.currentUser.relicPieceValue);
		textSweep.text = MonoSingleton<TextManager>.Instance.GetText("Ares_208");
        textManageRelic.text = MonoSingleton<TextManager>.Instance.GetText("Ares_189");
        textSweepDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_185");

		ForgottenDungeonInfo dungeonInfo = UserDataAccessor.currentUser.forgottenDungeonInfo;

		// Floors above 100 reuse floor 100's boss icon and level, while the floor label still
		// shows the real value; floor 101, for example, shows floor 100's boss beside the text for
		// 101.
		if(dungeonInfo.currentFloorValue <= 100)
		{
			FORGOTTEN_DUNGEON_DATA forgottenDBData = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData((int)dungeonInfo.currentFloorValue);
			FORGOTTEN_DUNGEON_BOSS_DATA data = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(forgottenDBData.bossDBNum);

			imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);
			textLevel.text = "Lv " + data.level; 
			
			textCurrentFloor.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_190"), dungeonInfo.currentFloorValue);			
			textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_186");
		}
		else
		{
			FORGOTTEN_DUNGEON_DATA forgottenDBData = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData(100);
			FORGOTTEN_DUNGEON_BOSS_DATA data = MonoSingleton<DataManager>.Instance.GetForgottenDungeonBossData(forgottenDBData.bossDBNum);

			imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);
			textLevel.text = "Lv " + data.level; 
			
			textCurrentFloor.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_190"), dungeonInfo.currentFloorValue);			
			textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_186");
		}

		textChallenge.text = MonoSingleton<TextManager>.Instance.GetText("Ares_6"); 										

        // Compares only the calendar dates of the stored reset ticks and TimeManager's time, so
        // the free reset returns when the date changes, not 24 hours after the last reset.
        if(new System.DateTime(UserDataAccessor.currentUser.forgottenDungeonInfo.resetTime).Date != TimeManager.Instance.GetTime().Date)
        {
            textInitFree.text = MonoSingleton<TextManager>.Instance.GetText("Ares_188");
            // Zeroes the local count of used resets for the new date.
            UserDataAccessor.currentUser.forgottenDungeonInfo.resetCountValue = 0;
            freeReset = true;
            imageResetRuby.gameObject.SetActive(false);
        }
        else
        {
            freeReset = false;
            imageResetRuby.gameObject.SetActive(true);
            // Both game script values are parsed as float and then truncated, so "3.0" or "3.9"
            // becomes 3.
            int resetUseCash = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("LostResetPrice"));
            int resetCount = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayLostReset"));
            // Remaining resets are the daily limit minus those used. With DayLostReset 3 and
            // resetCountValue 1 the label reads 2/3, followed on a new line by the LostResetPrice
            // value formatted by TextSupport.ToCommaString.
            textInitFree.text = string.Format("{0} {1}/{2}\n    {4}", MonoSingleton<TextManager>.Instance.GetText("Ares_210"), resetCount - (int)dungeonInfo.resetCountValue, resetCount, MonoSingleton<TextManager>.Instance.GetText("Ares_61"), TextSupport.ToCommaString(resetUseCash));
        }
        // The sweep lock shows for non-VIP users, and the check below also shows it when the
        // current floor has reached the record floor, the case OnBtnSweep refuses.
        if(UserDataAccessor.currentUser.vip)
        {
            imageSweepLock.gameObject.SetActive(false);
        }
        else
        {
            imageSweepLock.gameObject.SetActive(true);
        }

        int currentFloor = (int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue;
        int maxFloor = (int)UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue;

        if (currentFloor >= maxFloor)
        {
            imageSweepLock.gameObject.SetActive(true);
        }
	}

	public void Update()
	{
        // Once the date changes, ShowUI sets freeReset to true, and this per-frame check stops
        // running.
        if(!freeReset)
        {
            if(new System.DateTime(UserDataAccessor.currentUser.forgottenDungeonInfo.resetTime).Date != TimeManager.Instance.GetTime().Date)
            {
                UserDataAccessor.currentUser.forgottenDungeonInfo.resetCountValue = 0;
                ShowUI();
            }
        }
	}
	
	public void OnBtnSweep()
	{
		// Non-VIP users only get a toast, because the sweep requires VIP.
		if(UserDataAccessor.currentUser.vip)
		{			            
			int startFloor = (int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue;
            int endFloor = (int)UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue;

            // With no floors between the current floor and the record, for example current 30 and
            // record 30, the sweep is refused before any request is sent.
            if (startFloor >= endFloor)
            {
                MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_212"), 3);
            }
            else
            {
                // Stops a double tap from sending a second sweep before the first response
                // arrives.
                if (request)
                    return;
                request = true;
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
	            // The server performs the sweep; its script data JSON holds the new dungeon info,
	            // the relic totals, the amounts gained and the drop list.
	            new LogEventRequest().SetEventKey("forgotten_dungeon_sweep").Send((response) => { 
	                if (!response.HasErrors)
	                {
                        request = false;
                        string scriptData = response.ScriptData.JSON;
	                    ResponseForgottenDungeonSweep responseData = JsonUtility.FromJson<ResponseForgottenDungeonSweep>(scriptData);

	                    // The returned dungeon info replaces the local object, and Load and
	                    // LoadTime then run on the new instance before anything reads it.
	                    UserDataAccessor.currentUser.forgottenDungeonInfo = responseData.dungeonInfo;
                        UserDataAccessor.currentUser.relicPointValue = responseData.relicPoint;
                        UserDataAccessor.currentUser.relicPieceValue = responseData.relicPiece;

	                    UserDataAccessor.currentUser.forgottenDungeonInfo.Load();
		                UserDataAccessor.currentUser.forgottenDungeonInfo.LoadTime();	                  	                

                        imageBack.gameObject.SetActive(true);
					    animSweep.gameObject.SetActive(true);
					    // Plays the sweep animation once on track 0 with looping off.
					    animSweep.state.SetAnimation(0, "animation", false);	                    
                        
                        // startFloor and endFloor were captured before the request, so the result
                        // popup reports the floors as they stood before the server advanced them.
                        StartCoroutine(SweepProcess(startFloor, endFloor, responseData.acquireRelicPoint, responseData.acquireRelicPiece, responseData.dropList));	              

                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
	                }
	                else 
	                {
                        request = false;
                        Debug.Log("Error Saving Player Data...");
		                Debug.Log(response.Errors.GetString("error"));
                        // Unless the "error" value is an empty string, each entry's value is
                        // passed to HandleErrorCode whatever its key; otherwise the whole errors
                        // JSON is passed instead.
                        if (response.Errors.GetString("error") != string.Empty)
                        {
                            foreach (KeyValuePair<string, object> entry in response.Errors.BaseData)
                            {
                                Debug.Log(string.Format("{0} : {1}", entry.Key, entry.Value));

                                if (entry.Key == "error")
                                {
                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                                }
                                else
                                {
                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                                }
                            }
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                        }
	                }
                    // Runs after either branch, so a failed sweep also clears the indicator.
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
	            });
            } 			
		}
		else
		{
			MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_191"), 2);
		}		
	}

	IEnumerator SweepProcess(int startFloor, int endFloor, double acquireRelicPoint, double acquireRelicPiece, List<ResponseDropInfo> dropList)    
    {
		// Waits 0.833 s after the animation starts before saving, opening the result popup and
		// redrawing.
		yield return new WaitForSeconds(0.833f);  

		Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

        resultPopup.SetResult(acquireRelicPoint, acquireRelicPiece, startFloor, endFloor, dropList);
        // ShowUI redraws from the server's new state and also hides the sweep animation.
        ShowUI();
		imageBack.gameObject.SetActive(false);
	}

	/// <summary>
	/// Computes a sweep on the client. It adds each floor's relicPoint from startFloor through
	/// endFloor inclusive, and for each RelicChip drop it adds that drop's dropValue when the roll
	/// for its dropChance succeeds.
	/// </summary>
	IEnumerator SweepProcess()
	{
		yield return new WaitForSeconds(0.833f);

        double point = 0;
        double piece = 0;
		int startFloor = (int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue;
		int endFloor = (int)UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue;

		// Only hides the overlay when the current floor has already reached the record floor.
		if(startFloor >= endFloor)
		{
			imageBack.gameObject.SetActive(false);
			yield break;
		}
		
		for(int i = startFloor; i <= endFloor; i++)
		{			
			FORGOTTEN_DUNGEON_DATA forgottenDungeonData = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData(i);

            point += forgottenDungeonData.relicPoint;

            for (int j = 0; j < forgottenDungeonData.dropDBNum.Length; j++)
            {
                ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData((int)forgottenDungeonData.dropDBNum[j]);

                if (itemData.index == "RelicChip")
                {
                    if (DataCalculator.Common.GetRandomSuccess((int)forgottenDungeonData.dropChance[j]))
                    {
                        piece += (int)forgottenDungeonData.dropValue[j];
                    }
                }
            }
		}

        // Adds the relic point bonus as a percentage: 1,000 points with a bonus of 20 becomes
        // 1,000 + 1,000 × 20 / 100 = 1,200.
        point += point * DataCalculator.Common.GetRelicPointDrop() / 100.0;

		// Moves the current floor one past the record, so the next check finds nothing left to
		// sweep; a record of 40, for example, sets current to 41.
		UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue = UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue + 1;		
        UserDataAccessor.currentUser.relicPointValue += point;
        UserDataAccessor.currentUser.relicPieceValue += piece;
		
		
		Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
        resultPopup.SetResult(point, piece, startFloor, endFloor);
        ShowUI();

		imageBack.gameObject.SetActive(false);
	}

	public void OnBtnChallenge()
	{
        // Floors above 100 cannot be challenged: a toast is shown and the panel stays open.
        if ((int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue > 100)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_252"), 2f);            
            return;
        }

        MonoSingleton<BattleManager>.Instance.StartForgottenDungeon((int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue);
		gameObject.SetActive(false);
	}

	public void OnBtnReset()
    {
        ForgottenDungeonInfo dungeonInfo = UserDataAccessor.currentUser.forgottenDungeonInfo;
        // On a new date the reset is free and goes straight to the server without the cash or
        // count check.
        if (new System.DateTime(dungeonInfo.resetTime).Date != TimeManager.Instance.GetTime().Date)
        {
            RequestReset();
        }
        else
        {
            int resetUseCash = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("LostResetPrice"));
            int resetCount = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("DayLostReset"));
            // A paid reset needs cash of at least the parsed price and fewer used resets than the
            // daily limit. With a limit of 3, the fourth reset on the same date is refused with a
            // toast.
            if (UserDataAccessor.currentUser.cashValue >= resetUseCash && dungeonInfo.resetCountValue < resetCount)
            {
                RequestReset();
            }
            else
            {
                MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_244"), 2);
            }
        }
    }

    /// <summary>
    /// Sends the reset event; the response replaces the dungeon info and the cash total, and ShowUI
    /// redraws the counts and price. Called directly, it skips OnBtnReset's cash and count checks.
    /// </summary>
    public void RequestReset()
    {
        // Sets the shared request flag that OnBtnSweep checks, so a sweep cannot start while the
        // reset is pending.
        request = true;
        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
        new LogEventRequest().SetEventKey("forgotten_dungeon_reset").Send((response) =>
        {
            if (!response.HasErrors)
            {
                request = false;
                string scriptData = response.ScriptData.JSON;
                ResponseForgottenDungeonReset responseData = JsonUtility.FromJson<ResponseForgottenDungeonReset>(scriptData);

                UserDataAccessor.currentUser.forgottenDungeonInfo = responseData.dungeonInfo;
                UserDataAccessor.currentUser.cashValue = responseData.cash;

                UserDataAccessor.currentUser.forgottenDungeonInfo.Load();
                UserDataAccessor.currentUser.forgottenDungeonInfo.LoadTime();

                ShowUI();
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            }
            else
            {
                request = false;
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));
                // Handles errors by the same rules as the sweep request.
                if (response.Errors.GetString("error") != string.Empty)
                {
                    foreach (KeyValuePair<string, object> entry in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", entry.Key, entry.Value));

                        if (entry.Key == "error")
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                        }
                    }
                }
                else
                {
                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                }
            }
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
        });
    }

    /// <summary>
    /// Closes this panel before opening the relic screen through the battle UI.
    /// </summary>
    public void OnBtnManageRelic()
    {
        gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance._battleUI.OnBtnRelic();
    }

    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }
}
