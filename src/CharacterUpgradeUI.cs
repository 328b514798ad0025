/*
 * Runs the screen where one character is upgraded by sacrificing up to five others. Initialize
 * fills the material list from the current user's characters, leaving out the target, entered
 * characters and locked ones, and draws the before and after panels. OnSelectCharacter moves items
 * between that list and the five selected slots, and CalculateRate then recomputes the success
 * chance and the stone cost. OnBtnUpgrade, after a soul-transition confirmation popup when one is
 * needed, calls UpgradeProcess. UpgradeProcess checks the limits and the stones and sends a
 * "character_upgrade" GameSparks event. Its callback applies the returned data, removes the
 * sacrificed characters, plays the result animation and calls Initialize again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

public class CharacterUpgradeUI : MonoBehaviour
{
    public Text textUpgrade;

    public Image imagePrev;
    public Text textPrevLevel;
    public Text textPrevName;
    public Text textPrevUpgrade;
    public Image imagePrevGrade;

    public Image imageNext;
    public Text textNextLevel;
    public Text textNextName;
    public Text textNextUpgrade;
    public Image imageNextGrade;

    public Text textUpgradeRate;
    public Text textUpgradeItemCount;
    public Text textSelectedCount;

    public CharacterInfoUI characterInfoUI;

    public GameObject nodeCharacterList;
    public GameObject nodeHelp;

    public Button btnUpgrade;

    public Spine.Unity.SkeletonAnimation anim1;
    public Spine.Unity.SkeletonAnimation anim2;
    public Spine.Unity.SkeletonAnimation animResult;
    public Text textHelp;
    public GameObject nodeDisplay;
    public GameObject nodeSelected;

    /// <summary>
    /// Five fixed slots: slot i shows selectedList[i], and slots past selectedList.Count are reset
    /// to id 0. The cap of 5 in OnSelectCharacter keeps the selection within this array.
    /// </summary>
    public CharacterItem[] selectedCharacter = new CharacterItem[5];

    /// <summary>
    /// The character being upgraded. CalculateRate, GetUpgradeItemNeed and UpgradeProcess each look
    /// up its info again from this id rather than caching it.
    /// </summary>
    private uint characterID = 0;
    /// <summary>
    /// Material items kept across Initialize calls. A selected item is hidden rather than
    /// destroyed, so deselecting it only has to reactivate it.
    /// </summary>
    private List<CharacterItem> characterList = new List<CharacterItem>();
    /// <summary>
    /// Selected ids in the order they were picked. This order decides which slot shows which id,
    /// and it is the array serialized into the upgrade request.
    /// </summary>
    private List<uint> selectedList = new List<uint>();
    /// <summary>
    /// Set by AnimationStart and read by HideCoroutine.
    /// </summary>
    private bool animation = false;
    /// <summary>
    /// True from sending the upgrade event until its response arrives; UpgradeProcess returns early
    /// while it is set, so only one request is in flight.
    /// </summary>
    private bool request = false;

    public void Initialize(uint characterID_)
    {
        characterID = characterID_;

        textUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_17");

        selectedList.Clear();
        // Snapshots the ids of items built by an earlier Initialize. A match in the loop below
        // zeroes the entry so no duplicate item is created. An entry still nonzero afterwards
        // belongs to an existing item whose character was not in the user's list this time.
        uint[] activeList = new uint[characterList.Count];
        for (int i = 0; i < characterList.Count; ++i)
        {
            activeList[i] = characterList[i].GetID();
        }

        // selectedList was just emptied, so every slot goes back to id 0 under nodeSelected.
        for (int i = 0; i < selectedCharacter.Length; ++i)
        {
            selectedCharacter[i].Initialize(0, OnSelectCharacter);
            selectedCharacter[i].transform.SetParent(nodeSelected.transform);
        }

        for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; ++i)
        {
            CharacterInfo character = UserDataAccessor.currentUser.characterList[i];

            bool added = false;
            for (int j = 0; j < activeList.Length; ++j)
            {
                if (activeList[j] == character.id)
                {
                    activeList[j] = 0;
                    added = true;
                    break;
                }
            }

            if (added == false)
            {
                // Only characters with no existing item reach here. The target, characters for
                // which IsCharacterEnter is true, and locked characters get no item.
                if (character.id == characterID)
                    continue;

                if (UserDataAccessor.currentUser.IsCharacterEnter(character.id) ||
                    character.isLock)
                    continue;

                var item = CharacterItem.Create(character.id, OnSelectCharacter);
                characterList.Add(item);
                item.transform.SetParent(nodeCharacterList.transform);
                item.transform.localScale = Vector3.one * 0.9f;
                item.transform.localPosition = Vector3.zero;
            }
        }

        // Walks backwards so RemoveAt never shifts an item not yet visited. It first reactivates
        // items hidden by an earlier selection. It then destroys items whose character has
        // vanished, is now entered or locked, or is the current target, for example the one that
        // was a material before this character became the target.
        for (int i = characterList.Count - 1; i >= 0; --i)
        {
            if (characterList[i].gameObject.activeSelf == false)
                characterList[i].gameObject.SetActive(true);

            // Items created above were appended past the snapshot's length, so the bounds check
            // skips the vanished-character test for them.
            if (activeList.Length > i && activeList[i] != 0 && UserDataAccessor.currentUser.GetCharacterInfo(characterList[i].GetID()) == null)
            {
                Destroy(characterList[i].gameObject);
                characterList.RemoveAt(i);
            }
            else if (UserDataAccessor.currentUser.IsCharacterEnter(characterList[i].GetID()) ||
                UserDataAccessor.currentUser.GetCharacterInfo(characterList[i].GetID()).isLock)
            {
                Destroy(characterList[i].gameObject);
                characterList.RemoveAt(i);
            }
            else if (characterList[i].GetID() == characterID)
            {
                Destroy(characterList[i].gameObject);
                characterList.RemoveAt(i);
            }
        }

        Sort();

        var selectCharacterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
        var selectCharacterData = MonoSingleton<DataManager>.Instance.GetCharacterData(selectCharacterInfo.dbNum);

        imagePrev.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", selectCharacterData.iconImage);
        imageNext.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", selectCharacterData.iconImage);
        imagePrevGrade.sprite = ImageSupport.GetGradeSprite((int)selectCharacterData.grade);
        imageNextGrade.sprite = ImageSupport.GetGradeSprite((int)selectCharacterData.grade);

        textPrevLevel.text = selectCharacterInfo.levelValue.ToString();
        // Shows the upgrade as a suffix: with upgrade 2 the left name reads "name+2" and the right
        // one "name+3". Both sides show the same level.
        textPrevName.text = selectCharacterData.name + "+" + selectCharacterInfo.upgrade;
        textPrevUpgrade.text = selectCharacterInfo.upgrade.ToString();

        textNextLevel.text = selectCharacterInfo.levelValue.ToString();
        textNextName.text = selectCharacterData.name + "+" + (selectCharacterInfo.upgrade + 1);
        textNextUpgrade.text = (selectCharacterInfo.upgrade + 1).ToString();

        textHelp.text = MonoSingleton<TextManager>.Instance.GetText("Ares_21");

        if (selectCharacterData.attackType == EAttackType.AD)
        {
            textPrevName.color = Defines.COLOR_AD;
            textNextName.color = Defines.COLOR_AD;
        }
        else
        {
            textPrevName.color = Defines.COLOR_MD;
            textNextName.color = Defines.COLOR_MD;
        }

        // Enables the button only below the cap. Grades up to 5 cap at upgrade 5, and grade 6 caps
        // at the "6MaxKnightUp" script value, parsed as a float and truncated. At the cap the
        // button's interactable state is left as it was; UpgradeProcess repeats both checks and
        // shows a toast.
        if (selectCharacterInfo.grade <= 5 && selectCharacterInfo.upgrade == 5)
        {
        }
        else if (selectCharacterInfo.grade == 6 && selectCharacterInfo.upgrade == (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("6MaxKnightUp")))
        {
        }
        else
        {
            btnUpgrade.interactable = true;
        }

        // Stops coroutines from an earlier opening. The result coroutines set their animations
        // going before their first yield, so a re-Initialize after an upgrade leaves them playing.
        StopAllCoroutines();
        StartCoroutine(HideCoroutine());

        // Refreshes the rate, the stone cost and the "0/5" count for the now empty selection.
        CalculateRate();
    }

    /// <summary>
    /// Waits two seconds; the flag check after the wait ends the coroutine either way.
    /// </summary>
    private IEnumerator HideCoroutine()
    {
        yield return new WaitForSeconds(2.0f);

        if (animation == true)
            yield break;
    }

    /// <summary>
    /// Reorders only the children under the list node: each item is made the last sibling in
    /// descending grade order, so the layout shows the highest grades first. OrderByDescending is
    /// stable, so equal grades keep their list order. characterList itself is not reordered. Any
    /// scale other than exactly one is set to 0.9, and the local position is reset to zero.
    /// </summary>
    public void Sort()
    {
        var result = characterList.OrderByDescending(item => item.GetGrade());
        var list = result.ToList();
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].transform.SetAsLastSibling();

            if (list[i].transform.localScale.Equals(Vector3.one) == false)
                list[i].transform.localScale = Vector3.one * 0.9f;

            if (list[i].transform.localPosition.Equals(Vector3.zero) == false)
                list[i].transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Runs every frame so each item's UpdateUI runs and the stone text tracks the inventory even
    /// between selections. The color is written only when it differs from the current one.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < characterList.Count; ++i)
        {
            characterList[i].UpdateUI();
        }

        // Shows need then owned: three selected at a price of 200 with 500 stones reads "600/500",
        // and the branch below turns it red.
        textUpgradeItemCount.text = GetUpgradeItemNeed() + "/" + GetUpgradeItemCount();

        if (GetUpgradeItemCount() < GetUpgradeItemNeed())
        {
            if (textUpgradeItemCount.color.Equals(Color.red) == false)
                textUpgradeItemCount.color = Color.red;
        }
        else
        {
            if (textUpgradeItemCount.color.Equals(Color.white) == false)
                textUpgradeItemCount.color = Color.white;
        }
    }

    /// <summary>
    /// Toggles id in the selection. Both list items and slot items report clicks here. On removal
    /// all five slots are cleared and refilled from selectedList, so later picks shift left: with
    /// [7, 9, 12], clicking 9 leaves slots showing 7 and 12. The list item is then shown again. A
    /// new pick is ignored once five are selected. Otherwise it hides its list item and refills the
    /// slots. The slot holding the new id plays ShowEffect under nodeDisplay and is then returned
    /// to nodeSelected.
    /// </summary>
    public void OnSelectCharacter(uint id, bool showToast = true)
    {
        if (selectedList.Contains(id))
        {
            selectedList.Remove(id);

            for (int i = 0; i < selectedCharacter.Length; ++i)
            {
                selectedCharacter[i].Initialize(0, OnSelectCharacter);
            }

            for (int i = 0; i < selectedList.Count; ++i)
            {
                selectedCharacter[i].Initialize(selectedList[i], OnSelectCharacter);
            }

            for (int i = 0; i < characterList.Count; ++i)
            {
                if (characterList[i].GetID() == id)
                {
                    characterList[i].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if(selectedList.Count >= 5)
            {
            }
            else
            {
                selectedList.Add(id);

                for (int i = 0; i < characterList.Count; ++i)
                {
                    if (characterList[i].GetID() == id)
                    {
                        characterList[i].gameObject.SetActive(false);
                    }
                }

                for (int i = 0; i < selectedCharacter.Length; ++i)
                {
                    selectedCharacter[i].Initialize(0, OnSelectCharacter);
                    selectedCharacter[i].transform.SetParent(nodeSelected.transform);
                }

                for (int i = 0; i < selectedList.Count; ++i)
                {
                    selectedCharacter[i].Initialize(selectedList[i], OnSelectCharacter);

                    if (selectedCharacter[i].GetID() == id)
                    {
                        selectedCharacter[i].ShowEffect(nodeDisplay.transform);
                        selectedCharacter[i].ResetParent(nodeSelected.transform);
                    }
                }
            }
        }

        CalculateRate();
    }

    /// <summary>
    /// Returns the success chance in percent and refreshes the rate, stone and count texts. Each
    /// sacrifice of the target's grade or higher adds 100. A lower-grade sacrifice adds the
    /// "KnightUpChanceN" script value, where N is the grade gap. The total then loses the
    /// "KnightUpChanceDown" value once per upgrade the target already has and is clamped to 0..100.
    /// For example, if KnightUpChance2 were 30 and KnightUpChanceDown 10, a grade-5 target at
    /// upgrade 2 sacrificing one grade-5 and one grade-3 character gets 100 + 30 - 20 = 110, shown
    /// as 100%.
    /// </summary>
    public int CalculateRate()
    {
        int rate = 0;

        CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
        for (int i = 0; i < selectedList.Count; ++i)
        {
            CharacterInfo selectedCharacterInfo = UserDataAccessor.currentUser.GetCharacterInfo(selectedList[i]);

            if (selectedCharacterInfo.grade >= characterInfo.grade)
            {
                rate += 100;
            }
            else
            {
                // Here the sacrifice is of a lower grade, so the gap is positive. A gap above 5
                // matches no case and adds nothing.
                switch (characterInfo.grade - selectedCharacterInfo.grade)
                {
                    case 0: rate += (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChance0")); break;
                    case 1: rate += (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChance1")); break;
                    case 2: rate += (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChance2")); break;
                    case 3: rate += (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChance3")); break;
                    case 4: rate += (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChance4")); break;
                    case 5: rate += (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChance5")); break;
                }
            }
        }

        rate -= characterInfo.upgrade * (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpChanceDown"));

        rate = Mathf.Max(Mathf.Min(100, rate), 0);

        textUpgradeRate.text = MonoSingleton<TextManager>.Instance.GetText("Ares_98") + " " + rate + "%";

        // Same stone text as in Update, but the colors are assigned without comparing first.
        textUpgradeItemCount.text = GetUpgradeItemNeed() + "/" + GetUpgradeItemCount();

        if (GetUpgradeItemCount() < GetUpgradeItemNeed())
        {
            textUpgradeItemCount.color = Color.red;
        }
        else
        {
            textUpgradeItemCount.color = Color.white;
        }

        textSelectedCount.text = selectedList.Count + "/" + 5;

        return rate;
    }

    /// <summary>
    /// Returns how many "UpStone" items the user holds, or 0 when the user has none.
    /// </summary>
    public int GetUpgradeItemCount()
    {
        ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData("UpStone");
        Item currentItem = UserDataAccessor.currentUser.GetItem(itemData.num);
        if (currentItem != null)
        {
            return currentItem.count;
        }

        return 0;
    }

    /// <summary>
    /// Reads a per-sacrifice price from a key built from the target's grade; grade 4 reads
    /// "4KnightUpPrice". The result is that price times selectedList.Count, so it is 0 with nothing
    /// selected.
    /// </summary>
    public int GetUpgradeItemNeed()
    {
        CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

        int price = (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData(characterInfo.grade + "KnightUpPrice"));
        float mult = System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("KnightUpPriceMult"));

        return price * selectedList.Count;
    }

    /// <summary>
    /// If any selected character has a soulLevelValue above 1, this opens the soul transition popup
    /// with UpgradeProcess as its callback instead of upgrading at once. Otherwise it upgrades
    /// directly.
    /// </summary>
    public void OnBtnUpgrade()
    {
        bool soulTransition = false;
        for (int i = selectedList.Count - 1; i >= 0; --i)
        {
            CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(selectedList[i]);
            if (characterInfo.soulLevelValue > 1)
            {
                soulTransition = true;
            }
        }

        if (soulTransition == true)
        {
            characterInfoUI.popupSoulTransition.SetPopup(UpgradeProcess);
            return;
        }

        UpgradeProcess();
    }
    
    /// <summary>
    /// Checks run in this order: an empty selection returns silently, too few stones shows
    /// "Ares_168", and a capped target shows "Ares_172" or "Ares_174". Only after these does the
    /// pending-request flag block a second send.
    /// </summary>
    public void UpgradeProcess()
    {
        if (selectedList.Count <= 0)
            return;

        if (GetUpgradeItemCount() < GetUpgradeItemNeed())
        {
             MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_168"), 2.0f);
            return;
        }

        CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
        if (info.grade <= 5 && info.upgrade == 5)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_172"), 2.0f);
            return;
        }
        if (info.grade == 6 && info.upgrade == (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("6MaxKnightUp")))
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_174"), 2.0f);
            return;
        }



        ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData("UpStone");
        Item currentItem = UserDataAccessor.currentUser.GetItem(itemData.num);

        if (currentItem != null && currentItem.count >= GetUpgradeItemNeed())
        {
        }
        else
        {
            return;
        }

        // Higher of soul level and level before the upgrade, compared after the response to find
        // passive skills that unlocked.
        int prevLevel = Mathf.Max(info.soulLevelValue, info.levelValue);

        if (request == true)
            return;

        request = true;

        // JsonFx writes the ids as a JSON array, such as [7,12]. It is sent as the characterList
        // attribute next to the target's characterID.
        string json = JsonWriter.Serialize(selectedList.ToArray());

        // The indicator is hidden again on both paths, since the line after the if/else in the
        // callback runs whether or not the response has errors.
        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
          var eventRequest = new GameSparks.Api.Requests.LogEventRequest();
		  eventRequest.SetEventKey("character_upgrade")
		  .SetEventAttribute("characterID", (long) info.id)
		  .SetEventAttribute("characterList", json);
		  eventRequest.Send((response) => {
			if (!response.HasErrors) {
                // Cleared first, so the Initialize call at the end of this branch leaves the
                // screen ready for another upgrade.
                this.request = false;

                string jsonStr = response.ScriptData.JSON;
                // The ResponseCharacterUpgrade payload replaces the user's inventory and equipment
                // list wholesale. Each piece of equipment is then Load()ed.
                var result = JsonUtility.FromJson<ResponseCharacterUpgrade>(jsonStr);

                UserDataAccessor.currentUser.inventory = result.inventory;
                UserDataAccessor.currentUser.equipmentList = result.equipmentList;
                for (int i = 0; i < UserDataAccessor.currentUser.equipmentList.Count; ++i)
                {
                    UserDataAccessor.currentUser.equipmentList[i].Load();
                }
                
                for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; ++i)
                {
                    if (UserDataAccessor.currentUser.characterList[i].id == info.id)
                    {
                        // CopyValue updates the stored CharacterInfo in place, so other holders of
                        // that object see the new values. info is repointed at it for the checks
                        // below.
                        UserDataAccessor.currentUser.characterList[i].CopyValue(result.characterInfo);
                        UserDataAccessor.currentUser.characterList[i].Load();
                        info = UserDataAccessor.currentUser.characterList[i];
                        break;
                    }
                }

                // For each nonzero passive skill, the unlock level comes from "P_Skill{i+1}Lv",
                // and a popup opens only if this upgrade crossed it. Going from 29 to 31 across an
                // unlock level of 30 opens one; starting at 31 does not.
                var knightData = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
                for (int i = 0; i < knightData.passiveSkill.Length; ++i)
                {
                    int currentLevel = Mathf.Max(info.soulLevelValue, info.levelValue);
                    if (knightData.passiveSkill[i] > 0)
                    {
                        int unlockLevel = (int)System.Single.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("P_Skill" + (i + 1) + "Lv"));
                        if (prevLevel < unlockLevel && currentLevel >= unlockLevel)
                        {
                            MonoSingleton<BattleManager>.Instance._battleUI.popupKnightPassiveOpen.SetPopup(info, knightData.passiveSkill[i]);
                        }
                    }
                }


                // Sacrificed characters are removed from the user data whether the upgrade
                // succeeded or failed. The Initialize call below clears selectedList and rebuilds
                // the list from the updated data.
                for (int i = selectedList.Count - 1; i >= 0; --i)
                {
                    var characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(selectedList[i]);
                    UserDataAccessor.currentUser.RemoveCharacter(characterInfo);
                }

                if (result.success == true)
                {
                    // On success it plays the sound, refreshes the battle UI's list for the
                    // target, and plays the "succes" result animation with the two overlay
                    // animations. On failure it plays "fail" with the fail sound.
                    MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.GatchaResult);
                    MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList(info.id);

                    animResult.gameObject.SetActive(true);
                    StartCoroutine(AnimationSuccessStart());

                    StartCoroutine(AnimationStart());
                }
                else
                {
                    animResult.gameObject.SetActive(true);
                    StartCoroutine(AnimationFailStart());
                    MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Fail);
                }
                
                MonoSingleton<BattleManager>.Instance.RefreshCharacterList();
                MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList(characterID);
                Singleton<GameConfigManager>.Instance.SaveCharacterSlot(false);

                Initialize(characterID);

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            } else {
				Debug.Log("Error Saving Player Data...");
                 Debug.Log(response.Errors.GetString("error"));
                    request = false;
                    
                     // If the "error" entry is non-empty, every error entry is logged and its
                     // value passed to HandleErrorCode. Otherwise the whole errors JSON is passed
                     // instead.
                     if( response.Errors.GetString("error") != string.Empty )
					{
                         foreach ( var res in response.Errors.BaseData )
                        {
                            Debug.Log(string.Format( "{0} : {1}", res.Key, res.Value ));
                            if( res.Key == "error" )
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(res.Value.ToString());
                            }
                            else
                            {
                                 MonoSingleton<RequestManager>.Instance.HandleErrorCode(res.Value.ToString());
                            }
                        }    
                    }
                    else
                    {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode( response.Errors.JSON );
                    }
			}
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
		});
    }

    /// <summary>
    /// Starts the named animation once on track 0 and yields one frame. The name must match the
    /// skeleton's data.
    /// </summary>
    private IEnumerator AnimationSuccessStart()
    {
        animResult.state.SetAnimation(0, "succes", false);
        yield return null;
    }

    private IEnumerator AnimationFailStart()
    {
        animResult.state.SetAnimation(0, "fail", false);
        yield return null;
    }

    /// <summary>
    /// Marks the animation as running, activates both overlay skeletons and plays their "animation"
    /// clip once.
    /// </summary>
    private IEnumerator AnimationStart()
    {
        animation = true;

        anim1.gameObject.SetActive(true);
        anim2.gameObject.SetActive(true);
        anim1.state.SetAnimation(0, "animation", false);
        anim2.state.SetAnimation(0, "animation", false);

        yield return null;
    }
    
    /// <summary>
    /// Hides this screen and redraws characterInfoUI for the same target, with its upgrade image
    /// turned off.
    /// </summary>
    public void OnBtnCancel()
    {
        this.gameObject.SetActive(false);
        characterInfoUI.SetCharacterInfo(characterID);
        characterInfoUI.imageUpgrade.SetActive(false);
    }
    
    public void OnBtnHelp()
    {
        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_21"), 2.0f);
    }

    public void OnBtnHelpCancel()
    {
        nodeHelp.gameObject.SetActive(false);
    }
}
