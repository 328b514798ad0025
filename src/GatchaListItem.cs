/*
 * Drives one gacha shop entry with a single-pull and a ten-pull option, each tied to its own shop
 * record number. Initialize reads both shop records, fills the title and cost labels, shows the
 * currency icon for each cost type and, for entries not paid with tickets, either marks the free
 * pull as ready or starts a per-frame countdown. The buy handlers check the user's balance or free
 * timer, take the cost from the local balance, then send a server request whose reply appends the
 * new characters and opens the result screen. Initialize runs again on enable, after each buy and
 * after each server reply, so the labels follow the latest balances.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GatchaListItem : MonoBehaviour 
{

	public Image imageItem;
	public Text textTitle;
	public Text textDescription;
	public GameObject nodeCostCash;
	public GameObject nodeCostMagi;
	public GameObject nodeCostGold;
	public GameObject nodeTicket;
	public Text textCost;

	public GameObject nodeCostCash10;
	public GameObject nodeCostMagi10;
	public GameObject nodeCostGold10;
	public GameObject nodeTicket10;
	public Text textCost10;
	public int shopDBNum;
	public int shopDBNum10;
	public bool isElite;
	public GameObject node10;


	public Button btn;
	public Button btn10;

	/// <summary>
	/// Set on pointer down and cleared by a drag, so that releasing the pointer buys only when no
	/// drag happened in between.
	/// </summary>
	bool press = false;
	float pressTime = 0f;

	float showTimer = 0f;
	float showTime = 15f;

	public void OnEnable()
	{
		Initialize ();
	}

	public void OnDisable()
	{
		// Hides the ten-pull node whenever the object is disabled; Initialize hides it again on
		// the next enable.
		node10.SetActive (false);
	}

	public void Initialize()
	{
		// Stops any running countdown first; without this, re-running Initialize would leave an
		// older TimeCoroutine writing to the title alongside a new one.
		StopAllCoroutines ();

		// All cost icons start hidden so that only the ones chosen by the switches below stay
		// visible.
		nodeCostCash.SetActive (false);
		nodeCostMagi.SetActive (false);
		nodeCostGold.SetActive (false);
		nodeTicket.SetActive (false);

		nodeCostCash10.SetActive (false);
		nodeCostMagi10.SetActive (false);
		nodeCostGold10.SetActive (false);
		nodeTicket10.SetActive (false);

		node10.SetActive (false);

		SHOP_DATA data = DataManager.Instance.GetShopData(shopDBNum);
		SHOP_DATA data10 = DataManager.Instance.GetShopData(shopDBNum10);

		textTitle.text = data.name;
		textDescription.text = data.description;

		// The single-pull label starts as a fixed text entry and the ten-pull label as the price
		// with thousands separators; the ticket branches and the free-timer check below may
		// overwrite them.
		textCost.text = TextManager.Instance.GetText ("Ares_4");
        textCost10.text = TextSupport.ToCommaString(data10.price);


        if (data.shopCostType == ShopCostType.EliteTicket)
        {
            // For ticket-priced entries both labels show the owned ticket count instead of a
            // price.
            textCost.text = UserDataAccessor.currentUser.eliteTicketValue.ToString();
            textCost10.text = "9/" + UserDataAccessor.currentUser.eliteTicketValue;
        }
        else if (data.shopCostType == ShopCostType.NormalTicket)
        {
            textCost.text = UserDataAccessor.currentUser.normalTicketValue.ToString();
            textCost10.text = "9/" + UserDataAccessor.currentUser.normalTicketValue;
        }

        btn.interactable = true;
		btn10.interactable = true;

		if(IsBuyable(data.shopCostType, (int)data.price) == false)
		{
		}

		if(IsBuyable(data10.shopCostType, (int)data10.price) == false)
		{
		}

		// 비싼 재화 쪽에 노드 표시
		switch (data.shopCostType) {
		// Money, Ruby and None show no icon for the single pull; the ticket cases also append the
		// owned ticket count to the title through a format text entry.
		case ShopCostType.Money:
			break;
		case ShopCostType.Ruby:
			break;
		case ShopCostType.Magi:
			nodeCostMagi.SetActive (true);
			break;
		case ShopCostType.NormalTicket:
			nodeTicket.SetActive (true);
			textTitle.text = data.name + string.Format(TextManager.Instance.GetText ("Ares_275"), UserDataAccessor.currentUser.normalTicketValue);
			break;
		case ShopCostType.EliteTicket:
			nodeTicket.SetActive (true);
			textTitle.text = data.name + string.Format(TextManager.Instance.GetText ("Ares_275"), UserDataAccessor.currentUser.eliteTicketValue);
			break;
		case ShopCostType.Gold:
			nodeCostGold.SetActive (true);
			break;
		case ShopCostType.None:
			break;
		}

		// The ten-pull icon follows its own shop record, which may use a different cost type from
		// the single pull; here Ruby does get an icon.
		switch (data10.shopCostType) {
		case ShopCostType.Money:
			break;
		case ShopCostType.Ruby:
			nodeCostCash10.SetActive (true);
			break;
		case ShopCostType.Magi:
			nodeCostMagi10.SetActive (true);
			break;
		case ShopCostType.NormalTicket:
			nodeTicket10.SetActive (true);
			break;
		case ShopCostType.EliteTicket:
			nodeTicket10.SetActive (true);
			break;
		case ShopCostType.Gold:
			nodeCostGold10.SetActive (true);
			break;
		case ShopCostType.None:
			break;
		}

		// The free-pull timer applies only to entries not paid with tickets. isElite picks which
		// stored timestamp is checked; an expired timer replaces the cost label with the ready
		// text, otherwise the countdown starts.
		if (data.shopCostType != ShopCostType.EliteTicket && data.shopCostType != ShopCostType.NormalTicket)
		{
			Debug.Log ("freeEliteTime2 : " + UserDataAccessor.currentUser.freeEliteTime);
			if (isElite) {
				if (GetRemainTime(UserDataAccessor.currentUser.freeEliteTime).TotalSeconds <= 0) {
					textCost.text = TextManager.Instance.GetText ("Ares_8");
				} else {
					StartCoroutine (TimeCoroutine ());
				}
			} else {
				if (GetRemainTime(UserDataAccessor.currentUser.freeNormalTime).TotalSeconds <= 0) {
					textCost.text = TextManager.Instance.GetText ("Ares_8");
				} else {
					StartCoroutine (TimeCoroutine ());
				}
			}
		}
	}

	/// <summary>
	/// Runs once per frame until the chosen free timer expires, rewriting the title with the
	/// remaining hours, minutes and seconds. On expiry it stores zero as the timestamp, swaps the
	/// cost label to the ready text and ends; OnBtnBuy reads the stored timestamp, not this
	/// coroutine.
	/// </summary>
	IEnumerator TimeCoroutine ()
	{
		while (true) {
			// Yielding first means the first update happens on the frame after Initialize started
			// the coroutine.
			yield return null;

			TimeSpan remainTS = new TimeSpan ();
			if (isElite) {
				remainTS = GetRemainTime(UserDataAccessor.currentUser.freeEliteTime);
			} else {
				remainTS = GetRemainTime(UserDataAccessor.currentUser.freeNormalTime);
			}

			SHOP_DATA data = DataManager.Instance.GetShopData (shopDBNum);
			textTitle.text = data.name + "(" + string.Format(TextManager.Instance.GetText ("Ares_276"), string.Format ("({0:00}h:{1:00}m:{2:00}s", remainTS.Hours, remainTS.Minutes, remainTS.Seconds));

			if (remainTS.TotalSeconds <= 0) {
				if (isElite) {
					// GetRemainTime reads this zero as DateTime ticks, that is the start of year
					// 1, before adding the cooldown.
					UserDataAccessor.currentUser.freeEliteTime = 0;
				} else {
					UserDataAccessor.currentUser.freeNormalTime = 0;
				}
				textCost.text = TextManager.Instance.GetText ("Ares_8");
				yield break;
			}

		}
	}

	/// <summary>
	/// Reads the stored long as DateTime ticks of the last free pull, adds the cooldown from game
	/// script data and asks TimeSupport for the span between the current time and that moment;
	/// callers treat zero seconds or less as a free pull being ready. The cooldown text is parsed
	/// as a float and truncated, so a value of "3600.9" gives 3600 seconds; text that is not a
	/// number makes float.Parse throw.
	/// </summary>
	TimeSpan GetRemainTime(long time)
	{
		DateTime freeTime = new DateTime (time);
		int addSeconds = 0;
		if (isElite) {
            addSeconds = (int)float.Parse(DataManager.Instance.GetGameScriptData("FreeTime_Ruby_Knight"));
        } else {
            addSeconds = (int)float.Parse(DataManager.Instance.GetGameScriptData("FreeTime_Nomal_Knight"));
        }

		freeTime = freeTime.AddSeconds (addSeconds);

		return TimeSupport.GetTimeSpan (TimeManager.Instance.GetTime (), freeTime);
	}

	#region event

	/// <summary>
	/// Opens the confirm popup with both buy callbacks and prices, except when the single pull
	/// costs Ruby and the elite free timer has run out; then it buys at once with no popup.
	/// </summary>
	public void ShowGatchaPopup()
	{
		SHOP_DATA data = DataManager.Instance.GetShopData (shopDBNum);
		TimeSpan remainTS = GetRemainTime (UserDataAccessor.currentUser.freeEliteTime);
		if (remainTS.TotalSeconds <= 0 && data.shopCostType == ShopCostType.Ruby) {
			OnBtnBuy ();
			return;
		}


		SHOP_DATA data10 = DataManager.Instance.GetShopData (shopDBNum10);

		BattleManager.Instance._battleUI.gatchaConfirmPopup.SetPopup (new CALLBACK_GATCHA_ONE (OnBtnBuy), new CALLBACK_GATCHA_TEN (OnBtnBuy10), (int)data.price, (int)data10.price, data.shopCostType);
	}

	/// <summary>
	/// Guarded by the button's interactable flag, which Initialize sets to true.
	/// </summary>
	public void OnBtnBuy()
	{
		if (btn.interactable == false)
			return;

		Debug.Log ("OnBtnBuy");

		List<CharacterInfo> newCharacterList = new List<CharacterInfo> ();
		// 엘리트 뽑기
		if (isElite) {

			TimeSpan remainTS = GetRemainTime (UserDataAccessor.currentUser.freeEliteTime);

			SHOP_DATA data = DataManager.Instance.GetShopData (shopDBNum);
			bool isBuyable = true;
			bool isFree = false;
			// 무료 기간이 끝났을 때
			if (remainTS.TotalSeconds <= 0) {
				// An elite pull is free only when its timer has run out and the entry is priced in
				// Ruby; stamping the current time restarts the cooldown before the request is
				// sent.
				if (data.shopCostType == ShopCostType.Ruby) {
					UserDataAccessor.currentUser.freeEliteTime = TimeManager.Instance.GetTimeToLong ();
					isFree = true;
				} else {
					isBuyable = IsBuyable (data.shopCostType, (int)data.price);
				}
			} else {
				isBuyable = IsBuyable (data.shopCostType, (int)data.price);
			}

			if (isBuyable)
            {
                if (isFree == false)
                {
                    // The cost comes off the local balance before the server request is sent.
                    UserDataAccessor.currentUser.UseShopCost(data.shopCostType, (int)data.price);
                }

                // 서버 연결
                RequestGatcha(shopDBNum, isFree);
            }
		}
		// 일반 뽑기
		else {

			TimeSpan remainTS = GetRemainTime (UserDataAccessor.currentUser.freeNormalTime);

			SHOP_DATA data = DataManager.Instance.GetShopData(shopDBNum);
			bool isBuyable = true;
			bool isFree = false;
			// 무료 기간이 끝났을 때
			if (remainTS.TotalSeconds <= 0) {
				// Unlike the elite branch, a normal pull becomes free whenever its timer has run
				// out, whatever the cost type.
				UserDataAccessor.currentUser.freeNormalTime = TimeManager.Instance.GetTimeToLong ();
				isFree = true;
			} else {
				isBuyable = IsBuyable (data.shopCostType, (int)data.price);
			}

			if (isBuyable)
            {
                if (isFree == false)
                {
                    UserDataAccessor.currentUser.UseShopCost(data.shopCostType, (int)data.price);
                }

                RequestGatcha(shopDBNum, isFree);
            }
		}

		// These steps run right after the request is sent, before its reply arrives; the reply
		// handler runs UpdateCharacterList and Initialize again once the new characters are added.
		Singleton<GameConfigManager>.Instance.SaveCharacterSlot (true);

		MonoSingleton<BattleManager>.Instance.UpdateCharacterList ();

		Initialize ();
	}

	/// <summary>
	/// Same flow as OnBtnBuy for the ten-pull record but with no free path: the balance check
	/// decides alone, and both isElite branches act the same way. Here Initialize runs before the
	/// save and the list update.
	/// </summary>
	public void OnBtnBuy10()
	{
		showTimer = 0f;
		if (btn10.interactable == false)
			return;

		if (isElite) {
			List<CharacterInfo> newCharacterList = new List<CharacterInfo> ();
			bool isBuyable = true;

			SHOP_DATA data10 = DataManager.Instance.GetShopData(shopDBNum10);

			isBuyable = IsBuyable (data10.shopCostType, (int)data10.price);
			if (isBuyable)
			{
				UserDataAccessor.currentUser.UseShopCost (data10.shopCostType, (int)data10.price);

				RequestGatcha(shopDBNum10, false);
			}
		} else {
			List<CharacterInfo> newCharacterList = new List<CharacterInfo> ();
			bool isBuyable = true;

			SHOP_DATA data10 = DataManager.Instance.GetShopData(shopDBNum10);

			isBuyable = IsBuyable (data10.shopCostType, (int)data10.price);
			if (isBuyable)
			{
				UserDataAccessor.currentUser.UseShopCost (data10.shopCostType, (int)data10.price);

				RequestGatcha(shopDBNum10, false);
			}
		}
		Initialize ();
		Singleton<GameConfigManager>.Instance.SaveCharacterSlot (true);
		MonoSingleton<BattleManager>.Instance.UpdateCharacterList ();
	}
	#endregion

	/// <summary>
	/// With an active tutorial it picks only among characters of this grade whose name the user
	/// does not own yet. If the user owns them all, unownedList is empty and indexing it throws.
	/// </summary>
	public CharacterInfo AddCharacter(int grade)
	{
		List<CHARACTER_DATA> list = DataManager.Instance.GetCharacterList (grade);
		List<int> unownedList = new List<int>();
		if (DataManager.Instance.ExistTutorial (UserDataAccessor.currentUser.tutorialIndex))
		{
			// A character counts as owned when any owned character's data has the same name, so
			// ownership is judged by name, not by record number.
			for (int i = list.Count - 1; i >= 0; --i) {

				bool isExist = false;
				for (int j = 0; j < UserDataAccessor.currentUser.characterList.Count; ++j) {
					CHARACTER_DATA cData = DataManager.Instance.GetCharacterData (UserDataAccessor.currentUser.characterList [j].dbNum);
					if (cData.name.Equals (list [i].name)) {
						isExist = true;
					}
				}
				if (isExist == false) {
					unownedList.Add (list [i].num);
				}
			}

			int randomPick = UnityEngine.Random.Range (0, unownedList.Count);
			return UserDataAccessor.currentUser.AcquireCharacter (unownedList[randomPick]);
		} else
		{
			// Outside a tutorial any character of the grade can be picked; Random.Range with
			// integer arguments excludes the upper bound, so the index stays inside the list.
			int randomPick = UnityEngine.Random.Range (0, list.Count);
			return UserDataAccessor.currentUser.AcquireCharacter (list[randomPick].num);
		}

	}

	public void OnDrag()
	{
		press = false;
		Debug.Log ("OnDrag");
	}

	public void OnPointerDown()
	{
		Debug.Log ("OnPointerDown");
		press = true;
		pressTime = 0f;
	}

	/// <summary>
	/// Buys the single pull only if the pointer went down on this item and no drag came in between.
	/// </summary>
	public void OnPointerUp()
	{
		Debug.Log ("OnPointerUp");
		if (press) {
			OnBtnBuy ();
		}
		press = false;
		pressTime = 0f;
	}

	void Update()
	{
	}

	#region check

	/// <summary>
	/// Compares the balance for the cost type with the price; Money, Gold and None always pass. For
	/// example, a Ruby price of 300 with a cash value of 299 returns false, while a cash value of
	/// 300 returns true.
	/// </summary>
	public bool IsBuyable(ShopCostType costType, int price)
	{
		bool isBuyable = true;
		switch (costType) {
		case ShopCostType.Money:
			break;
		case ShopCostType.Ruby:
			if (UserDataAccessor.currentUser.cashValue < price) {
				isBuyable = false;
			}
			break;
		case ShopCostType.Magi:
			if (UserDataAccessor.currentUser.magi < price) {
				isBuyable = false;
			}
			break;
		case ShopCostType.NormalTicket:
			if (UserDataAccessor.currentUser.normalTicketValue < price) {
				isBuyable = false;
			}
			break;
		case ShopCostType.EliteTicket:
			if (UserDataAccessor.currentUser.eliteTicketValue < price) {
				isBuyable = false;
			}
			break;
		case ShopCostType.Gold:
			break;
		case ShopCostType.None:
			break;
		}

		return isBuyable;
	}
	#endregion

	/// <summary>
	/// Sends the gatcha_character event to GameSparks with the shop record number and the free flag
	/// as 1 or 0. The reply arrives later through the callback, so the code after this call in the
	/// buy handlers runs before it.
	/// </summary>
	public void RequestGatcha(int shopDBNum_, bool isFree)
	{
        new LogEventRequest()
        .SetEventKey("gatcha_character")
        .SetEventAttribute("ShopId", shopDBNum_)
        .SetEventAttribute("Free", (isFree ? 1:0))
        .Send((response) => {
            if (!response.HasErrors) {
                string jsonStr = response.ScriptData.JSON;
                // The reply's script data is JSON mapped onto ResponseGatcha; Load runs on each
                // result before the results join the user's character list.
                ResponseGatcha info = JsonUtility.FromJson<ResponseGatcha>(jsonStr);
                for (int i = 0; i < info.Result.Length; i++) info.Result[i].Load();
                UserDataAccessor.currentUser.characterList.AddRange(info.Result);
                MonoSingleton<BattleManager>.Instance.UpdateCharacterList();

                UserDataAccessor.currentUser.gambleExp = info.gambleExp;
                UserDataAccessor.currentUser.gambleLevel = info.gambleLevel;

                Initialize();
                List<CharacterInfo> newCharacterList = new List<CharacterInfo>();
                newCharacterList.AddRange(info.Result);
				// The result screen receives the same characters that were just added, plus the
				// gamble level-up flag.
				MonoSingleton<BattleManager>.Instance._battleUI.ShowGatchaResult(newCharacterList, info.gambleLevelUp);
            } else {
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));
                // When the errors carry a non-empty error entry, each error entry's value goes to
                // HandleErrorCode in turn; otherwise the whole error JSON is passed once.
                if (response.Errors.GetString("error") != string.Empty) {
                    foreach (KeyValuePair<string, object> entry in response.Errors.BaseData) {
                        Debug.Log(string.Format("{0} : {1}", entry.Key, entry.Value));
                        if (entry.Key == "error") {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());

                        } else {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(entry.Value.ToString());
                        }
                    }
                } else {
                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                }

            }
        });
	}
}
