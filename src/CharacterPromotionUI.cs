/*
 * Runs a promotion screen where the player feeds up to five other owned characters into one target
 * character to fill its promotion gauge and then sends the result to the GameSparks server.
 * Initialize fills both portraits (current and next grade) and rebuilds a reusable pool of
 * selectable character widgets. OnSelectCharacter and the OnBtnAll handlers move ids into
 * selectedList, and CalculateExp redraws the gauge and chooses between the promotion and process
 * buttons after every change. OnBtnPromotion or OnBtnProcess may first show a soul-transition
 * popup, then send a "character_promotion" event whose response replaces local user data and calls
 * Initialize again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Requests;
using JsonFx.Json;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPromotionUI : MonoBehaviour {
	/// <summary>
	/// Id of the target character. Every grade, exp and cost lookup in this class reads the current
	/// user's record for this id again rather than caching it.
	/// </summary>
	private uint characterID;

	/// <summary>
	/// Five fixed slot widgets for the chosen characters. Slots are always refilled from index 0 in
	/// selectedList order, and a slot initialized with id 0 is shown as empty.
	/// </summary>
	public CharacterItem[] selectedCharacter = new CharacterItem[5];
	/// <summary>
	/// Pool of list widgets kept across Initialize calls. Widgets are reused by id, new ones are
	/// created only for owners not yet listed, and stale ones are destroyed.
	/// </summary>
	private List<CharacterItem> characterList = new List<CharacterItem>();
	/// <summary>
	/// Ids chosen as promotion material, in the order they were picked. The class holds at most
	/// five, the size of selectedCharacter.
	/// </summary>
	private List<uint> selectedList = new List<uint>();

	public GageUI expGageUI;

	public Image imageCharacter;
	public Image imageSkill;
	public Text textName;
	public Image imageGrade;
	public Text textPromotion;
	public Text textProcess;
	public Image imageCharacter2;
	public Image imageSkill2;
	public Text textName2;
	public Image imageGrade2;
	public Text textPromotionItemCount;
	public Text textSelectedCount;
	public Text textHelp;
	public CharacterInfoUI characterInfoUI;
	public GameObject nodeCharacterList;
	public GameObject nodeHelp;
	public Button btnPromotion;
	public Button btnProcess;
	public SkeletonAnimation anim1;
	public SkeletonAnimation anim2;
	public SkeletonAnimation animResult;
	public Text textAll1;
	public Text textAll2;
	public Text textAll3;
	public Text textDesc1;
	public Text textDesc2;
	public GameObject nodeDisplay;
	public GameObject nodeSelected;

	/// <summary>
	/// Set by AnimationStart. While it is true, HideCoroutine leaves the three animation objects
	/// visible.
	/// </summary>
	bool animation;
	/// <summary>
	/// True while a promotion request is in flight. PromotionProcess and Process use it to avoid
	/// sending a second request.
	/// </summary>
	bool request;

	/// <summary>
	/// Rebuilds the whole screen for a target id. It is called on open and again from the server
	/// callbacks once the promoted character has been updated, so it clears the selection and
	/// reconciles the existing widget pool instead of recreating it.
	/// </summary>
	public void Initialize(uint characterID_)
	{
		characterID = characterID_;

		CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
		
		textPromotion.text = MonoSingleton<TextManager>.Instance.GetText("Ares_18");
		textProcess.text = MonoSingleton<TextManager>.Instance.GetText("Ares_266");

		CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
		imageCharacter.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", characterData.iconImage);
		textName.text = characterData.name + " +" + info.upgrade;
		imageGrade.sprite = ImageSupport.GetGradeSprite(info.grade);
		SKILL_DATA activeSkillData = MonoSingleton<DataManager>.Instance.GetSkillData(info.activeSkill);
		imageSkill.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", activeSkillData.iconImage);

		textDesc1.text = MonoSingleton<TextManager>.Instance.GetText("Ares_132");
		textDesc2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_133");
		imageCharacter2.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", characterData.iconImage);
		textName2.text = characterData.name + " +0";
		textHelp.text = MonoSingleton<TextManager>.Instance.GetText("Ares_22");

		textAll1.text = MonoSingleton<TextManager>.Instance.GetText("Ares_106");
		textAll2.text = MonoSingleton<TextManager>.Instance.GetText("Ares_105");
		textAll3.text = MonoSingleton<TextManager>.Instance.GetText("Ares_265");

		// Grade 6 is treated as the cap: both buttons are disabled, the cost shows "0/0", and the
		// next-grade portrait keeps the same grade with the level-3 skill icon.
		if (info.grade == 6)
		{
			btnPromotion.interactable = false;
			btnProcess.interactable = false;
			textPromotionItemCount.text = "0/0";
			imageGrade2.sprite = ImageSupport.GetGradeSprite(info.grade);
			SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(activeSkillData.skillID, 3);
			imageSkill2.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", skillData.iconImage);
		}
		else
		{
			btnPromotion.interactable = true;
			btnProcess.interactable = true;
			// Shown as need/owned. For example, a cost of 3 with 5 stones owned reads "3/5".
			textPromotionItemCount.text = GetPromotionItemNeed() + "/" + GetPromotionItemCount();
			imageGrade2.sprite = ImageSupport.GetGradeSprite(info.grade + 1);
			// The skill icon in the preview changes only when promoting into grade 3 (skill level
			// 2) or into grade 6 (skill level 3). Any other next grade shows the current active
			// skill icon.
			if (info.grade + 1 == 3)
			{
				SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(activeSkillData.skillID, 2);
				imageSkill2.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", skillData.iconImage);
			}
			else if (info.grade + 1 == 6)
			{
				SKILL_DATA skillData = MonoSingleton<DataManager>.Instance.GetSkillData(activeSkillData.skillID, 3);
				imageSkill2.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", skillData.iconImage);
			}
			else
			{
				imageSkill2.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", activeSkillData.iconImage);
			}	
		}
		
		if (characterData.attackType == EAttackType.AD) {
			textName.color = Defines.COLOR_AD;
			textName2.color = Defines.COLOR_AD;
		}else {
			textName.color = Defines.COLOR_MD;
			textName2.color = Defines.COLOR_MD;
		}

		// Clears the selection and empties all five slots. After a successful promotion this drops
		// the ids of characters that have just been consumed.
		selectedList.Clear();
		for (int i = 0;i < selectedCharacter.Length;i++)
		{
			selectedCharacter[i].Initialize(0,OnSelectCharacter);
			selectedCharacter[i].transform.SetParent(nodeSelected.transform);
		}

		// Snapshot of the ids already in the pool. Each entry that matches an owned character is
		// zeroed below, so any entry still nonzero afterwards belongs to a widget whose character
		// was not found in the owned list.
		uint[] listedIDs = new uint[characterList.Count];

		for(int i = 0; i < characterList.Count; i++) {
			listedIDs[i] = characterList[i].GetID();
		}

		for (int i = 0;i < UserDataAccessor.currentUser.characterList.Count;i++) {
			CharacterInfo characterInfo = UserDataAccessor.currentUser.characterList[i];

			bool isListed = false;
			for(int j = 0; j < listedIDs.Length; j++) {
				if(listedIDs[j] == characterInfo.id) {
					listedIDs[j] = 0;
					isListed = true;
					break;
				}
			}
			// Only owned characters with no widget yet get a new one, and only if they are not the
			// target, not entered (as IsCharacterEnter reports) and not locked.
			if (!isListed) {
				if (characterInfo.id == characterID) continue;
				if (!UserDataAccessor.currentUser.IsCharacterEnter(characterInfo.id) && !characterInfo.isLock)
				{
					CharacterItem item = CharacterItem.Create(characterInfo.id,OnSelectCharacter);
					characterList.Add(item);
					item.transform.SetParent(nodeCharacterList.transform);
					item.transform.localScale = Vector3.one * 0.9f;
				}
			}
		}


		// Walks backwards so RemoveAt does not shift indices still to be visited. It re-shows
		// widgets hidden by an earlier selection, then destroys widgets for characters that are
		// gone, entered, locked or now the target.
		for(int i = characterList.Count - 1; i >= 0; i--) {
			if(characterList[i].gameObject.activeSelf == false) {
				characterList[i].gameObject.SetActive(true);
			}

			// The listedIDs.Length > i check limits this test to widgets that existed before this
			// call; newly added widgets sit past the end of the snapshot.
			if (listedIDs.Length > i && listedIDs[i] != 0 && UserDataAccessor.currentUser.GetCharacterInfo(characterList[i].GetID()) == null) {
				Destroy(characterList[i].gameObject);
				characterList.RemoveAt(i);
				continue;
			}
			if (UserDataAccessor.currentUser.IsCharacterEnter(characterList[i].GetID()) || UserDataAccessor.currentUser.GetCharacterInfo(characterList[i].GetID()).isLock) {
				Destroy(characterList[i].gameObject);
				characterList.RemoveAt(i);
				continue;
			}
			if (characterList[i].GetID() == characterID) {
				Destroy(characterList[i].gameObject);
				characterList.RemoveAt(i);
				continue;
			}
		}		

		Sort();

		CalculateExp();

		// Restarts the hide timer, so the promotion animations stay visible for two seconds after
		// each Initialize unless an animation has started.
		StopAllCoroutines();
		StartCoroutine (HideCoroutine ());
	}

	IEnumerator HideCoroutine() {
		yield return new WaitForSeconds (2f);
		if (!animation) {
			anim1.gameObject.SetActive (false);
			anim2.gameObject.SetActive (false);
			animResult.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Orders the pool by grade, highest first, by moving each widget to the end of the sibling
	/// list in sorted order. The layout parent then shows them in that order.
	/// </summary>
	public void Sort()
	{
		// Resort
		var query = characterList.OrderByDescending(item => item.GetGrade());
		List<CharacterItem> sorted = query.ToList();
		for (int i = 0;i < sorted.Count;i++)
		{
			sorted[i].transform.SetAsLastSibling();
			// Any widget whose scale is not exactly one is set back to 0.9, the scale given to new
			// widgets, and its position is reset to zero.
			if (!sorted[i].transform.localScale.Equals(Vector3.one))
			{
				sorted[i].transform.localScale = Vector3.one * 0.9f;
			}
			if (!sorted[i].transform.localPosition.Equals(Vector3.zero))
			{
				sorted[i].transform.localPosition = Vector3.zero;
			}
		}
	}

	void Update ()
	{
		for (int i = 0;i < characterList.Count;i++)
		{
			characterList[i].UpdateUI();
		}
	}


	/// <summary>
	/// Number of GradeStone items the user owns, or 0 when the user has no such item.
	/// </summary>
	public int GetPromotionItemCount()
	{
		ITEM_DATA data = MonoSingleton<DataManager>.Instance.GetItemData("GradeStone");

		Item item = UserDataAccessor.currentUser.GetItem(data.num);

		if (item != null)
			return item.count;
		return 0;
	}

	/// <summary>
	/// Stones needed for the target's current grade, read from the game script key made of the
	/// grade plus "GradeUpPrice". For grade 2 that is "2GradeUpPrice". The value is parsed as a
	/// float and truncated, so "3.0" gives 3.
	/// </summary>
	public int GetPromotionItemNeed()
	{
		CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

		return (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(info.grade + "GradeUpPrice"));
	}

	/// <summary>
	/// Toggles an id in or out of the selection and redraws the slots. showToast is false when the
	/// OnBtnAll handlers call this in bulk, so no toast repeats for each candidate.
	/// </summary>
	public void OnSelectCharacter(uint id, bool showToast = true)
	{
		if (selectedList.Contains(id))
		{
			selectedList.Remove(id);

			// Removing an id compacts the selection: all slots are emptied, then refilled from
			// index 0, so no gap is left where the removed id was.
			for (int i = 0;i < selectedCharacter.Length ;i++)
			{
				selectedCharacter [i].Initialize (0, OnSelectCharacter);
			}

			for (int i = 0;i < selectedList.Count ;i++)
			{
				selectedCharacter [i].Initialize (selectedList [i], OnSelectCharacter);	
			}

			for (int i = 0;i < characterList.Count ;i++)
			{
				if (characterList [i].GetID () == id) {
					characterList [i].gameObject.SetActive (true);
				}
			}
		}
		else
		{
			// At five picks nothing is added, but the gauge and counters are still redrawn.
			if (selectedList.Count >= 5)
			{
				CalculateExp();
				return;
			}

			CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
			int expNeed = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(info.grade + "GradeUpExp"));

			int selectedExp = CalculateExp();

			// A new pick is refused once stored exp plus selected exp already reaches the grade's
			// requirement. With a requirement of 100, stored 40 and selected 60, the value is 100
			// and the pick is rejected. With selected 50 the pick is accepted even if it then
			// overfills the gauge.
			int value = Mathf.Min(selectedExp + (int)info.promotionExpValue, expNeed);
			if (value >= expNeed)
			{
				if (showToast)
					MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_175"), 2);
				return;
			}
				
			selectedList.Add(id);

			// The chosen character's list widget is hidden rather than destroyed, and Initialize
			// or deselection shows it again.
			for (int i = 0;i < characterList.Count ;i++)
			{
				if (characterList [i].GetID () == id) {
					characterList [i].gameObject.SetActive (false);
				}
			}

			for (int i = 0; i < selectedCharacter.Length; i++) {
				selectedCharacter [i].Initialize (0, OnSelectCharacter);
				selectedCharacter[i].transform.SetParent(nodeSelected.transform);
			}

			for (int i = 0; i < selectedList.Count; i++) {
				selectedCharacter [i].Initialize (selectedList [i], OnSelectCharacter);


				// Only the slot holding the id just added plays the effect, which is parented to
				// nodeDisplay and then returned to nodeSelected.
				if (selectedCharacter [i].GetID () == id) {
					selectedCharacter [i].ShowEffect (nodeDisplay.transform);
					selectedCharacter [i].ResetParent (nodeSelected.transform);
				}
			}
		}

		CalculateExp();
	}

	/// <summary>
	/// Redraws the gauge, the stone counter colour, the button choice and the selected count. It
	/// returns only the exp added by the selected characters, without the stored exp. At grade 6 it
	/// returns 0 at once and leaves the UI untouched.
	/// </summary>
	public int CalculateExp()
	{
		int value = 0;

		CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
		if (info.grade == 6) return 0;
		for (int i = 0; i < selectedList.Count; i++) {
			CharacterInfo selectedInfo = UserDataAccessor.currentUser.GetCharacterInfo (selectedList [i]);
			// Each selected character adds the value under its own grade plus "GradeExpAdd", so
			// material exp depends on the grade of the fodder, not the target.
			value += (int)float.Parse (MonoSingleton<DataManager>.Instance.GetGameScriptData(selectedInfo.grade + "GradeExpAdd"));
		}

		int expNeed = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(info.grade + "GradeUpExp"));

		int storedExp = (int)info.promotionExpValue;

		// The gauge is capped at the requirement. Example: two picks worth 10 each, stored 30,
		// requirement 100 gives 50, a fill of 0.5 and the label "50%". The percentage uses integer
		// division and rounds down.
		int finalValue = Mathf.Min(value + storedExp, expNeed);

		expGageUI.SetGageValue((float)finalValue / expNeed, finalValue * 100 / expNeed + "%");

		if (GetPromotionItemCount() < GetPromotionItemNeed())
		{
			textPromotionItemCount.color = Color.red;
		}
		else
		{
			textPromotionItemCount.color = Color.white;
		}

		// When the gauge is full, the promotion button replaces the process button only if upgrade
		// is at least 5. Otherwise the process button stays visible.
		if (finalValue >= expNeed)
		{
			if (info.upgrade >= 5)
			{
				btnPromotion.gameObject.SetActive(true);
				btnProcess.gameObject.SetActive(false);
			}
			else
			{
				btnPromotion.gameObject.SetActive(false);
				btnProcess.gameObject.SetActive(true);
			}
		}
		else
		{
			btnPromotion.gameObject.SetActive(false);
			btnProcess.gameObject.SetActive(true);
		}

		textSelectedCount.text = selectedList.Count + "/" + 5;

		return value;
	}

	/// <summary>
	/// If any selected character has a soul level above 1, the soul-transition popup is shown with
	/// PromotionProcess as its callback. Otherwise the promotion runs at once.
	/// </summary>
	public void OnBtnPromotion()
	{
		bool isSoulTransitionRequire = false;

		for (int i = selectedList.Count - 1; i >= 0; i--) {			
			CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo (selectedList [i]);
			if (info.soulLevelValue > 1) isSoulTransitionRequire = true;
		}

		if (isSoulTransitionRequire)
		{		
			characterInfoUI.popupSoulTransition.SetPopup(PromotionProcess);			
		}
		else
		{
			PromotionProcess();
		}
	}

	/// <summary>
	/// Sends the promotion request when enough stones are owned. On success it copies the server's
	/// inventory, equipment and target character into local data, removes the consumed characters,
	/// plays the animation and rebuilds the screen with Initialize. The toast at the end is shown
	/// only when stones are short.
	/// </summary>
	public void PromotionProcess()
	{
		ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData ("GradeStone");
		Item item = UserDataAccessor.currentUser.GetItem (itemData.num);

		if (GetPromotionItemCount() >= GetPromotionItemNeed())
		{
			if (item!=null && item.count >= GetPromotionItemNeed())
			{
				int value = CalculateExp();

				CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

				int expNeed = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(info.grade + "GradeUpExp"));

				int finalValue = Mathf.Min(value, expNeed);

				CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);

				// The level before promotion is taken as the higher of soul level and level. It is
				// captured before the request so the callback can detect passive skills whose
				// unlock level was crossed.
				int prevLevel = Mathf.Max ((int)info.soulLevelValue, (int)info.levelValue);
				if(!request) {
					request = true;
					btnPromotion.interactable = false;

					// The selection is sent as a JSON array of ids in the "characterList"
					// attribute, together with the target id.
					string promotionList = JsonWriter.Serialize(selectedList.ToArray());
					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

					new LogEventRequest().SetEventKey("character_promotion").SetEventAttribute("characterID", (long)info.id).SetEventAttribute("characterList", promotionList).Send((response) => {
						if (!response.HasErrors) {
							request = false;

							string jsonString = response.ScriptData.JSON;
              
							ResponseCharacterPromotion data = JsonUtility.FromJson<ResponseCharacterPromotion>(jsonString);
					
							UserDataAccessor.currentUser.inventory = data.inventory;

							UserDataAccessor.currentUser.equipmentList = data.equipmentList;
							for (int i = 0; i < UserDataAccessor.currentUser.equipmentList.Count; i++) {
								UserDataAccessor.currentUser.equipmentList[i].Load();
							}

							// The target's existing record is updated in place with CopyValue
							// rather than replaced, and info is pointed at it so the later steps
							// read the new values.
							for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++) {
								if (UserDataAccessor.currentUser.characterList[i].id == info.id) {
									UserDataAccessor.currentUser.characterList[i].CopyValue(data.characterInfo);
									UserDataAccessor.currentUser.characterList[i].Load();
									info = UserDataAccessor.currentUser.characterList[i];
									break;
								}
							}

							// The consumed characters are removed from local data after the server
							// accepts the request. selectedList is cleared afterwards by the
							// Initialize call below.
							for (int i = selectedList.Count - 1; i >= 0; i--)
							{
								CharacterInfo removeInfo = UserDataAccessor.currentUser.GetCharacterInfo(selectedList[i]);						
								UserDataAccessor.currentUser.RemoveCharacter(removeInfo);
							}

							StartCoroutine(AnimationStart());

							Singleton<GameConfigManager>.Instance.SaveCharacterSlot();

							MonoSingleton<BattleManager>.Instance.RefreshCharacterList();
							MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList(info.id, null, null);

							Initialize(info.id);

							// The success sound plays only when the response says a promotion
							// happened. Process plays it on every success.
							if(data.promotion)	{
								MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.SuccessPromotion);
							}

							btnPromotion.interactable = true;

							CHARACTER_DATA charData = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
							// Checks each passive skill slot with a nonzero skill id. Slot i reads
							// its unlock level from "P_Skill" plus i + 1 plus "Lv", so slot 0
							// reads "P_Skill1Lv".
							for (int i = 0; i < charData.passiveSkill.Length; i++) {
								int currentLevel = Mathf.Max ((int)info.soulLevelValue, (int)info.levelValue);
								if (charData.passiveSkill [i] > 0) {
									int unlockLevel = (int)float.Parse (MonoSingleton<DataManager>.Instance.GetGameScriptData ("P_Skill" + (i + 1) + "Lv"));
									if (prevLevel < unlockLevel && currentLevel >= unlockLevel) {
										Debug.Log ("OpenPromotion");

										MonoSingleton<BattleManager>.Instance._battleUI.popupKnightPassiveOpen.SetPopup (info, charData.passiveSkill [i]);
									}
								}
							}
							MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
						}else {
							Debug.Log ("Error Saving Player Data...");
							Debug.Log(response.Errors.GetString ("error"));

							request = false;

							// When the errors carry an "error" entry, every error entry is passed
							// to HandleErrorCode. Otherwise the raw error JSON is passed.
							if (response.Errors.GetString ("error") != string.Empty) {
								foreach (KeyValuePair<string, object> error in response.Errors.BaseData)			            
								{
									Debug.Log(string.Format("{0} : {1}", error.Key, error.Value));

									if(error.Key == "error") {
										MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
									}else {
										MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
									}
								}
							}else {
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
							}
						}
						// Runs after both branches, so the indicator is hidden on success and on
						// error.
						MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
					});
				}
			}
		}
		else
		{
			MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_23"), 2);
		}
	}

	/// <summary>
	/// Same soul-transition check as OnBtnPromotion, but the popup callback is Process.
	/// </summary>
	public void OnBtnProcess()
	{
		bool isSoulTransitionRequire = false;

		for (int i = selectedList.Count - 1; i >= 0; i--) {			
			CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo (selectedList [i]);
			if (info.soulLevelValue > 1) isSoulTransitionRequire = true;
		}

		if (isSoulTransitionRequire)
		{		
			characterInfoUI.popupSoulTransition.SetPopup(Process);			
		}
		else
		{
			Process();
		}
	}


	/// <summary>
	/// Sends the same "character_promotion" event as PromotionProcess, but without the stone check,
	/// and only when the selected characters add some exp. With nothing selected, CalculateExp
	/// returns 0 and nothing is sent.
	/// </summary>
	public void Process()
	{
		int value = CalculateExp();

		if (value <= 0)
			return;

		if(!request) {
			request = true;

			btnProcess.interactable = false;

			CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

			int prevLevel = Mathf.Max ((int)info.soulLevelValue, (int)info.levelValue);

			string promotionList = JsonWriter.Serialize(selectedList.ToArray());
			MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

			new LogEventRequest().SetEventKey("character_promotion").SetEventAttribute("characterID", (long)info.id).SetEventAttribute("characterList", promotionList).Send((response) => {
				if (!response.HasErrors) {
					request = false;

					string jsonString = response.ScriptData.JSON;

					ResponseCharacterPromotion data = JsonUtility.FromJson<ResponseCharacterPromotion>(jsonString);

					UserDataAccessor.currentUser.inventory = data.inventory;

					UserDataAccessor.currentUser.equipmentList = data.equipmentList;

					for (int i = 0; i < UserDataAccessor.currentUser.equipmentList.Count; i++) {
						UserDataAccessor.currentUser.equipmentList[i].Load();
					}

					for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++) {
						if (UserDataAccessor.currentUser.characterList[i].id == info.id) {
							UserDataAccessor.currentUser.characterList[i].CopyValue(data.characterInfo);
							UserDataAccessor.currentUser.characterList[i].Load();
							info = UserDataAccessor.currentUser.characterList[i];
							break;
						}
					}

					for (int i = selectedList.Count - 1; i >= 0; i--)
					{
						CharacterInfo removeInfo = UserDataAccessor.currentUser.GetCharacterInfo(selectedList[i]);
						UserDataAccessor.currentUser.RemoveCharacter(removeInfo);
					}

					StartCoroutine(AnimationStart());

					Singleton<GameConfigManager>.Instance.SaveCharacterSlot();

					MonoSingleton<BattleManager>.Instance.RefreshCharacterList();
					MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList(info.id, null, null);

					Initialize(info.id);

					MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.SuccessPromotion);

					btnPromotion.interactable = true;

					CHARACTER_DATA charData = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
					for (int i = 0; i < charData.passiveSkill.Length; i++) {
						int currentLevel = Mathf.Max ((int)info.soulLevelValue, (int)info.levelValue);
						if (charData.passiveSkill [i] > 0) {
							int unlockLevel = (int)float.Parse (MonoSingleton<DataManager>.Instance.GetGameScriptData ("P_Skill" + (i + 1) + "Lv"));
							// A popup appears only when a threshold lies between the old and new
							// level. For example, with a threshold of 10, a prevLevel of 8 and a
							// currentLevel of 12, the popup shows. With a prevLevel of 10 it does not.
							if (prevLevel < unlockLevel && currentLevel >= unlockLevel) {
								Debug.Log ("OpenPromotion");

								MonoSingleton<BattleManager>.Instance._battleUI.popupKnightPassiveOpen.SetPopup (info, charData.passiveSkill [i]);
							}
						}
					}

					MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
				}else {
					Debug.Log ("Error Saving Player Data...");
					Debug.Log(response.Errors.GetString ("error"));

					request = false;
					// On error the process button is made usable again so the player can retry.
					btnProcess.interactable = true;

					if (response.Errors.GetString ("error") != string.Empty) {
						foreach (KeyValuePair<string, object> error in response.Errors.BaseData)			            
						{
							Debug.Log(string.Format("{0} : {1}", error.Key, error.Value));

							if(error.Key == "error") {
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
							}else {
								MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
							}
						}
					}else {
						MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
					}
				}
				MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
			});
		}
	}

	/// <summary>
	/// Starts the three Spine animations once, without looping, on track 0. It sets the flag that
	/// stops HideCoroutine from hiding them.
	/// </summary>
	IEnumerator AnimationStart()
	{
		anim1.gameObject.SetActive(true);
		anim2.gameObject.SetActive(true);
		animResult.gameObject.SetActive(true);

		animation = true;
		anim1.state.SetAnimation(0, "animation", false);
		anim2.state.SetAnimation(0, "animation", false);
		animResult.state.SetAnimation(0, "upgrade", false);

		yield return null;
	}

	/// <summary>
	/// Auto-selects unlocked, non-entered grade-1 characters other than the target until five are
	/// picked. OnSelectCharacter can still refuse a candidate once the gauge is full, and the loop
	/// then moves on to the next one.
	/// </summary>
	public void OnBtnAll1()
	{
		if (selectedList.Count >= 5)
			return;
		
		for (int i = 0;i < UserDataAccessor.currentUser.characterList.Count;i++)
		{
			CharacterInfo info = UserDataAccessor.currentUser.characterList[i];
			if (info.id == characterID)
				continue;
			if (!UserDataAccessor.currentUser.IsCharacterEnter(info.id))
			{
				if (!selectedList.Contains(info.id))
				{
					if (info.grade == 1 && !info.isLock)
					{
						OnSelectCharacter(info.id, false);
						if (selectedList.Count >= 5)
							return;
					}		
				}							
			}
		}
	}

	/// <summary>
	/// Same auto-selection as OnBtnAll1, for grade-2 characters.
	/// </summary>
	public void OnBtnAll2()
	{
		if (selectedList.Count >= 5)
			return;
		
		for (int i = 0;i < UserDataAccessor.currentUser.characterList.Count;i++)
		{
			CharacterInfo info = UserDataAccessor.currentUser.characterList[i];
			if (info.id == characterID)
				continue;
			if (!UserDataAccessor.currentUser.IsCharacterEnter(info.id))
			{
				if (!selectedList.Contains(info.id))
				{
					if (info.grade == 2 && !info.isLock)
					{
						OnSelectCharacter(info.id, false);
						if (selectedList.Count >= 5)
							return;
					}
				}							
			}
		}
	}

	/// <summary>
	/// Same auto-selection as OnBtnAll1, for grade-3 characters.
	/// </summary>
	public void OnBtnAll3()
	{		
		if (selectedList.Count >= 5)
			return;
		
		for (int i = 0;i < UserDataAccessor.currentUser.characterList.Count;i++)
		{
			CharacterInfo info = UserDataAccessor.currentUser.characterList[i];
			if (info.id == characterID)
				continue;
			if (!UserDataAccessor.currentUser.IsCharacterEnter(info.id))
			{
				if (!selectedList.Contains(info.id))
				{
					if (info.grade == 3 && !info.isLock)
					{
						OnSelectCharacter(info.id, false);
						if (selectedList.Count >= 5)
							return;
					}	
				}				
			}
		}
	}	

	/// <summary>
	/// Hides this screen and refreshes the character info panel for the same target, so it shows
	/// any promotion that happened.
	/// </summary>
	public void OnBtnClose()
	{
		gameObject.SetActive (false);
		characterInfoUI.SetCharacterInfo (characterID);
		characterInfoUI.imagePromotion.SetActive(false);
	}

	/// <summary>
	/// Shows the same help text that Initialize puts in textHelp, as a toast for two seconds.
	/// </summary>
	public void OnBtnHelp()
	{
		MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_22"), 2);
	}

	public void OnBtnHelpClose()
	{
		nodeHelp.gameObject.SetActive(false);
	}
}
