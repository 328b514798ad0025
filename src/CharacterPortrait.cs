/*
 * Drives one squad slot's portrait in the battle UI. Initialize fills it from the user's character
 * info and game-script data, and puts it in one of three states: an empty open slot, a locked slot
 * showing its stage requirement, or a filled character. Update counts down the active skill's
 * cooldown on the loaded CharacterInfo, redraws the cooldown fill, and fires the skill by itself
 * when the slot is on auto. Pointer handlers split a tap, which uses the skill, from a 0.5-second
 * hold, which opens a menu with info, change and auto buttons. Auto flags live in the user's
 * squadAuto array at slotIndex - 1; a toggle is set locally first and then replaced by the
 * server's reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterPortrait : MonoBehaviour
{
    public GameObject nodeEnable;
    public UnityEngine.UI.Image imageIcon;
    public UnityEngine.UI.Image imageGrade;
    public UnityEngine.UI.Text textName;
    public UnityEngine.UI.Image imageJob;
    public UnityEngine.UI.Image imageSkillIcon;
    public UnityEngine.UI.Image imageActiveCoolTime;
    public UnityEngine.UI.Button btnActiveSkill;
    public GameObject nodeEmpty;
    public GameObject nodeLock;
    public UnityEngine.UI.Text textOpenLimit;

    public UnityEngine.UI.Text textAuto;
    public UnityEngine.UI.Text textInfo;
    public UnityEngine.UI.Text textChange;

    /// <summary>
    /// job and iconImageName remember what is already shown, so Initialize reloads a sprite only
    /// when the value changes.
    /// </summary>
    EJob job = EJob.None;
    string iconImageName = string.Empty;

    /// <summary>
    /// slotIndex starts at 1, so every squadAuto access subtracts one.
    /// </summary>
    int slotIndex = 0;
    /// <summary>
    /// Zero means no character in the slot; Update returns at once in that case.
    /// </summary>
    uint characterID = 0;
    /// <summary>
    /// Set while ApplyCharacterSkill waits out the casting delay, so a second tap or the auto path
    /// can't start another use.
    /// </summary>
    bool useSkill = false;

    public Animator anim;
    public Spine.Unity.SkeletonAnimation skeletonAnim;

    public GameObject nodeMenu;
    /// <summary>
    /// Long-press tracking: OnPointerDown starts it, Update adds frame time, and OnDrag or
    /// OnPointerUp cancel it.
    /// </summary>
    bool press = false;
    float pressTime = 0f;
    public Spine.Unity.SkeletonAnimation animSquadIn;

    public GameObject nodeRaidLock;

    public void SquadIn()
    {
        // Every squad portrait goes back to the normal node first, so only this one ends up under
        // the effect node.
        for(int i = 0; i < MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits.Length; ++i)
        {
            MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[i].transform.SetParent(MonoSingleton<BattleManager>.Instance._battleUI.nodePortraitNormal.transform);
        }

        // The object is switched on before SetAnimation, and the animation runs once on track 0
        // without looping.
        if(false == animSquadIn.gameObject.activeSelf)
            animSquadIn.gameObject.SetActive(true);

        animSquadIn.state.SetAnimation(0, "animation", false);

        transform.SetParent(MonoSingleton<BattleManager>.Instance._battleUI.nodePortraitEffect.transform);
        // The return to the normal node is a fixed one-second wait in ResetParent, not tied to the
        // animation's length.
        StartCoroutine(ResetParent());
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.SquadIn);
    }

    IEnumerator ResetParent()
    {
        yield return new WaitForSeconds(1f);
        transform.SetParent(MonoSingleton<BattleManager>.Instance._battleUI.nodePortraitNormal.transform);
    }

    /// <summary>
    /// Only an empty slot shows the raid lock; a filled slot keeps it hidden, as Initialize leaves
    /// it.
    /// </summary>
    public void SetBossRaid(bool bossRaid_)
    {
        bossRaid = bossRaid_;
        if (characterID == 0)
        {
            if (bossRaid == true)
            {
                nodeRaidLock.gameObject.SetActive(true);
            }
            else
            {
                nodeRaidLock.gameObject.SetActive(false);
            }
        }
    }

    bool bossRaid = false;
    public void Initialize(uint characterID_, int slotIndex_)
    {
        // The three battle modes checked here all count as bossRaid and show the raid lock.
        if(MonoSingleton<BattleManager>.Instance.IsBossRaid())
        {
            bossRaid = true;
            nodeRaidLock.gameObject.SetActive(true);
        }
        else if(MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
        {
            bossRaid = true;
            nodeRaidLock.gameObject.SetActive(true);
        }
        else if(MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            bossRaid = true;
            nodeRaidLock.gameObject.SetActive(true);
        }
        else
        {
            bossRaid = false;
            nodeRaidLock.gameObject.SetActive(false);
        }

        slotIndex = slotIndex_;
        characterID = characterID_;
        useSkill = false;

        // Cleared so Update skips the cooldown logic until a character is loaded below.
        info = null;

        textOpenLimit.text = string.Empty;
        textName.text = string.Empty;

        textInfo.text = MonoSingleton<TextManager>.Instance.GetText("Ares_56");
        textChange.text = MonoSingleton<TextManager>.Instance.GetText("Ares_57");

        textAuto.gameObject.SetActive(false);

        if (0 == characterID)
        {
            // An empty slot drops its auto flag, so it no longer counts against the auto limit in
            // OnBtnAuto.
            UserDataAccessor.currentUser.squadAuto[slotIndex - 1] = false;
            textAuto.gameObject.SetActive(false);

            if(bossRaid == true)
            {
                nodeRaidLock.gameObject.SetActive(true);
            }
            else
            {
                nodeRaidLock.gameObject.SetActive(false);
            }

            if(true == IsOpenSlot())
            {
                // The texts are cleared only when the node changes state, not on every call.
                if (false == nodeEmpty.activeSelf)
                {
                    nodeEmpty.SetActive(true);
                    textOpenLimit.text = string.Empty;
                    textName.text = string.Empty;
                }

                if (true == nodeEnable.activeSelf)
                    nodeEnable.SetActive(false);

                if (true == nodeLock.activeSelf)
                    nodeLock.SetActive(false);
            }
            else
            {
                if (true == nodeEmpty.activeSelf)
                    nodeEmpty.SetActive(false);

                if (true == nodeEnable.activeSelf)
                    nodeEnable.SetActive(false);

                if (false == nodeLock.activeSelf)
                {
                    textName.text = string.Empty;

                    nodeLock.SetActive(true);
                }

                // The script value is parsed as a float and truncated, so "12.7" would show as 12.
                int slotLimit = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Slot" + slotIndex));
                textOpenLimit.text = slotLimit.ToString();
            }
        }
        else
        {
            nodeRaidLock.gameObject.SetActive(false);

            if (UserDataAccessor.currentUser.squadAuto[slotIndex - 1] == true)
            {
                textAuto.gameObject.SetActive(true);
            }
            else
            {
                textAuto.gameObject.SetActive(false);
            }

            if (true == nodeEmpty.activeSelf)
                nodeEmpty.SetActive(false);

            if (false == nodeEnable.activeSelf)
            {
                textOpenLimit.text = string.Empty;

                nodeEnable.SetActive(true);
            }

            if (true == nodeLock.activeSelf)
                nodeLock.SetActive(false);

            // Update lowers activeSkillTime on this same object, so the cooldown is kept on it and
            // not on the portrait.
            info = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
            CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(info.dbNum);
            // grade and skillDB start at -1, so the first load always sets their sprites.
            if (grade != (int)data.grade)
            {
                grade = (int)data.grade;
                imageGrade.sprite = ImageSupport.GetGradeSprite((int)data.grade);
            }

            if (job != data.job)
            {
                job = data.job;
                imageJob.sprite = ImageSupport.GetJobSprite(data.job);
            }

            if (false == iconImageName.Equals(data.iconImage))
            {
                iconImageName = data.iconImage;
                imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.iconImage);
            }

            // Regular battles show levelValue in white; the three raid-type modes below show
            // soulLevelValue in cyan. The colour is set in every branch because the component is
            // reused between slots.
            textName.text = ("LV." + info.levelValue + " " + data.name);


            if(MonoSingleton<BattleManager>.Instance.IsBossRaid())
            {
                textName.text = ("LV." + info.soulLevelValue + " " + data.name);
                textName.color = Color.cyan;
            }
            else if(MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
            {
                textName.text = ("LV." + info.soulLevelValue + " " + data.name);
                textName.color = Color.cyan;
            }
            else if(MonoSingleton<BattleManager>.Instance.IsBifSlave())
            {
                textName.text = ("LV." + info.soulLevelValue + " " + data.name);
                textName.color = Color.cyan;
                
            }
            else
            {
                textName.color = Color.white;
            }

            SKILL_DATA skill = MonoSingleton<DataManager>.Instance.GetSkillData(info.activeSkill);
            if (skillDB != skill.num)
            {
                imageSkillIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", skill.iconImage);
                skillDB = skill.num;
            }
        }

    }

    int skillDB = -1;
    public uint GetID()
    {
        return characterID;
    }

    int grade = -1;
    CharacterInfo info = null;
    public void Update()
    {
        // An empty slot has no press menu and no cooldown to track.
        if (0 == characterID)
            return;

        if(press)
        {
            pressTime += Time.deltaTime;
            // The hold opens the menu and clears press, so the later OnPointerUp neither fires the
            // skill nor closes the menu.
            if(pressTime >= 0.5f)
            {
                pressTime = 0f;

                nodeMenu.SetActive(true);
                press = false;
            }
        }
        // The press timer runs before this check, so a hold still works before a character is
        // loaded.
        if(info == null)
            return;
        if (info.activeSkillTime > 0f)
        {
            info.activeSkillTime -= Time.deltaTime;
            SKILL_DATA skill = MonoSingleton<DataManager>.Instance.GetSkillData(info.activeSkill);
            btnActiveSkill.interactable = false;
            // The fill is remaining time over full cooldown: 3 s left of a 10 s cooldown gives
            // 0.3.
            imageActiveCoolTime.fillAmount = info.activeSkillTime / skill.coolTime;
        }
        else
        {
            // Clamps the negative overshoot from the last frame's subtraction.
            info.activeSkillTime = 0f;
            btnActiveSkill.interactable = true;
            imageActiveCoolTime.fillAmount = 0f;

            // Auto
            if (UserDataAccessor.currentUser.squadAuto[slotIndex - 1])
            {
                // Auto mode tries again on every ready frame; OnBtnActiveSkill ignores the call
                // while useSkill is set.
                if(MonoSingleton<BattleManager>.Instance.IsCharacterSkillAvailable(info.id))
                {
                    OnBtnActiveSkill();
                }
            }
        }
    }

    bool IsOpenSlot()
    {
        // Slots up to StartSlot are open from the start. A higher slot opens once maxStageValue
        // reaches its Slot value: with StartSlot 3 and Slot4 at 20, slot 4 opens at stage 20.
        int startSlot = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StartSlot"));
        if (slotIndex <= startSlot)
            return true;

        int stageValue = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("Slot" + slotIndex));
        if ((int)UserDataAccessor.currentUser.maxStageValue < stageValue)
            return false;

        return true;
    }

    public void OnBtnSelectCharacter()
    {
        MonoSingleton<BattleManager>.Instance.ShowSelectCharacter(slotIndex);
    }

    public void OnBtnActiveSkill()
    {
        // BattleManager can refuse the use; only on success is the button locked and the delayed
        // apply started.
        if(false == useSkill && MonoSingleton<BattleManager>.Instance.UseCharacterSkill(characterID))
        {
            btnActiveSkill.interactable = false;
            imageActiveCoolTime.fillAmount = 1f;
            useSkill = true;
            StartCoroutine(ApplyCharacterSkill());

            MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.SkillUse);
        }
    }

    /// <summary>
    /// Plays the portrait's Animator state and turns on the Spine effect, which AnimationEnd turns
    /// off again.
    /// </summary>
    public void CharacterAttack()
    {
        anim.Play("CharacterPortrait");

        skeletonAnim.gameObject.SetActive(true);

        skeletonAnim.state.SetAnimation(0, "animation", false);
    }

    public void AnimationEnd()
    {
        skeletonAnim.gameObject.SetActive(false);
    }

    public IEnumerator ApplyCharacterSkill()
    {
        // The casting delay is read from game-script data each time, and BattleManager applies the
        // effect only after it.
        yield return new WaitForSeconds(float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("SkillCasting")));
        MonoSingleton<BattleManager>.Instance.ApplyCharacterSkill(characterID);
        useSkill = false;
    }

    public void OnDrag()
    {
        // A drag cancels the press, so releasing does neither a tap nor a hold.
        press = false;
    }

    public void OnPointerDown()
    {
        press = true;
        pressTime = 0f;
    }

    public void OnPointerUp()
    {
        // If press is still set, the pointer was released before the 0.5-second hold, so it counts
        // as a tap.
        if(true == press)
        {
            if(true == btnActiveSkill.interactable)
            {
                OnBtnActiveSkill();
            }
        }

        // A menu left open from an earlier hold is closed by this tap.
        if(true == press && nodeMenu.activeSelf == true)
        {
            nodeMenu.gameObject.SetActive(false);
        }

        press = false;
        pressTime = 0f;
    }

    public void OnBtnHideMenu()
    {
        nodeMenu.gameObject.SetActive(false);
    }

    public void OnBtnInfo()
    {
        nodeMenu.gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance.OnSelectCharacterIcon(characterID);
    }

    public void OnBtnChange()
    {
        nodeMenu.gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance.ShowSelectCharacter(slotIndex);
    }

    public void OnBtnAuto()
    {
        nodeMenu.gameObject.SetActive(false);

        // Counts auto slots other than this one, so turning this slot's own flag off or on is
        // judged against the others.
        int count = 0;
        for(int i = 0; i < UserDataAccessor.currentUser.squadAuto.Length; ++i)
        {
            if (UserDataAccessor.currentUser.squadAuto[i] == true)
            {
                if(slotIndex -1 != i)
                    ++count;
            }

        }

        int squadAutoCount = 0;
        if(UserDataAccessor.currentUser.vip == true)
        {
            // The base limit depends on VIP status, and a purchased buff is added on top.
            squadAutoCount = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoSkillVipNum"));
        }
        else
        {
            squadAutoCount = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("AutoSkillNum"));
        }
        Debug.Log("AutoCount1 : " + squadAutoCount);
        squadAutoCount += MonoSingleton<BattleManager>.Instance.GetPurchaseBuffValue("AutoSkill");
        Debug.Log("AutoCount2 : " + squadAutoCount);

        // With a limit of 2 and two other slots on auto, this slot can't be turned on. A slot that
        // is already on can always be turned off.
        if (count >= squadAutoCount && !UserDataAccessor.currentUser.squadAuto[slotIndex - 1])
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_107"), 2f);
        }
        else
        {
            // The flag flips locally before the request, and the reply then confirms or corrects
            // it.
            UserDataAccessor.currentUser.squadAuto[slotIndex - 1] = !UserDataAccessor.currentUser.squadAuto[slotIndex - 1];

            if (true == UserDataAccessor.currentUser.squadAuto[slotIndex - 1])
            {
                textAuto.gameObject.SetActive(true);
            }
            else
            {
                textAuto.gameObject.SetActive(false);
            }

            GameSparks.Api.Requests.LogEventRequest request = new GameSparks.Api.Requests.LogEventRequest();
            request.SetEventKey("character_auto");
            // The server gets the character id, not the slot, and answers with the whole squadAuto
            // array.
            request.SetEventAttribute("characterID", (long)info.id);
            request.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    string json = response.ScriptData.JSON;
                    ResponseCharacterAuto data = JsonUtility.FromJson<ResponseCharacterAuto>(json);

                    // Copies as many entries as the local array holds, so the reply's array must
                    // be at least that long.
                    for (int i = 0; i < UserDataAccessor.currentUser.squadAuto.Length; ++i)
                        UserDataAccessor.currentUser.squadAuto[i] = data.squadAuto[i];

                    if (UserDataAccessor.currentUser.squadAuto[slotIndex - 1])
                    {
                        textAuto.gameObject.SetActive(true);
                    }
                    else
                    {
                        textAuto.gameObject.SetActive(false);
                    }

                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");

                    // The server kept the old flag, so the local toggle is undone.
                    UserDataAccessor.currentUser.squadAuto[slotIndex - 1] = !UserDataAccessor.currentUser.squadAuto[slotIndex - 1];
                    textAuto.gameObject.SetActive(UserDataAccessor.currentUser.squadAuto[slotIndex - 1]);

                    Debug.Log(response.Errors.GetString("error"));
                    // With an "error" entry, each error entry goes to HandleErrorCode; otherwise
                    // the whole error JSON goes as one code.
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
    }
}
