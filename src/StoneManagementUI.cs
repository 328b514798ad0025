/*
 * Runs a panel where stored stones are placed into six timed slots that drain into magi, and sends
 * server events to collect magi, slot a stone, expand storage and upgrade slots. Initialize
 * rebuilds the storage list and the slot views from UserDataAccessor.currentUser.radarInfo. Each
 * successful server reply replaces that radarInfo, calls LoadTime on it and then calls Initialize
 * again. The shared request flag stops a second event from starting while one is pending, and each
 * reply clears it. Both Update methods recompute magi and countdowns every frame from each stone's
 * startTime, count and elapsedSecond, measured against the StoneTime script value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoneManagementUI : MonoBehaviour 
{
	/// <summary>
	/// Capacity ceiling checked by OnBtnExpand. The dialog offers capacity + 5 as the next value,
	/// so from 20 it opens for 20→25 and 25→30, and at 30 it no longer opens.
	/// </summary>
	private const int MAX_STONE_INVENTORY_COUNT = 30;

	public GameObject 		nodeStoneItemContent;

	/// <summary>
	/// Indexed by StoneInfo.slotIndex, so the array needs an entry for every slot index the server
	/// can send. pipe[i] is shown only while slot i holds a stone whose time has not run out.
	/// </summary>
	public StoneSlotItem[]	slot = new StoneSlotItem[6];
	public GameObject[]		pipe = new GameObject[6]; 

	public Text				textMagi;

	public Text				textStoneInventoryCount;

	public Text				textUpgradeSlot;
	public Text				textAdd;
	public Text				textGet;
	public Text				textCurrentStone;

	public GameObject		nodeUpgradeSlot;
	public Text				textUpgradeDescription;
	public Text				textUpgradeCancel;
	/// <summary>
	/// These four lists are indexed by slot number in InitializeUpgradeSlot, which loops over
	/// textSlotName.Count. Each list, and radarInfo.stoneSlotLevel, needs at least that many
	/// entries.
	/// </summary>
	public List<Button>	    btnSlotUpgrade = new List<Button>();
	public List<Text>	    textUpgradeLevel = new List<Text>();
	public List<Text>	    textSlotName = new List<Text>();
	public List<Text>	    textCash = new List<Text>();

	public GameObject nodeInventoryExpand;
	public Text textStoneInventoryPrev;
	public Text textStoneInventoryNext;
	public Text textStoneInventoryCost;
	public Text textStoneInventoryDescription;
	public Text textStoneInventoryTitle;
	public Text textStoneInventoryConfirm;
	public Text textStoneInventoryCancel;


	/// <summary>
	/// Set by OnSelectStone from the storage list. OnBtnAdd looks for this exact object in
	/// stoneInventory by reference.
	/// </summary>
	private StoneInfo selectedStone;
	/// <summary>
	/// Set before each server event and cleared in both reply branches. While it is true, OnBtnGet,
	/// OnBtnAdd, OnBtnExpandConfirm and OnBtnUpgradeSlot(int) return without sending.
	/// </summary>
	private bool request = false;

	/// <summary>
	/// Storage entries created by Initialize. Every Initialize destroys and recreates all of them.
	/// </summary>
	public List<StoneItem>  stoneItems = new List<StoneItem>();

	public Spine.Unity.SkeletonAnimation anim;

	/// <summary>
	/// Sorts radarInfo.stoneInventory into two groups. Stones with slotIndex -1 become storage
	/// entries. Slotted stones fill their slot and pipe, unless their StoneTime has fully elapsed;
	/// those are skipped, so the slot keeps its empty or locked look.
	/// </summary>
	public void Initialize()
	{
		anim.gameObject.SetActive(false);
		RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;

		textAdd.text = MonoSingleton<TextManager>.Instance.GetText("Ares_42");
		textGet.text = MonoSingleton<TextManager>.Instance.GetText("Ares_30");
		textCurrentStone.text = MonoSingleton<TextManager>.Instance.GetText("Ares_41");

		textStoneInventoryTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_43");
		textStoneInventoryConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_272");
		textStoneInventoryCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_94");
		textUpgradeCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_94");
		textUpgradeSlot.text = MonoSingleton<TextManager>.Instance.GetText("Ares_97");

		// Destroys the old entries before clearing the list. Without this, each refresh would add
		// another full set of entries under nodeStoneItemContent.
		for(int i = 0; i < stoneItems.Count; ++ i)
			GameObject.Destroy(stoneItems[i].gameObject);
		stoneItems.Clear();

		// Resets every slot to empty and hides every pipe first. Slots that get no stone in the
		// loop below then show the empty or locked state.
		for(int i = 0; i < this.slot.Length; ++ i)
			slot[i].SetStone(null, i);
		for(int i = 0; i < pipe.Length; ++ i)
			pipe[i].SetActive(false);

		int stoneCount            = 0;
		for(int i = 0; i < radarInfo.stoneInventory.Count; ++ i)
		{
			StoneInfo info = radarInfo.stoneInventory[i];
			if(info.slotIndex == -1)
			{
				StoneItem item = StoneItem.Create(info, OnSelectStone);
				item.transform.SetParent(nodeStoneItemContent.transform);
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;

				stoneItems.Add(item);
				++ stoneCount;
			}
			else
			{
				// StoneTime is a stone's lifetime in seconds. For example, with StoneTime 3600 and
				// a stone started 4000 seconds ago, the stone is skipped.
				float stoneTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneTime"));
				if (TimeSupport.GetTimeSpan(new System.DateTime(info.startTime),TimeManager.Instance.GetTime()).TotalSeconds>=stoneTime)
				{
					continue;
				}

				pipe[info.slotIndex].SetActive(true);
				slot[info.slotIndex].SetStone(info, info.slotIndex);
			}
		}

		// Counts only storage stones, not slotted ones, against stoneInventoryCapacity.
		textStoneInventoryCount.text = stoneCount + "/" + UserDataAccessor.currentUser.radarInfo.stoneInventoryCapacity + " +";

	}

	/// <summary>
	/// Fills the upgrade panel. Each slot's price is StoneSlotUpPrice + level ×
	/// StoneSlotUpPriceRatio, with each value parsed as a float and truncated to int.
	/// </summary>
	public void InitializeUpgradeSlot()
	{
		textUpgradeSlot.text = MonoSingleton<TextManager>.Instance.GetText("Ares_97");

		textUpgradeDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_95")
			+ " " + MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlotUpValue") + "%";

		for (int i = 0 ; i < textSlotName.Count ; ++i)
		{
			// Slot labels are 1-based: index 0 shows as 1 followed by the Ares_96 text.
			textSlotName[i].text = (i+1) + MonoSingleton<TextManager>.Instance.GetText("Ares_96");

			int slotLevel = (int)UserDataAccessor.currentUser.radarInfo.stoneSlotLevel[i];
			textUpgradeLevel[i].text = "Lv" + slotLevel;
			// For example, with StoneSlotUpPrice 100, StoneSlotUpPriceRatio 50 and level 3, the
			// price is 100 + 3 × 50 = 250. OnBtnUpgradeSlot(int) repeats this formula, so both
			// places must change together.
			int cash = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlotUpPrice")) + (slotLevel * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlotUpPriceRatio")));
			textCash [i].text = TextSupport.ToCommaString (cash);
			// i == 0 short-circuits, so the first slot can always be upgraded and needs no stage
			// key. For i = 2, the button is enabled only when maxStageValue ≥ StoneSlot3Stage.
			if(i == 0 || (int)UserDataAccessor.currentUser.maxStageValue >= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlot" + (i + 1) + "Stage")))
				btnSlotUpgrade[i].interactable = true;
			else
				btnSlotUpgrade[i].interactable = false;
		}
	}

	/// <summary>
	/// Shows accumulatedMagi plus what each slotted stone has produced since elapsedSecond. It only
	/// reads radarInfo and does not write to it.
	/// </summary>
	public void Update()
	{
        bool init = false; 
		double magi = UserDataAccessor.currentUser.radarInfo.accumulatedMagi;
		for(int i = 0; i < UserDataAccessor.currentUser.radarInfo.stoneInventory.Count; ++ i)
		{
			StoneInfo info = UserDataAccessor.currentUser.radarInfo.stoneInventory[i];
			if(info == null)
				continue;
			
			if(info.slotIndex == -1)
			{
			}
			else
			{
                float stoneTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneTime"));
                // Magi per second. For example, count 600 with StoneTime 3600 gives about 0.1667.
                float magiRatio = info.count / stoneTime;

                System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(new System.DateTime(info.startTime),TimeManager.Instance.GetTime());

                if(timeSpan.TotalSeconds > 0)
                {
                    // elapsedSecond marks the seconds already counted, so only time after that
                    // point adds magi.
                    double elapsedSecond = timeSpan.TotalSeconds - info.elapsedSecond;

                    int time = (int)elapsedSecond;
                    // Both values are truncated. For example, 100 seconds at 0.1667 per second
                    // gives 16, and nothing is added until at least one whole magi has been
                    // produced.
                    int magiAmount = (int)(time * magiRatio);
                    if(time >= 1 && magiAmount >= 1)
                    {
                        // Capped at currentCount, which is what the stone still holds, so the
                        // shown total never goes past what is left.
                        if(magiAmount >= info.currentCount)
                        {
                            magi += info.currentCount;
                        }
                        else
                        {
                            magi += magiAmount;
                        }
                    }
                }
			}
		}

        if(init)
            Initialize();

		textMagi.text = TextSupport.ToCommaString(magi);
	}

	/// <summary>
	/// Passed to StoneItem.Create as the selection callback. It stores the stone and hides the
	/// nodeSelect marker on every storage entry.
	/// </summary>
	public void OnSelectStone(StoneInfo info)
	{
		selectedStone = info;

		for(int i = 0; i < stoneItems.Count; ++ i)
			stoneItems[i].nodeSelect.SetActive(false);
	}

	/// <summary>
	/// Unlike Initialize, it still counts stones whose StoneTime has run out, because it checks
	/// only slotIndex.
	/// </summary>
	public int GetSlottedStoneCount()
	{
		RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;

		int stoneCount            = 0;
		for(int i = 0; i < radarInfo.stoneInventory.Count; ++ i)
		{
			StoneInfo info = radarInfo.stoneInventory[i];
			// Counts stones placed in slots, not stones in storage.
			if(info.slotIndex != -1)
				++ stoneCount;
		}
		return stoneCount;
	}

	/// <summary>
	/// The animation plays on every press, even while a request is pending. The stone_get reply
	/// supplies magi and totalAcquireMagi as strings, together with a new radarInfo.
	/// </summary>
	public void OnBtnGet()
	{
		anim.gameObject.SetActive(true);
		anim.state.SetAnimation(0, "animation", false);
		if(request)
			return;
		request = true;
		MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
		
		new LogEventRequest()
			.SetEventKey("stone_get")
			.Send((response) =>
		      {
				if (!response.HasErrors)
				{
					request = false;
					string _jsonResponse = response.ScriptData.JSON;
					ResponseStoneGet data = JsonUtility.FromJson<ResponseStoneGet>(_jsonResponse);

					// The string is parsed to double and stored as an ObscuredDouble. A value that
					// fails to parse throws here, before radarInfo is replaced.
					UserDataAccessor.currentUser.magi = (ObscuredDouble)System.Double.Parse(data.magi);
					UserDataAccessor.currentUser.radarInfo = data.radarInfo;
					UserDataAccessor.currentUser.radarInfo.LoadTime();

					// 리더보드 갱신
					try
					{
						// The total is parsed as a double, and Convert.ToInt64 rounds it to the
						// nearest whole number. Parse or overflow failures are caught and ignored,
						// so Initialize still runs. A score is reported only when the total is
						// nonzero.
						System.Int64 total = System.Convert.ToInt64(System.Double.Parse( data.totalAcquireMagi));
						UserDataAccessor.currentUser.totalAcquireMagi = total;
						if(total != 0)
						{
							Social.ReportScore( total, "YOUR_LEADERBOARD_ID", (bool success) => {

							});
						}
					}
					catch (System.Exception)
					{


					}

					Initialize();
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}
				else
				{
					// If the errors carry a non-empty "error" string, each entry in BaseData is
					// logged and its value passed to HandleErrorCode. Otherwise the whole errors
					// JSON is passed once.
					Debug.Log("Error Saving Player Data...");
					Debug.Log(response.Errors.GetString("error"));
					request = false;

					if(response.Errors.GetString("error") != string.Empty)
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

				// Runs after both branches, so the indicator is hidden whether the event succeeds
				// or fails.
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			});
	}

	/// <summary>
	/// Requires a selected stone that is still in storage (slotIndex -1). Otherwise it returns
	/// silently.
	/// </summary>
	public void OnBtnAdd()
	{
		if(selectedStone == null)
			return;
		if(selectedStone.slotIndex != -1)
			return;

		// Matches by reference, and the last match wins. The index stays -1 if the selected object
		// is no longer in the current inventory. That happens after any reply replaces radarInfo
		// with freshly parsed objects.
		int index = -1;
		for(int i = 0; i < UserDataAccessor.currentUser.radarInfo.stoneInventory.Count; ++ i)
		{
			if(UserDataAccessor.currentUser.radarInfo.stoneInventory[i] == selectedStone)
				index = i;
		}

		// 빈자리 있는지 확인
		bool isSlotQualified = false;
		// A slot qualifies if it is empty (including a slot whose stone has expired) and unlocked.
		// Slot 0 is always unlocked. For slot i > 0, maxStageValue must be at least
		// StoneSlot{i+1}Stage.
		for(int i = 0; i < slot.Length; ++ i)
		{
			if(slot[i].IsStoneEmpty())
			{
				if(i > 0)
				{
					if((int)UserDataAccessor.currentUser.maxStageValue 
						>= (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlot" + (i + 1)+"Stage")))
					{
						isSlotQualified = true;
						break;
					}
				}
				else
				{
					isSlotQualified = true;
					break;
				}
			}
		}

		if(!isSlotQualified)
		{
			MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_45"), 2);
			return;
		}

		// These checks come after the slot check, so the no-slot toast still shows while a request
		// is pending. The attribute sent is the stone's position in stoneInventory, not a slot
		// number.
		if(request)
			return;
		if(index == -1)
			return;
		MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
		request = true;
		new LogEventRequest()
			.SetEventKey("stone_add")
			.SetEventAttribute("stoneIndex", index)
			.Send((response) =>
		      {
				if (!response.HasErrors)
				{
					request = false;
					string _jsonResponse = response.ScriptData.JSON;
					ResponseStoneAdd data = JsonUtility.FromJson<ResponseStoneAdd>(_jsonResponse);

					UserDataAccessor.currentUser.radarInfo = data.radarInfo;
					UserDataAccessor.currentUser.radarInfo.LoadTime();

					// Takes the clock from the server's reply, so the new stone's startTime and
					// the local countdowns share one time base.
					TimeManager.Instance.SetTime(TimeSupport.ConvertJSTimeToUnity(data.time));
					
					Initialize();

					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}
				else
				{
					request = false;
					Debug.Log("Error Saving Player Data...");
					Debug.Log(response.Errors.GetString("error"));
					
					if(response.Errors.GetString("error") != string.Empty)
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
	/// The price key uses integer division: capacity 20 reads StoneInventory4Price, and capacity 24
	/// would also read StoneInventory4Price.
	/// </summary>
	public void OnBtnExpand()
	{
		if(UserDataAccessor.currentUser.radarInfo.stoneInventoryCapacity >= MAX_STONE_INVENTORY_COUNT)
			return;

		textStoneInventoryPrev.text = TextSupport.ToCommaString( UserDataAccessor.currentUser.radarInfo.stoneInventoryCapacity);
		int inventoryCount = UserDataAccessor.currentUser.radarInfo.stoneInventoryCapacity / 5;
		textStoneInventoryNext.text = TextSupport.ToCommaString( UserDataAccessor.currentUser.radarInfo.stoneInventoryCapacity + 5);
		textStoneInventoryCost.text= TextSupport.ToCommaString( (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneInventory" + inventoryCount + "Price")));

		nodeInventoryExpand.gameObject.SetActive(true);
	}

	/// <summary>
	/// Recomputes the cost from the current capacity rather than reading the dialog. If cash is
	/// short, nothing is sent and the dialog stays open.
	/// </summary>
	public void OnBtnExpandConfirm()
	{
		int inventoryCount = UserDataAccessor.currentUser.radarInfo.stoneInventoryCapacity / 5;
		int cash = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneInventory" + inventoryCount + "Price"));
		if((int)UserDataAccessor.currentUser.cashValue >= cash)
		{
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
			if(request)
				return;
			request = true;
			
			new LogEventRequest()
				.SetEventKey("stone_inventory_expand")
				.Send((response) =>
			      {
					if (!response.HasErrors)
					{
						request = false;
						string _jsonResponse = response.ScriptData.JSON;
						ResponseStoneInventoryExpand data = JsonUtility.FromJson<ResponseStoneInventoryExpand>(_jsonResponse);

						UserDataAccessor.currentUser.radarInfo = data.radarInfo;
						UserDataAccessor.currentUser.radarInfo.LoadTime();
						// The reply's cash replaces the local value. SaveCharacterSlot(false) then
						// runs after the inventory change.
						UserDataAccessor.currentUser.cashValue = (ObscuredInt)data.cash;
						Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);
						
						nodeInventoryExpand.gameObject.SetActive(false);

						// Refreshes both views, since the reply replaces radarInfo and cash, which
						// both panels read.
						InitializeUpgradeSlot();
						Initialize();

						MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
					}
					else
					{
						request = false;
						Debug.Log("Error Saving Player Data...");
						Debug.Log(response.Errors.GetString("error"));
						
						if(response.Errors.GetString("error") != string.Empty)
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
	}

	public void OnBtnExpandCancel()
	{
		nodeInventoryExpand.SetActive(false);
	}


	public void OnBtnClose()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// The cost uses the same formula as InitializeUpgradeSlot, and a shortfall shows a toast. The
	/// stage lock is enforced only through the button's interactable state, not here.
	/// </summary>
	public void OnBtnUpgradeSlot(int index)
	{
		int             slotLevel = UserDataAccessor.currentUser.radarInfo.stoneSlotLevel[index];
		int cash = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlotUpPrice")) + (slotLevel * (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlotUpPriceRatio")));
		if((int)UserDataAccessor.currentUser.cashValue < cash)
		{
			MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_89"), 2);
			return;
		}

		if(request)
			return;
		request = true;
		MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
		
		new LogEventRequest()
			.SetEventKey("stone_slot_upgrade")
			.SetEventAttribute("slotIndex", index)
			.Send((response) =>
		      {
				if (!response.HasErrors)
				{
					request = false;
					string _jsonResponse = response.ScriptData.JSON;
					ResponseStoneSlotUpgrade data = JsonUtility.FromJson<ResponseStoneSlotUpgrade>(_jsonResponse);

					UserDataAccessor.currentUser.radarInfo = data.radarInfo;
					UserDataAccessor.currentUser.radarInfo.LoadTime();
					UserDataAccessor.currentUser.cashValue = (ObscuredInt)data.cash;
					// Plays only on a successful upgrade, before the panels are rebuilt.
					MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.levelup);

					InitializeUpgradeSlot();
					Initialize();
					Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);

					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}
				else
				{
					request = false;
					Debug.Log("Error Saving Player Data...");
					Debug.Log(response.Errors.GetString("error"));
					if(response.Errors.GetString("error") != string.Empty)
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
	/// The overload with no parameter opens the upgrade panel and fills it. The indexed overload
	/// performs the upgrade.
	/// </summary>
	public void OnBtnUpgradeSlot()
	{
		nodeUpgradeSlot.SetActive (true);
		InitializeUpgradeSlot ();
	}

	public void OnBtnUpgradeClose()
	{
		nodeUpgradeSlot.SetActive(false);
	}
}

/// <summary>
/// One slot's view. It keeps the StoneInfo it was given, writes its own index into that object, and
/// clears itself once the stone is spent or its time has run out.
/// </summary>
public class StoneSlotItem : MonoBehaviour 
{
	public Image	imageStone;
	public Text     textName;
	public Text		textCount;
	public Text		textGage;

	private StoneInfo info;
	private int index;

	/// <summary>
	/// A null stone shows an empty grey slot, with the required stage as its name when the slot is
	/// locked. A stone shows its sprite, grade name, remaining count and countdown.
	/// </summary>
	public void SetStone(StoneInfo info_, int index_)
	{
		info = info_;
		index = index_;
		if(info == null)
		{
			textCount.text = string.Empty;
			textGage.text = string.Empty;
			imageStone.gameObject.SetActive(false);

			if(index > 0 )
				Debug.Log("StoneStage : " + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlot" + (index_ + 1) + "Stage")));
			
			// For example, with index 2, StoneSlot3Stage 50 and maxStageValue 30, the name reads
			// "50Stage". Index 0 is never locked.
			if (index > 0 && (int)UserDataAccessor.currentUser.maxStageValue 
				< (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneSlot" + (index_ + 1) + "Stage")))
            {
				textName.text = (int)float.Parse (MonoSingleton<DataManager>.Instance.GetGameScriptData ("StoneSlot" + (index_ + 1) + "Stage")) + "Stage";
            }
			else
            {
				textName.text = string.Empty;
            }

			imageStone.color = Color.gray;
		}
		else
		{
			imageStone.color = Color.white;
			// Writes the index into the shared StoneInfo, so that object is treated as slotted
			// elsewhere (OnBtnAdd, GetSlottedStoneCount).
			info.slotIndex = index;
			imageStone.gameObject.SetActive(true);

			STONE_DATA stoneData = MonoSingleton<DataManager>.Instance.GetStoneData(info.stoneDBNum);
			imageStone.sprite = ImageSupport.GetStoneSprite((int)stoneData.stone);

			// The grade text is looked up at stone - 1, so stone value 1 maps to the first entry,
			// and stone must be at least 1.
			textName.text = MonoSingleton<TextManager>.Instance.GetText(Defines.TEXT_RAID_BOSS_GRADE[(int)stoneData.stone-1])
				+ MonoSingleton<TextManager>.Instance.GetText("Ares_16");
			
			textCount.text = TextSupport.ToCommaString(info.currentCount);
			CalculateTime();
		}
	}

	/// <summary>
	/// Clears the slot when count is 0, or once more than StoneTime seconds have passed.
	/// IsStoneEmpty instead uses ≥, so at exactly StoneTime it already reports the slot as empty
	/// while the slot still shows the stone.
	/// </summary>
	private void Update()
	{
		if(info == null)
			return;

		if(info.count == 0)
		{
			SetStone(null, index);
			return;
		}

		double producedMagi = 0;

		if(info.slotIndex != -1)
		{
            float stoneTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneTime"));
            float magiRatio = info.count / stoneTime;

            System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(new System.DateTime(info.startTime),TimeManager.Instance.GetTime());

            if(timeSpan.TotalSeconds > 0)
            {
                double elapsed = timeSpan.TotalSeconds - info.elapsedSecond;

                int time = (int)elapsed;
                int magiAmount = (int)(time * magiRatio);
                if(time >= 1 && magiAmount >= 1)
                {
                    producedMagi += magiAmount;
                }

                if(timeSpan.TotalSeconds > stoneTime)
                {
                    SetStone(null, index);
                    return;
                }
            }
		}

		// This simplifies to currentCount − producedMagi. For example, count 600, currentCount 500
		// and produced 16 show 484.
		textCount.text = TextSupport.ToCommaString(info.count - producedMagi - (info.count - info.currentCount));

		textGage.text = ((info.count - producedMagi) / info.count) * 100d + "%";

		CalculateTime();
	}

	/// <summary>
	/// Needs a non-null info. It is called only from SetStone's stone branch and from Update after
	/// its null check.
	/// </summary>
	private void CalculateTime()
	{
		float stoneTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneTime"));
		System.DateTime startTime = new System.DateTime(info.startTime);
		System.TimeSpan timeSpan = TimeSupport.GetTimeSpan(startTime,TimeManager.Instance.GetTime());
		// Counts down to startTime + StoneTime as whole minutes and seconds, so an hour or more
		// reads as 60 minutes or more.
		startTime = startTime.AddSeconds(stoneTime);
		timeSpan = TimeSupport.GetTimeSpan(TimeManager.Instance.GetTime(), startTime);

		textGage.text = string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes,
			 timeSpan.Seconds);
	}

	/// <summary>
	/// Also reports empty once StoneTime seconds have passed since startTime. For example,
	/// StoneTime 3600 and 3600 seconds elapsed count as empty, so OnBtnAdd can reuse a slot whose
	/// stone has expired.
	/// </summary>
	public bool IsStoneEmpty()
	{
		if(info == null)
			return true;
		float stoneTime = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneTime"));
		System.DateTime startTime = new System.DateTime(info.startTime);
		if (TimeSupport.GetTimeSpan(startTime, TimeManager.Instance.GetTime()).TotalSeconds >= stoneTime)			
		{
			return true;
		}
		else
			return false;
	}
}
