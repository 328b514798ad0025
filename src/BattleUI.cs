/*
 * Runs the battle screen's interface. It fills in labels, tab panels and the hero list when a
 * battle starts. It turns damage, heal, drop and feather events into pooled floating models and
 * counters, and it switches bottom tabs and popups when buttons are clicked. Most branches depend
 * on the BattleManager mode checks (boss raid, forgotten dungeon, bif slave or normal stage),
 * which decide which buttons and lists are shown and whether a hit feeds the raid damage ranking.
 * Player state is read from and written to UserDataAccessor.currentUser, and squad placement goes
 * either through a server event (OnSquadAdd) or straight into the local squad arrays
 * (OnSquadInsert).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Resources;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Responses;

public class BattleUI : MonoBehaviour {
    public PopupBattleNoti notiPopup;
    public GameObject popupUpdate;
    public GameObject popupServerCheck;
    public ShopRewardPopup popupPremium;
    public StageInfoUI _stageInfoUI;
    public NextWaveUI _nextWaveUI;
    public GameObject _nodeHero;
    public PopupToMain _popupToMain;
    public LoadingUI _nodeLoading;
    public GameObject _nodeWave;
    public PopupDead _popupDead;
    public GameObject _nodeDropItem;
    public DropInfoUI _dropInfoUI;
    public GameObject nodePortraitEffect;
    public GameObject nodePortraitNormal;
    public SummaryUI _summaryUI;
    public GameObject _nodeCharacterList;
    public GameObject _nodeGachaList;
    public GameObject _nodeCharacterListContent;
    public GameObject _nodeGachaListContent;
    public GameObject _nodeEnemy;
    public MonsterUI _monsterUI;
    public GameObject _nodeDamage;
    public GameObject _nodeGold;
    public GameObject _nodeTap;
    public GameObject _nodeAD;
    public GameObject _nodeMD;
    public GageUI _characterHPGage;
    public GameObject nodeStun;
    public GameObject nodeIce;
    public GameObject nodeFire;
    public GageUI _characterSPGage;
    public GageUI _autoTapGage;
    public GameObject nodeSkillDescription;
    /// <summary>
    /// Created on the first call to ShowSkillDescription or ShowMonsterSkillDescription and reused
    /// afterwards, so hero and monster skill descriptions share a single panel instance.
    /// </summary>
    private SkillDescriptionUI skillDescriptionUI;
    public PassiveSkillUI passiveSkillUI;
    public Button btnRebirth;
    public CharacterInfoUI characterInfoUI;
    public GameObject nodeRebirthBtn;
    public GameObject nodeGiveUpBtn;
    public RebirthUI rebirthUI;
    public GameObject nodeFeather;
    public Text textFeather;
    public SkillBGEffectUI nodeSkillEffectBG;
    public ToastUI toast;
    public GameObject nodeEffect;
    public GameObject nodeRaidCharacterList;
    public GameObject nodeRaidCharacterListContent;
    public RaidTapItem tapItem;
    public RaidUI _raidUI;
    public GameObject nodeChallenge;
    public GameObject nodeRelic;
    public ShopUI _shopUI;
    /// <summary>
    /// MakeGoldBox picks one of these two rects at random and places a box at a random point inside
    /// its sizeDelta; RemoveGoldBox destroys all children of both.
    /// </summary>
    public GameObject nodeGoldBox1; // 바텀
    public GameObject nodeGoldBox2; // 탑
    public UnityEngine.UI.Image imageBG;
    public GatchaResultUI gatchaResultUI;
    public OptionUI optionUI;
    public PlayModeUI playModeUI;
    public StoryUI storyUI;
    public PopupGatchaConfirm gatchaConfirmPopup;
    public PopupRaidResult raidResultPopup;
    public PopupForgottenDungeonResult forgottenDungeonResultPopup;

    public SpreadScroll characterScrollSpread;

    public Text textCharacterList;
    public Text textGatchaList;
    public Text textRelic;
    public Text textChallenge;
    public Text textShop;
    public Text textRebirth;
    public Text textGiveUp;

    public GameObject imageKnight;
    public GameObject imageGatcha;
    public GameObject imageChallenge;
    public GameObject imageRelic;
    public GameObject imageShop;

    public SkeletonAnimation animKnight;
    public SkeletonAnimation animGatcha;
    public SkeletonAnimation animChallenge;
    public SkeletonAnimation animRelic;
    public SkeletonAnimation animShop;

    public SkeletonAnimation animDamageAD;
    public SkeletonAnimation animDamageMD;
    public SkeletonAnimation animDamageTap;
    public SkeletonAnimation animDamageSkill;
    public SkeletonAnimation animSkillDescription;

    public SkeletonAnimation animSquadDoor;

    public GameObject nodeDropNormal;
    public GameObject nodeDropElite;
    public GameObject nodeDropUpgrade;
    public GameObject nodeDropPromotion;
    public GameObject nodeDrop;

    public Text textDropElite;
    public Text textDropUpgrade;
    public Text textDropPromotion;
    public Text textDropNormal;
    
    public DropUI dropUI;

    public PopupPassiveOpen popupPassiveOpen;
    public PopupKnightPassiveOpen popupKnightPassiveOpen;

    public ScreenChangeUI screenChangeUI;
    public StageSceneUI stageSceneUI;
    public AchievementUI achievementUI;
    public UnityEngine.UI.Image imageAchievementNotice;
    public RewardReceivePopup rewardReceivePopup;
    public ForgottenDungeonUI forgottenDungeonUI;
    public RelicUI relicUI;

    public GameObject indicator;
    public GameObject nodeForgottenLimit;
    public BifAriaUI bifAriaUI;
    public PopupBifAriaResult bifResultPopup;
    public PopupFindBifSlave bifFindPopup;

    public SquadUI _suqadUI;

    /// <summary>
    /// Slot numbers are 1-based: OnSquadAdd reads squad[selectedSlotIndex - 1] and
    /// portraits[selectedSlotIndex - 1], so slot 1 maps to array index 0.
    /// </summary>
    public int selectedSlotIndex;
    /// <summary>
    /// Character id picked in ShowSelectCharacterEnter; OnSquadInsert later writes it into the slot
    /// index it is given.
    /// </summary>
    public uint selectedID;

    /// <summary>
    /// Set by OnBtnTapDown and consumed by OnBtnTap, so a tap counts only when the press also began
    /// on the button; Initialize clears it so a press left over from an earlier battle does not
    /// fire.
    /// </summary>
    private bool tapDown = false;
    public Text textAutoTest;
    public Text text2x;

    private bool testauto = false;
    private int test2x = 1;

    public GameObject nodeEmptySquad;
    public Text textSquadEmpty;
    public TutorialManager tutorialManager;
    public ChatUI chatUI;

    /// <summary>
    /// Holds one item per owned character. InitializeCharacterList keeps it matched to
    /// currentUser.characterList, and SortCharacterList sets its child order under
    /// _nodeCharacterListContent.
    /// </summary>
    private List<CharacterListItem> _characterList = new List<CharacterListItem>();
    /// <summary>
    /// InitializeRaidCharacterList rebuilds this list from scratch for the raid-style modes, adding
    /// only characters for which IsCharacterEnter is true. UpdateRaidDamage adds damage to these
    /// rows and reorders them after each hit.
    /// </summary>
    private List<RaidCharacterListItem> _raidCharacterList = new List<RaidCharacterListItem>();

    public List<GameObject> _nodeDropItemPos = new List<GameObject>();

    private int dropIndex = 0;

    /// <summary>
    /// Collects gold and items from DropItem and exp from GainExp; AcquireReward calls
    /// StageReward.AcquireReward on this one shared instance.
    /// </summary>
    private StageReward _stageReward = new StageReward();

    /// <summary>
    /// Initialize deactivates every entry so no skill animation is visible when a battle starts.
    /// </summary>
    public List<SkeletonAnimation> animSkill = new List<SkeletonAnimation>();

    // Use this for initialization
    public void Initialize()
    {
        // The coroutine runs up to its first yield and then pauses, so its tab-image and Spine
        // setup happens on the next frame, after the rest of this method.
        StartCoroutine(InitSkeleton());

        tapDown = false;

        // The count is formatted with "0", which rounds to a whole number, and is shown over the
        // cap from BattleManager; e.g. 12.7 feathers with a cap of 100 gives "13/100".
        textFeather.text = UserDataAccessor.currentUser.feather.ToString("0") + "/" + MonoSingleton<BattleManager>.Instance.GetMaxFeather();

        // option
        optionUI.Initialize();

        _stageInfoUI.gameObject.SetActive(true);
        _stageInfoUI.SetStage((int)UserDataAccessor.currentUser.currentStageValue, UserDataAccessor.currentUser.currentWave);

        btnRebirth.interactable = true;

        _suqadUI.Initialize();

        passiveSkillUI.Initialize();

        // The list items must match the user's characters before UpdateUI and the sort inside
        // InitializeCharacterList read them.
        InitializeCharacterList();

        UpdateUI(0.0f);

        imageAchievementNotice.gameObject.SetActive(false);

        textCharacterList.text = MonoSingleton<TextManager>.Instance.GetText("Ares_3");
        textGatchaList.text = MonoSingleton<TextManager>.Instance.GetText("Ares_4");
        textRelic.text = MonoSingleton<TextManager>.Instance.GetText("Ares_5");
        textChallenge.text = MonoSingleton<TextManager>.Instance.GetText("Ares_6");
        textShop.text = MonoSingleton<TextManager>.Instance.GetText("Ares_7");
        textRebirth.text = MonoSingleton<TextManager>.Instance.GetText("Ares_87");
        textGiveUp.text = MonoSingleton<TextManager>.Instance.GetText("Ares_92");
        textSquadEmpty.text = MonoSingleton<TextManager>.Instance.GetText("Ares_120");

        nodeDropElite.SetActive(false);
        nodeDropNormal.SetActive(false);
        nodeDropPromotion.SetActive(false);
        nodeDropUpgrade.SetActive(false);

        // All three special modes swap the rebirth button for the give-up button; only a normal
        // stage shows rebirth. NextWave and the Start* methods repeat this choice later.
        if(MonoSingleton<BattleManager>.Instance.IsBossRaid())
        {
            nodeRebirthBtn.gameObject.SetActive(false);
            nodeGiveUpBtn.gameObject.SetActive(true);
        }
        else if(MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
        {
            nodeRebirthBtn.gameObject.SetActive(false);
            nodeGiveUpBtn.gameObject.SetActive(true);
        }
        else if(MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            nodeRebirthBtn.gameObject.SetActive(false);
            nodeGiveUpBtn.gameObject.SetActive(true);
        }
        else
        {
            nodeRebirthBtn.gameObject.SetActive(true);
            nodeGiveUpBtn.gameObject.SetActive(false);
        }

        // Skill animations start hidden each time the screen is initialised, whatever state the
        // previous battle left them in.
        for(int i = 0; i < animSkill.Count; i++)
        {
            animSkill[i].gameObject.SetActive(false);
        }

        // Both calls set notice nodes from current data: the achievement badge, and the
        // forgotten-dungeon lock that depends on the user's best stage.
        CheckAchievement();
        CheckForgottenDungeonLimit();
    }

    public IEnumerator InitSkeleton()
    {
        // Waits one frame. By then Initialize has returned, so the tab setup below runs after the
        // labels and lists are in place.
        yield return null;

        imageKnight.SetActive(true);
        imageGatcha.SetActive(false);
        imageChallenge.SetActive(false);
        imageRelic.SetActive(false);
        imageShop.SetActive(false);

        animKnight.state.Complete += delegate (Spine.TrackEntry state) {
        };
        animGatcha.state.Complete += delegate (Spine.TrackEntry state) {
        };
        animChallenge.state.Complete += delegate (Spine.TrackEntry state) {
        };
        animRelic.state.Complete += delegate (Spine.TrackEntry state) {
        };
        animShop.state.Complete += delegate (Spine.TrackEntry state) {
        };

        // All five tab animations start hidden; each OnBtn tab handler activates its own animation
        // and starts its looping "animation" track on track 0.
        animKnight.gameObject.SetActive(false);
        animGatcha.gameObject.SetActive(false);
        animChallenge.gameObject.SetActive(false);
        animRelic.gameObject.SetActive(false);
        animShop.gameObject.SetActive(false);
    }

    // 캐릭터 리스트를 초기화한다.
    public void InitializeCharacterList()
    {
        // Snapshot of the ids already shown, in the same order as _characterList. A slot is set to
        // 0 when the user still owns that id, so 0 acts as the "matched" marker and any non-zero
        // slot left over points at an item with no matching character.
        uint[] arrInitialHave = new uint[_characterList.Count];

        for(int i = 0; i < _characterList.Count; i++)
        {
            arrInitialHave[i] = _characterList[i].GetInfo().id;
        }

        // Example: items shown for ids 5 and 7, and the user now owns 7 and 9. The snapshot
        // becomes [5, 0], a new item for 9 is appended, and the removal pass below destroys the
        // item for 5.
        for(int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
        {
            CharacterInfo info = UserDataAccessor.currentUser.characterList[i];
            bool isNew = true;

            for(int j = 0; j < arrInitialHave.Length; j++)
            {
                if(arrInitialHave[j] == info.id)
                {
                    arrInitialHave[j] = 0;
                    isNew = false;
                    break;
                }
            }

            // New items go under the list content with zero local position and unit scale; their
            // final place is set by SortCharacterList at the end.
            if(isNew)
            {
                CharacterListItem item = CharacterListItem.Create(info.id);
                item.transform.SetParent(_nodeCharacterListContent.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                _characterList.Add(item);
            }
        }

        // Walks backwards so that RemoveAt does not shift indices still to be checked. Items
        // appended above lie past the snapshot length and are never removed here. An older item is
        // removed only if its slot is unmatched and a user lookup of its id also returns null.
        for(int i = _characterList.Count - 1; i >= 0; i--)
        {
            if(arrInitialHave.Length > i &&
                arrInitialHave[i] != 0 &&
                UserDataAccessor.currentUser.GetCharacterInfo(_characterList[i].GetInfo().id) == null)
            {
                GameObject.Destroy(_characterList[i].gameObject);
                _characterList.RemoveAt(i);
            }
        }

        SortCharacterList();
    }

    internal void SquadChange()
    {
        // Portraits are rebuilt and the summary refreshed before the sort, which moves entered
        // characters to the front.
        _suqadUI.Initialize();

        _summaryUI.UpdateUI();

        SortCharacterList();

        CheckAchievement();
    }

    public void CheckPassiveLevel(EJob job, int currentLevel)
    {
        // currentLevel is the job's passive level read before a squad change. The popup opens only
        // when the level now reported is higher; e.g. 2 before and 3 now opens it with level 3,
        // while equal values show nothing.
        int level = MonoSingleton<BattleManager>.Instance.GetJobSkillLevel(job);
        Debug.Log("CheckPassiveLevel " + job + ", " + currentLevel + ", " + level);

        if (currentLevel < level)
        {
            popupPassiveOpen.SetPopup(job, level);
        }

    }

    // 캐릭터의 레벨을 강화했을때, 캐릭터 리스트의 정보를 갱신한다.
    public void RefreshCharacterList()
    {
        for(int i = _characterList.Count - 1; i >= 0; i--)
        {
            _characterList[i].Refresh();
        }
    }

    public void RefreshCharacterList(uint id, SkillStat totalSkillStat = null, SkillStat totalRelicStat = null)
    {
        // Only the first item with this id is updated; the stat arguments, null by default, are
        // passed through to InitStat unchanged.
        for(int i = 0; i < _characterList.Count; i++)
        {
            if(_characterList[i].GetInfo().id == id)
            {
                _characterList[i].InitStat(totalSkillStat, totalRelicStat);
                break;
            }
        }
    }

    public void RefreshStatSquad()
    {
        // A squad value of 0 marks an empty slot and is skipped. For each filled slot, every list
        // item with the same id gets its stats re-initialised; items outside the squad are left
        // alone.
        for (int k = 0; k < UserDataAccessor.currentUser.squad.Length; k++)
        {
            if (UserDataAccessor.currentUser.squad[k] != 0)
            {
                for(int i = _characterList.Count - 1; i >= 0; i--)
                {
                    if (_characterList[i].GetInfo().id == UserDataAccessor.currentUser.squad[k])
                    {
                        _characterList[i].InitStat();
                    }
                }
            }
        }
    }

    public void InitializeRaidCharacterList()
    {
        // Resets the static maxDamage shared by all RaidCharacterListItem instances, so the new
        // set of rows does not carry over a value from an earlier run.
        RaidCharacterListItem.maxDamage = 0;

        // Old rows are destroyed and the list cleared, so this rebuilds from the user's current
        // characters rather than reconciling like InitializeCharacterList.
        for(int i = 0; i < _raidCharacterList.Count; i++)
        {
            GameObject.Destroy(_raidCharacterList[i].gameObject);
        }

        _raidCharacterList.Clear();

        for(int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
        {
            CharacterInfo info = UserDataAccessor.currentUser.GetCharacterInfo(UserDataAccessor.currentUser.characterList[i].id);
            
            // Only characters that pass IsCharacterEnter get a raid row, so damage from any other
            // character finds no row in UpdateRaidDamage.
            if (UserDataAccessor.currentUser.IsCharacterEnter(info.id))
            {
                RaidCharacterListItem item = RaidCharacterListItem.Create(info.id);
                item.transform.SetParent(nodeRaidCharacterListContent.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                _raidCharacterList.Add(item);
            }
        }

        SortRaidCharacterList();
    }

    // 캐릭터의 리스트의 정렬 우선순위
    // 임시도 같은 캐릭터를 착용한 경우 좀 더 높은 랭크의 캐릭터, 랭크가 같다면, 레벨이 높은 캐릭터
    public void SortRaidCharacterList()
    {
        // Every row here already passed IsCharacterEnter, so the first key is always equal. Order
        // is then decided by grade, then decrypted level (both descending), then ascending id.
        var sorted = _raidCharacterList
            .OrderByDescending(item => UserDataAccessor.currentUser.IsCharacterEnter(item.GetInfo().id))
            .ThenByDescending(item => item.GetGrade())
            .ThenByDescending(item => item.GetInfo().levelValue.GetDecrypted())
            .ThenBy(item => item.GetInfo().id);

        List<RaidCharacterListItem> models = sorted.ToList();

        // Sibling indices run from models.Count down to 1 instead of from 0 as in
        // SortCharacterList; each row's scale and local position are reset too.
        for(int i = 0; i < models.Count; i++)
        {
            models[i].transform.SetSiblingIndex(models.Count - i);
            models[i].transform.localScale = Vector3.one;
            models[i].transform.localPosition = Vector3.zero;
        }
    }

    public void SortCharacterList()
    {
        // Sort keys by priority: entered characters first, then locked, then higher grade, then
        // higher decrypted level, then lower id. E.g. two unlocked, unentered grade-3 level-10
        // characters with ids 4 and 9 list 4 before 9.
        var sorted = _characterList
        .OrderByDescending(item => UserDataAccessor.currentUser.IsCharacterEnter(item.GetInfo().id))
        .ThenByDescending(item => item.GetInfo().isLock)
        .ThenByDescending(item => item.GetGrade())
        .ThenByDescending(item => item.GetInfo().levelValue.GetDecrypted())
        .ThenBy(item => item.GetInfo().id);
        
        List<CharacterListItem> models = sorted.ToList();

        // Calling SetSiblingIndex(i) in sorted order places the items first to last. Scale is
        // written only when it differs, and each item refreshes its display after it is moved.
        for (int i = 0; i < models.Count; i++)
        {
            models[i].transform.SetSiblingIndex(i);
            if(!models[i].transform.localScale.Equals(Vector3.one))
            {
                models[i].transform.localScale = Vector3.one;
            }
            models[i].Refresh();
        }
    }

    // Update is called once per frame
    public void Update () {
        UpdateStone();
	}

    public void UpdateUI(float dt)
    {
        // Pushes current data into the shop, summary and monster panels; Initialize calls this
        // once with 0.
        _shopUI.UpdateUI();

        FIELD_DATA stageData = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum((int)UserDataAccessor.currentUser.currentStageValue));

        _summaryUI.UpdateUI();
        _monsterUI.UpdateUI();
    }

    public void ShowStory(int currentStage)
    {
        // The loading node is hidden once the story UI has been set for the stage.
        storyUI.SetStoryUI(currentStage);

        _nodeLoading.gameObject.SetActive(false);
    }

    public void UpdateStone()
    {
    }

    public void CheckAchievement()
    {
        // The badge simply mirrors achievementUI.ExistAchievement(). It is re-checked after
        // initialisation, after squad changes and when feathers are gained.
        if(achievementUI.ExistAchievement())
        {
            imageAchievementNotice.gameObject.SetActive(true);
        }
        else
        {
            imageAchievementNotice.gameObject.SetActive(false);
        }
    }

    public void SetPlayerGage(float rate, string text, float spRate, string spText, float tapRate, string tapText, BattleManager.PlayerData data)
    {
        // The status nodes below are toggled only when their state actually differs from the
        // current flag, so repeated calls with unchanged status make no SetActive calls.
        _characterHPGage.SetGageValue(rate, text);

        if(data.IsStun())
        {
            if(!nodeStun.gameObject.activeSelf)
            {
                nodeStun.gameObject.SetActive(true);
            }
        }
        else
        {
            if(nodeStun.gameObject.activeSelf)
            {
                nodeStun.gameObject.SetActive(false);
            }
        }

        if(data.IsIce())
        {
            if(!nodeIce.gameObject.activeSelf)
            {
                nodeIce.gameObject.SetActive(true);
            }
        }
        else
        {
            if(nodeIce.gameObject.activeSelf)
            {
                nodeIce.gameObject.SetActive(false);
            }
        }

        if(data.IsFire())
        {
            if(!nodeFire.gameObject.activeSelf)
            {
                nodeFire.gameObject.SetActive(true);
            }
        }
        else
        {
            if(nodeFire.gameObject.activeSelf)
            {
                nodeFire.gameObject.SetActive(false);
            }
        }

        _characterSPGage.SetGageValue(spRate, spText);

        // A tap rate of zero or less shows the fixed two-line "Auto\nTap" label instead of the
        // tapText passed in.
        if(tapRate <= 0.0f)
        {
            _autoTapGage.SetGageValue(tapRate, "Auto\nTap");
        }
        else
        {
            _autoTapGage.SetGageValue(tapRate, tapText);
        }
    }

    public void SetHero(int num, CharacterModel model)
    {
       
    }

    public void SetCharacter(int num, CharacterModel model, int index)
    {
       
    }

    public void SetEnemy(EnemyModel model)
    {
        // The enemy is reparented under _nodeEnemy at the origin with unit scale; on a normal
        // stage the branch below may shrink and move it again.
        model.transform.SetParent(_nodeEnemy.transform);
        model.transform.localPosition = Vector3.zero;
        model.transform.localScale = Vector3.one;

        _monsterUI.SetEnemy(model.DBNum, model);

        // Boss raid and bif slave both pick one of two raid backgrounds with equal odds:
        // Random.Range with int bounds excludes the maximum, so it returns 0 or 1.
        if(MonoSingleton<BattleManager>.Instance.IsBossRaid())
        {
            _stageInfoUI.SetRaidStage(model.DBNum);

            if(UnityEngine.Random.Range(0, 2) == 0)
            {
                imageBG.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", "raid_bg_1");
            }
            else
            {
                imageBG.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", "raid_bg_2");
            }
        }
        else if(MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
        {
            // The forgotten-dungeon background comes from the selected dungeon's data row rather
            // than from a fixed sprite name.
            _stageInfoUI.SetForgottenDungeon((int)MonoSingleton<BattleManager>.Instance.selectedForgottenDungeonIndex);

            FORGOTTEN_DUNGEON_DATA data = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData((int)MonoSingleton<BattleManager>.Instance.selectedForgottenDungeonIndex);

            imageBG.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.bg);
        }
        else if(MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            _stageInfoUI.SetBifBoss((int)MonoSingleton<BattleManager>.Instance.selectedBifSlaveIndex);

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                imageBG.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", "raid_bg_1");
            }
            else
            {
                imageBG.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", "raid_bg_2");
            }
        }
        else
        {
            // On a normal stage, field data is looked up by the field number derived from the
            // current stage; its wave count and background are used below.
            FIELD_DATA stageData = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum((int)UserDataAccessor.currentUser.currentStageValue));
            
            // 절반 보스
            if((int)UserDataAccessor.currentUser.currentStageValue % 10 != 0 &&
                UserDataAccessor.currentUser.currentWave == (int)stageData.waveCount)
            {
                // Applies on the last wave of a stage whose number is not a multiple of 10; e.g.
                // stage 23 on its final wave qualifies, stage 30 does not. The HalfBoss script
                // value sets the live scale and orgScale to the same size, and the model is
                // lowered by 150.
                float halfRate = float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("HalfBoss")); 
                model.transform.localScale = new Vector3(halfRate, halfRate, halfRate);
                model.orgScale = new Vector3(halfRate, halfRate, halfRate);
                model.transform.localPosition = new Vector3(0.0f, -150, 0.0f);
            }

            // The background and stage info are set after any scaling, so they are the same
            // whether or not the half boss applies.
            imageBG.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", stageData.bg);

            _stageInfoUI.SetStage((int)UserDataAccessor.currentUser.currentStageValue, UserDataAccessor.currentUser.currentWave);
        }

        // Loading is hidden in every mode once the enemy is placed; the Start* raid methods rely
        // on this to clear the loading node they show.
        _nodeLoading.gameObject.SetActive(false);
    }

    public void StartWave(int wave)
    {
        FIELD_DATA stageData = MonoSingleton<DataManager>.Instance.GetFieldData(DataCalculator.Common.GetFieldNum((int)UserDataAccessor.currentUser.currentStageValue));
    }

    public void WaitWave()
    {
        // Shows the wave node and refreshes stage info so it matches the current stage and wave.
        _nodeWave.SetActive(true);

        _stageInfoUI.SetStage((int)UserDataAccessor.currentUser.currentStageValue, UserDataAccessor.currentUser.currentWave);
    }

    public void GameStart()
    {
        _stageInfoUI.gameObject.SetActive(true);
    }

    public void ShowPopupToMain()
    {
        _popupToMain.gameObject.SetActive(true);
    }

    public void ShowPopupDead()
    {
        _popupDead.gameObject.SetActive(true);
    }

    public void OnPointerAttackDown()
    {

    }

    public void OnPointerAttackUp()
    {

    }

    public void OnClickNextWave()
    {
        // Reuses WaitWave for its stage-info refresh, then hides the wave node that WaitWave just
        // showed.
        WaitWave();

        _nodeWave.SetActive(false);
    }

    public void SetCharacterCoolTime(int index, float coolTime)
    {
    }

    public IEnumerator DropItem(int itemDBNum, double count)
    {
        bool showDropItem = false;

        // Waits one frame before spawning any drop models.
        yield return null;

        // Item number 0 means gold. The amount is added to the stage reward, and a single model
        // under nodeDrop carries the whole amount with the "0" index.
        if(itemDBNum == 0)  // gold
        {
            ItemModel model = MonoSingleton<ObjectPoolManager>.Instance.PopItem();
            _stageReward.gold += count;
            model.SetItem("0", count, nodeDrop.transform, null);
            model.transform.SetParent(nodeDrop.transform);
            model.transform.localScale = Vector3.one;
            model.Move(new Vector3(0, 3, 0), 0.0f);
        }
        else
        {
            if(!showDropItem)
            {
                showDropItem = true;
                dropUI.OnBtn();
            }
            
            // A non-gold drop is recorded once in the stage reward and once in the drop info
            // panel, with count truncated to int; e.g. a count of 2.9 records 2.
            Item itemData = new Item();
            itemData.itemDBNum = itemDBNum;
            itemData.count = (int)count;
            _stageReward.itemList.Add(itemData);
            CallbackAcquireItem(itemDBNum, (int)count);

            ITEM_DATA data = MonoSingleton<DataManager>.Instance.GetItemData(itemDBNum);
            MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.UpgradeStone);
            // Each pass while i is below count spawns one model and yields a frame between models.
            // The item's data index picks the drop node, which is activated; any index not listed
            // falls back to nodeDrop.
            for(int i = 0; i < count; i++)
            {
                ItemModel model = MonoSingleton<ObjectPoolManager>.Instance.PopItem();

                switch(data.index)
                {
                    case "GradeStone":
                        nodeDropPromotion.SetActive(true);
                        model.SetItem(data.index, count, nodeDropPromotion.transform, itemData);
                        break;
                    case "UpStone":
                        nodeDropUpgrade.SetActive(true);
                        model.SetItem(data.index, count, nodeDropUpgrade.transform, itemData);
                        break;
                    case "Ticket1":
                        nodeDropNormal.SetActive(true);
                        model.SetItem(data.index, count, nodeDropNormal.transform, itemData);
                        break;
                    case "Ticket2":
                        nodeDropElite.SetActive(true);
                        model.SetItem(data.index, count, nodeDropElite.transform, itemData);
                        break;
                    default:
                        model.SetItem(data.index, count, nodeDrop.transform, itemData);
                        break;
                }

                // Whatever target node SetItem received, the model itself is parented to nodeDrop
                // and launched with a random x in [-1.5, 1.5] and y in [3.25, 3.5].
                model.transform.SetParent(nodeDrop.transform);
                model.transform.localScale = Vector3.one;
                model.Move(new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(3.25f, 3.5f), 0), 0.0f);
                yield return null;
            }
        }

        // Runs after every drop, gold included, once all of its models have spawned, so
        // StageReward.AcquireReward is called once per drop.
        AcquireReward();
    }

    public IEnumerator DropEquipment(int dbnum, uint id)
    {
        // Equipment always appears on the normal drop node, activating it the same way a Ticket1
        // drop does.
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.UpgradeStone);
        ItemModel model = MonoSingleton<ObjectPoolManager>.Instance.PopItem();

        nodeDropNormal.SetActive(true);
        model.SetEquipment(dbnum, nodeDropNormal.transform);

        model.transform.SetParent(nodeDrop.transform);
        model.transform.localScale = Vector3.one;
        model.Move(new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(3.25f, 3.5f), 0), 0.0f);

        // The user receives the equipment before the coroutine's only yield, so the grant does not
        // depend on the coroutine resuming.
        UserDataAccessor.currentUser.AcquireEquipment(dbnum, id);
        yield return null;
    }

    public IEnumerator AcquireRewardCoroutine()
    {
        yield return null;
    }

    public void UpdateDropList()
    {
        // Both ticket labels use the same text key and differ only in the count shown.
        textDropElite.text = MonoSingleton<TextManager>.Instance.GetText("Ares_138") + "\n" + TextSupport.ToCommaString(UserDataAccessor.currentUser.eliteTicketValue);
        textDropNormal.text = MonoSingleton<TextManager>.Instance.GetText("Ares_138") + "\n" + TextSupport.ToCommaString(UserDataAccessor.currentUser.normalTicketValue);

        // Stone counts come from the user's inventory by item number. A missing entry shows "0"
        // instead of reading count from null.
        ITEM_DATA data = MonoSingleton<DataManager>.Instance.GetItemData("UpStone");
        Item item = UserDataAccessor.currentUser.GetItem(data.num);
        if(item != null)
        {
            textDropUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_136") + "\n" + TextSupport.ToCommaString(item.count);
        }
        else
        {
            textDropUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_136") + "\n" + "0";
        }

        data = MonoSingleton<DataManager>.Instance.GetItemData("GradeStone");
        item = UserDataAccessor.currentUser.GetItem(data.num);
        if(item != null)
        {
            textDropPromotion.text = MonoSingleton<TextManager>.Instance.GetText("Ares_137") + "\n" + TextSupport.ToCommaString(item.count);
        }
        else
        {
            textDropPromotion.text = MonoSingleton<TextManager>.Instance.GetText("Ares_137") + "\n" + "0";
        }
    }

    public void CallbackAcquireItem(int itemDBNum, int count)
    {
        // Gold is ignored here; any other item gets a new Item entry added to the drop info panel.
        if(itemDBNum == 0)  // gold
        {

        }
        else
        {   
            ITEM_DATA data = MonoSingleton<DataManager>.Instance.GetItemData(itemDBNum);
            Item item = new Item();
            item.itemDBNum = itemDBNum;
            item.count = count;
            _dropInfoUI.AddDropItem(item);
        }
    }

    public void GainExp(int exp)
    {
        // Exp accumulates in the same StageReward as drops and is handed over whenever
        // AcquireReward runs.
        _stageReward.exp += exp;
    }

    public void AcquireReward()
    {
        _stageReward.AcquireReward();
    }

    public void LevelUp()
    {
    }

    public void OnBtnTap()
    {
        // A tap fires only if OnBtnTapDown ran first, and the flag is cleared either way, so one
        // press gives at most one PlayerTap call.
        if (tapDown)
        {
            MonoSingleton<BattleManager>.Instance.PlayerTap(false, 100.0f);
        }

        tapDown = false;
    }

    public void OnBtnTapDown()
    {
        if(!tapDown)
        {
            tapDown = true;
        }
    }

    public void EnemyReceiveDamage(double damage, EAttackType type, bool isCritical, bool shufflPosition, int skillIndex, uint characterID = 0)
    {
        // Dot damage is only displayed here; every other type is applied to the current enemy when
        // one exists.
        if (MonoSingleton<BattleManager>.Instance.enemy != null && type != EAttackType.Dot)
        {
            MonoSingleton<BattleManager>.Instance.enemy.ReceiveDamage(damage);
        }

        DamageModel model = MonoSingleton<ObjectPoolManager>.Instance.PopDamageModel();

        // The attacking character's portrait plays its attack animation for AD and MD hits; tap
        // and dot hits never trigger a portrait.
        for (int i = 0; i < _suqadUI.portraits.Length; i++)
        {
            if(_suqadUI.portraits[i].GetID() == characterID && type != EAttackType.Tap && type != EAttackType.Dot)
            {
                _suqadUI.portraits[i].CharacterAttack();
            }
        }

        switch (type)
        {
            case EAttackType.AD:
                {
                    // AD numbers sit left of centre at (-80, -20) under _nodeAD; the MD case
                    // mirrors this at (80, -20) on the right.
                    model.transform.SetParent(_nodeAD.transform);
                    model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    model.transform.localPosition = Vector3.zero;
                    model.SetDamage(damage, type, skillIndex);

                    model.transform.localPosition = new Vector3(-80.0f, -20, 0.0f);

                    // In all three raid-style modes, AD hits also feed the raid damage ranking for
                    // the attacking character.
                    if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
                    {
                        UpdateRaidDamage(damage, type, characterID);
                    }

                    // Critical hits enlarge the number to 1.5 times its normal scale.
                    if(isCritical)
                    {
                        model.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
                    }

                    // Shuffling replaces the fixed spot with random multiples of 10. The vertical
                    // part, Random.Range(-5, 1) * 10, gives -50 to 0 because the int upper bound
                    // is excluded.
                    if(shufflPosition)
                    {
                        int rndX = UnityEngine.Random.Range(-4, -10) * 10;
                        int rndY = UnityEngine.Random.Range(-5, 1) * 10;

                        model.transform.localPosition = new Vector3(rndX, rndY, 0.0f);
                    }

                    MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.AttackAD);

                    break;
                }
            case EAttackType.MD:
                {
                    model.transform.SetParent(_nodeMD.transform);
                    model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    model.transform.localPosition = Vector3.zero;
                    model.SetDamage(damage, type, skillIndex);

                    model.transform.localPosition = new Vector3(80.0f, -20, 0.0f);

                    if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
                    {
                        UpdateRaidDamage(damage, type, characterID);
                    }

                    if (isCritical)
                    {
                        model.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    }

                    if(shufflPosition)
                    {
                        // On the MD side the horizontal offset is Random.Range(4, 10) * 10, i.e.
                        // 40 to 90 in steps of 10.
                        int rndX = UnityEngine.Random.Range(4, 10) * 10;
                        int rndY = UnityEngine.Random.Range(-5, 1) * 10;

                        model.transform.localPosition = new Vector3(rndX, rndY, 0.0f);
                    }

                    MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.AttackMD);

                    break;
                }
            case EAttackType.Tap:
                {
                    // Tap numbers appear at the centre of _nodeTap. Here only boss raid and
                    // forgotten dungeon feed the ranking, so bif slave tap damage is not added to
                    // tapItem.
                    model.transform.SetParent(_nodeTap.transform);
                    model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    model.transform.localPosition = Vector3.zero;
                    model.SetDamage(damage, type, skillIndex);
                    model.transform.localPosition = new Vector3(0.0f, 0.0f);

                    if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
                    {
                        UpdateRaidDamage(damage, type, characterID);
                    }

                    if (isCritical)
                    {
                        model.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    }

                    if(shufflPosition)
                    {
                        // The tap shuffle uses float bounds, so x is any value in [-5, 5] and y
                        // stays 0.
                        float rndX = UnityEngine.Random.Range(-5.0f, 5.0f);
                        model.transform.localPosition = new Vector3(rndX, 0.0f, 0.0f);
                    }

                    MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.AttackTap);

                    break;
                }
            case EAttackType.Dot:
                {
                    // Dot numbers go under _nodeGold, 130 below centre, with no sound and no
                    // ranking update.
                    model.transform.SetParent(_nodeGold.transform);
                    model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    model.transform.localPosition = Vector3.zero;
                    model.SetDamage(damage, type, skillIndex);

                    model.transform.localPosition = new Vector3(0.0f, -130, 0.0f);
                    break;
                }
            case EAttackType.None:
                {
                    break;
                }
        }
    }

    public void UpdateRaidDamage(double damage, EAttackType attackType, uint characterID)
    {
        // Tap damage goes to the single tapItem row; any other damage is added to every raid row
        // whose character id matches.
        if(attackType == EAttackType.Tap)
        {
            tapItem.AddDamage(damage);
        }
        else
        {
            for(int i = 0; i < _raidCharacterList.Count; i++)
            {
                if(_raidCharacterList[i].GetInfo().id == characterID)
                {
                    _raidCharacterList[i].AddDamage(damage);
                }
            }
        }

        // Re-ranks rows after each hit. A row's sibling index is the number of rows with strictly
        // more damage, plus one if the tap row has more; myIndex counts rows the tap row does not
        // beat. Example: rows at 300 and 100 with tap at 200 gives the 300 row index 0, the 100
        // row 1 + 1 = 2, and the tap row 1.
        int myIndex = 0;
        for(int i = 0; i < _raidCharacterList.Count; i++)
        {
            _raidCharacterList[i].UpdateDamage();
            int targetIndex = 0;
            for(int j = 0; j < _raidCharacterList.Count; j++)
            {
                if(_raidCharacterList[i].damage < _raidCharacterList[j].damage)
                {
                    targetIndex++;
                }
            }

            if(tapItem.damage > _raidCharacterList[i].damage)
            {
                targetIndex++;
            }
            else
            {
                myIndex++;
            }

            _raidCharacterList[i].transform.SetSiblingIndex(targetIndex);
        }

        tapItem.transform.SetSiblingIndex(myIndex);
        tapItem.UpdateDamage();
    }

    public void SetHeal(double heal)
    {
        // Heal numbers appear under _nodeGold at (0, -300), the same spot SetCharacterDamage uses
        // for damage the player takes.
        DamageModel model = MonoSingleton<ObjectPoolManager>.Instance.PopDamageModel();
        model.transform.SetParent(_nodeGold.transform);
        model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        model.transform.localPosition = new Vector3(0.0f, -300, 0.0f);
        model.SetHeal(heal);
    }

    public void SetGold(double gold)
    {
    }

    public void SetCCResist(string str)
    {
        // CC-resist text sits at -150, between dot numbers at -130 and heal or damage-taken
        // numbers at -300.
        DamageModel model = MonoSingleton<ObjectPoolManager>.Instance.PopDamageModel();
        model.transform.SetParent(_nodeGold.transform);
        model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        model.transform.localPosition = new Vector3(0.0f, -150, 0.0f);
        model.SetResistCC(str);
    }

    public void SetCharacterDamage(double damage, EAttackType type)
    {
        // Damage taken by the player is shown with skill index -1; the last position written, (0,
        // -300), is the one that stays.
        DamageModel model = MonoSingleton<ObjectPoolManager>.Instance.PopDamageModel();
        model.transform.SetParent(_nodeGold.transform);
        model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        model.transform.localPosition = Vector3.zero;
        model.SetDamage(damage, type, -1);
        model.transform.localPosition = new Vector3(0.0f, 0.0f);

        model.transform.localPosition = new Vector3(0.0f, -300, 0.0f);
    }

    public void OnBtnCharacter()
    {
        // The bottom tabs do nothing in raid-style modes, where StartRaid, StartBifSlave and
        // StartForgottenDungeon show the raid list instead.
        if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            return;
        }

        // The character list is shown and hidden by its y position (-310 shown, -2000 hidden in
        // the other tabs) rather than by SetActive like the other panels.
        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -310, 0.0f);

        _nodeGachaList.SetActive(false);

        nodeChallenge.gameObject.SetActive(false);
        nodeRaidCharacterList.gameObject.SetActive(false);

        _shopUI.gameObject.SetActive(false);

        nodeRelic.gameObject.SetActive(false);

        forgottenDungeonUI.gameObject.SetActive(false);
        bifAriaUI.gameObject.SetActive(false);
        imageKnight.SetActive(true);
        imageGatcha.SetActive(false);
        imageChallenge.SetActive(false);
        imageRelic.SetActive(false);
        imageShop.SetActive(false);

        animKnight.gameObject.SetActive(true);
        animKnight.state.SetAnimation(0, "animation", true);

        // Every item is activated in Normal mode, undoing the filtering left by the squad
        // selection views before the list is sorted.
        for (int i = 0; i < _characterList.Count; i++)
        {
            if (!_characterList[i].gameObject.activeSelf)
            {
                _characterList[i].gameObject.SetActive(true);
            }
            _characterList[i].SetUIType(CharacterListItem.CharacterUIType.Normal);
            _characterList[i].SkipFrame();
        }
        nodeEmptySquad.SetActive(false);

        // The list content is snapped back to y = 105 and keeps its current x.
        _nodeCharacterListContent.transform.localPosition = new Vector3(_nodeCharacterListContent.transform.localPosition.x, 105, 0.0f);

        SortCharacterList();
    }

    public void OnBtnGacha()
    {
        if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            return;
        }

        // Moving the character list to y = -2000 hides it without deactivating its items.
        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.SetActive(true);

        nodeChallenge.gameObject.SetActive(false);
        nodeRaidCharacterList.gameObject.SetActive(false);

        _shopUI.gameObject.SetActive(false);

        nodeRelic.gameObject.SetActive(false);

        forgottenDungeonUI.gameObject.SetActive(false);
        bifAriaUI.gameObject.SetActive(false);
        animGatcha.gameObject.SetActive(true);
        animGatcha.state.SetAnimation(0, "animation", true);

        imageKnight.SetActive(false);
        imageGatcha.SetActive(true);
        imageChallenge.SetActive(false);
        imageRelic.SetActive(false);
        imageShop.SetActive(false);
    }

    public void ShowSelectCharacter(int slotIndex)
    {
        // slotIndex is 1-based; OnSquadAdd later subtracts 1 to index the squad and portrait
        // arrays.
        selectedSlotIndex = slotIndex;

        characterScrollSpread.OnBtnFold();

        // OnBtnCharacter first shows every item in Normal mode; the loop below then narrows the
        // list for slot picking.
        OnBtnCharacter();

        int count = 0;
        // Slot picking lists only characters not yet entered, in SquadManagement mode. If none
        // remain, count stays 0 and the empty-squad note is shown.
        for (int i = 0; i < _characterList.Count; i++)
        {
            if (UserDataAccessor.currentUser.IsCharacterEnter(_characterList[i].GetInfo().id))
            {
                if (_characterList[i].gameObject.activeSelf)
                {
                    _characterList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                count++;

                if (!_characterList[i].gameObject.activeSelf)
                {
                    _characterList[i].gameObject.SetActive(true);
                }
                _characterList[i].SetUIType(CharacterListItem.CharacterUIType.SquadManagement);
            }
        }

        if (count == 0)
        {
            nodeEmptySquad.gameObject.SetActive(true);
        }

        _nodeCharacterListContent.transform.localPosition = new Vector3(_nodeCharacterListContent.transform.localPosition.x, 105, 0.0f);

        if (!animSquadDoor.gameObject.activeSelf)
        {
            animSquadDoor.gameObject.SetActive(true);
        }
        // The door animation plays once and SquadDoorEnd hides it on completion. Removing the
        // handler before adding it keeps exactly one subscription when the view is opened several
        // times before the animation ends.
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.SoundDoor);
        animSquadDoor.state.SetAnimation(0, "animation", false);
        animSquadDoor.state.Complete -= SquadDoorEnd;
        animSquadDoor.state.Complete += SquadDoorEnd;
    }

    public void ShowSelectCharacterEnter(uint id)
    {
        // Works the other way from ShowSelectCharacter: the chosen id is stored and only entered
        // characters are listed, in SquadInsert mode; no door sound is played here.
        selectedID = id;

        characterScrollSpread.OnBtnFold();

        OnBtnCharacter();

        int count = 0;
        for (int i = 0; i < _characterList.Count; i++)
        {
            if (UserDataAccessor.currentUser.IsCharacterEnter(_characterList[i].GetInfo().id))
            {
                if (!_characterList[i].gameObject.activeSelf)
                {
                    _characterList[i].gameObject.SetActive(true);
                }
                _characterList[i].SetUIType(CharacterListItem.CharacterUIType.SquadInsert);
                count++;
            }
            else
            {
                if (_characterList[i].gameObject.activeSelf)
                {
                    _characterList[i].gameObject.SetActive(false);
                }
            }
        }

        if (count == 0)
        {
            nodeEmptySquad.gameObject.SetActive(true);
        }

        _nodeCharacterListContent.transform.localPosition = new Vector3(_nodeCharacterListContent.transform.localPosition.x, 105, 0.0f);

        if (!animSquadDoor.gameObject.activeSelf)
        {
            animSquadDoor.gameObject.SetActive(true);
        }
        animSquadDoor.state.SetAnimation(0, "animation", false);
        animSquadDoor.state.Complete -= SquadDoorEnd;
        animSquadDoor.state.Complete += SquadDoorEnd;
    }

    void SquadDoorEnd(TrackEntry trackEntry)
    {
        // The handler unsubscribes itself, so a later Complete event on this state does not hide
        // the door again.
        animSquadDoor.gameObject.SetActive(false);
        animSquadDoor.state.Complete -= SquadDoorEnd;
    }

    public void OnSquadAdd(uint id)
    {
        // The job's passive level is read here, before any squad change, so the callback can
        // compare it with the level after the server reply.
        CharacterInfo addedInfo = UserDataAccessor.currentUser.GetCharacterInfo(id);
        CHARACTER_DATA addedData = MonoSingleton<DataManager>.Instance.GetCharacterData(addedInfo.dbNum);
        int prevPassiveLevel = MonoSingleton<BattleManager>.Instance.GetJobSkillLevel(addedData.job);

        // Rejects the hero if another filled slot, other than the one being replaced
        // (selectedSlotIndex - 1), holds a character with the same data name. E.g. replacing slot
        // 2 skips squad[1], so swapping a hero for a same-named one in that slot is allowed.
        bool isSameName = false;
        for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
        {
            if (UserDataAccessor.currentUser.squad[i] != 0)
            {
                if (i != selectedSlotIndex - 1)
                {
                    CharacterInfo equippedInfo = UserDataAccessor.currentUser.GetCharacterInfo(UserDataAccessor.currentUser.squad[i]);
                    CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(equippedInfo.dbNum);
                    if(characterData.name == addedData.name)
                    {
                        isSameName = true;
                    }
                }
            }
        }

        if (isSameName)
        {
            ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_243"));// 동명의 용사는 한 명만 출전시킬 수 있습니다.
            return;
        }

        // The indicator is shown while the squad change request is pending and hidden again in the
        // callback on both success and error.
        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("character_squad_change").SetEventAttribute("characterID", (long)id).SetEventAttribute("squadSlot", selectedSlotIndex).Send((response) =>
        {
            if (!response.HasErrors)
            {
                // On success, every squad slot and auto flag is overwritten from the response
                // arrays, indexed by slot, so the local squad takes the server's result rather
                // than a local edit.
                var result = JsonUtility.FromJson<ResponseSquadChange>(response.ScriptData.JSON);
                
                for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
                {
                    UserDataAccessor.currentUser.squad[i] = result.Result[i];
                    UserDataAccessor.currentUser.squadAuto[i] = result.squadAuto[i];
                }
                _suqadUI.portraits[selectedSlotIndex - 1].SquadIn();
                // prevPassiveLevel was read before the change, so comparing it with the new job
                // level shows the passive popup only when adding this hero raised it.
                CheckPassiveLevel(addedData.job, prevPassiveLevel);
                // OnBtnCharacter resets the list to Normal mode and re-sorts before
                // BattleManager.SquadChange is called.
                OnBtnCharacter();
                MonoSingleton<BattleManager>.Instance.SquadChange();

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            }
            else
            {
                Debug.Log("Error Saving Player Data...");

                Debug.Log(response.Errors.GetString("error"));

                // When an "error" string is present, every entry's value is passed to
                // HandleErrorCode; otherwise the whole error JSON is passed at once.
                if (response.Errors.GetString("error") != string.Empty)
                {
                    
                    foreach (KeyValuePair<string, object> entry in response.Errors.BaseData)
                    {
                        
                        Debug.Log(string.Format("{0} : {1}", entry.Key, entry.Value));
                        if(entry.Key == "error")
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

            // Runs after either branch, so the indicator is always hidden once a response arrives.
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
        });
    }

    public void OnSquadInsert(int index)
    {
        // Uses selectedID from ShowSelectCharacterEnter and a 1-based slot index. Unlike
        // OnSquadAdd, it writes the local squad directly with auto off and sends no request.
        CharacterInfo addedInfo = UserDataAccessor.currentUser.GetCharacterInfo(selectedID);
        CHARACTER_DATA addedData = MonoSingleton<DataManager>.Instance.GetCharacterData(addedInfo.dbNum);
        int prevPassiveLevel = MonoSingleton<BattleManager>.Instance.GetJobSkillLevel(addedData.job);
        bool isSameName = false;
        for (int i = 0; i < UserDataAccessor.currentUser.squad.Length; i++)
        {
            if (UserDataAccessor.currentUser.squad[i] != 0)
            {
                if (i != index - 1)
                {
                    CharacterInfo equippedInfo = UserDataAccessor.currentUser.GetCharacterInfo(UserDataAccessor.currentUser.squad[i]);
                    CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(equippedInfo.dbNum);
                    if (characterData.name == addedData.name)
                    {
                        isSameName = true;
                    }
                }
            }
        }

        // On a name clash only the toast shows and the squad is unchanged, but SquadChange below
        // still runs and re-sorts the list.
        if (isSameName)
        {
            ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_243"));// 동명의 용사는 한 명만 출전시킬 수 있습니다.
        }
        else
        {
            // The slot's auto flag is always cleared for the newly inserted character.
            UserDataAccessor.currentUser.squad[index - 1] = selectedID;
            UserDataAccessor.currentUser.squadAuto[index - 1] = false;
            
            _suqadUI.portraits[index - 1].SquadIn();
            CheckPassiveLevel(addedData.job, prevPassiveLevel);
        }

        SquadChange();
    }

    public void ShowSkillDescription(int skillDBNum, int characterDBNum, CharacterInfo info)
    {
        CHARACTER_DATA data = MonoSingleton<DataManager>.Instance.GetCharacterData(characterDBNum);

        if (!animSkillDescription.gameObject.activeSelf)
        {
            animSkillDescription.gameObject.SetActive(true);
        }

        // The animation name is the lower-cased icon prefix before the first underscore, with
        // "elice" replaced by "eris", plus a tier digit by grade: 1–2 → "1", 3–5 → "2", 6 → "3",
        // any other grade no digit. E.g. icon "Abc_01" at grade 4 plays "abc2".
        string animString = data.iconImage.Split('_')[0].ToLower();
        if(animString.Contains("elice"))
        {
            animString = animString.Replace("elice", "eris");
        }

        switch ((int)data.grade)
        {
            case 1:
            case 2:
                animString += "1";
                break;
            case 3:
            case 4:
            case 5:
                animString += "2";
                break;
            case 6:
                animString += "3";
                break;
        }

        animSkillDescription.state.SetAnimation(0, animString, false);

        // The panel is created once and re-initialised on later calls, then reparented under
        // nodeSkillDescription and started from its startPos.
        if (skillDescriptionUI == null)
        {
            skillDescriptionUI = SkillDescriptionUI.Create(skillDBNum, info);
        }
        else
        {
            skillDescriptionUI.Initialize(skillDBNum, info);
        }

        skillDescriptionUI.transform.SetParent(nodeSkillDescription.transform);
        skillDescriptionUI.transform.localScale = Vector3.one;
        skillDescriptionUI.transform.localPosition = skillDescriptionUI.startPos;
        skillDescriptionUI.StartAnimation(false);
    }

    public void ShowMonsterSkillDescription(int skillDBNum)
    {
        // Shares the hero panel instance, switching it to monster content, and also triggers the
        // skill background effect.
        if (skillDescriptionUI == null)
        {
            skillDescriptionUI = SkillDescriptionUI.CreateMonster(skillDBNum);
        }
        else
        {
            skillDescriptionUI.InitializeMonster(skillDBNum);
        }

        skillDescriptionUI.transform.SetParent(nodeSkillDescription.transform);
        skillDescriptionUI.transform.localScale = Vector3.one;
        skillDescriptionUI.transform.localPosition = skillDescriptionUI.startPos;
        skillDescriptionUI.StartAnimation(true);

        nodeSkillEffectBG.Set();
    }

    public void NextWave()
    {
        // Portraits and passive info are rebuilt on every wave. Stage info is refreshed for each
        // mode, while boss raid keeps what SetEnemy set for the raid.
        _suqadUI.Initialize();

        if(MonoSingleton<BattleManager>.Instance.IsBossRaid())
        {

        }
        else if(MonoSingleton<BattleManager>.Instance.IsForgottenDungeon())
        {
            _stageInfoUI.SetForgottenDungeon((int)MonoSingleton<BattleManager>.Instance.selectedForgottenDungeonIndex);
        }
        else if(MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            _stageInfoUI.SetBifBoss((int)MonoSingleton<BattleManager>.Instance.selectedBifSlaveIndex);
        }
        else
        {
            _stageInfoUI.SetStage((int)UserDataAccessor.currentUser.currentStageValue, UserDataAccessor.currentUser.currentWave);
            
            // Normal stages show rebirth again each wave, restoring the button if an earlier
            // raid-style run had replaced it with give-up.
            nodeRebirthBtn.SetActive(true);
            nodeGiveUpBtn.SetActive(false);
        }

        passiveSkillUI.Initialize();

        for(int i = 0; i < _characterList.Count; i++)
        {
            _characterList[i].Refresh();
        }

        CheckForgottenDungeonLimit();
    }

    public void OnBtnRebirth()
    {
        // Other overlays are closed first so the rebirth panel is the only one open.
        CloseOpenUI();
        rebirthUI.gameObject.SetActive(true);
        rebirthUI.Initialize();
    }

    public void OnBtnGiveUp()
    {
        // Shows the fail screen, resets the battle with false, delays the next enemy by 5 seconds,
        // and then returns to the character tab.
        ShowScreenChangeFail();
        MonoSingleton<BattleManager>.Instance.Reset(false);
        MonoSingleton<BattleManager>.Instance.SetEnemyWaitTime(5.0f);
        OnBtnCharacter();
    }

    public void OnSelectCharacterIcon(uint id)
    {
        characterInfoUI.SetCharacterInfo(id);
        characterInfoUI.gameObject.SetActive(true);
    }

    public void ShowToast(string text, float time = 2.0f)
    {
        toast.Show(text, time);
    }

    public void AcquireFeather(double count)
    {
        MonoSingleton<BattleManager>.Instance._battleUI.CheckAchievement();

        // Keeps the original amount for the counting coroutine, because count is used up by the
        // split below.
        double remainCount = count;


        nodeFeather.gameObject.SetActive(true);
        nodeFeather.transform.localScale = Vector3.one;

        // Splits the amount into flying models of 50, 10, 5 and 1, using as many large ones as fit
        // first. Each flies from the enemy to just below the rebirth button with an offset of i *
        // 0.1 by tier. E.g. 67 gives one 50, one 10, one 5 and two 1s; a fractional remainder
        // spawns no model.
        int[] typeCount = new[] { 50, 10, 5, 1 };
        Vector3 targetOffset = new Vector3(0.0f, -0.36f, 0.0f);

        for (int i = 0; i < typeCount.Length; i++)
        {
            while (count >= typeCount[i])
            {
                count -= typeCount[i];

                MagiModel model = MagiModel.Create();
                model.transform.SetParent(nodeEffect.transform);
                model.transform.position = _nodeEnemy.transform.position;
                model.transform.localScale = Vector3.one;
                model.StartMove(_nodeEnemy.transform.position, btnRebirth.transform.position + targetOffset, typeCount[i], i * 0.1f);
            }
        }

        StartCoroutine(AcquireFeatherCoroutine(remainCount));
    }

    IEnumerator AcquireFeatherCoroutine(double count)
    {
        // Over 3 seconds the amount is credited at count / 3 per second, in whole units each time
        // the accumulator exceeds 1; at 3 s whatever remains is added at once. E.g. 30 feathers at
        // 60 fps add about 0.17 per frame, so a unit lands roughly every six or seven frames.
        float time = 0.0f;
        double remainCount = count;
        double acquire = 0.0;

        while (true)
        {
            time += Time.deltaTime;
            acquire += count * Time.deltaTime / 3.0f;

            if (acquire > 1.0f)
            {
                UserDataAccessor.currentUser.feather += (int)acquire;
                remainCount -= (int)acquire;
                acquire -= (int)acquire;

                // The feather count is clamped to the cap after every credit, so the label never
                // shows more than the maximum.
                if((double)UserDataAccessor.currentUser.feather > MonoSingleton<BattleManager>.Instance.GetMaxFeather())
                {
                    UserDataAccessor.currentUser.feather = (double)MonoSingleton<BattleManager>.Instance.GetMaxFeather();
                }

                textFeather.text = UserDataAccessor.currentUser.feather.ToString("0") + "/" + MonoSingleton<BattleManager>.Instance.GetMaxFeather();
            }

            // remainCount is kept at 0 or above, so the final top-up at 3 s never subtracts
            // feathers.
            if(remainCount <= 0)
            {
                remainCount = 0;
            }

            if (time >= 3.0f)
            {
                UserDataAccessor.currentUser.feather += remainCount;

                if((double)UserDataAccessor.currentUser.feather > MonoSingleton<BattleManager>.Instance.GetMaxFeather())
                {
                    UserDataAccessor.currentUser.feather = (double)MonoSingleton<BattleManager>.Instance.GetMaxFeather();
                }

                textFeather.text = UserDataAccessor.currentUser.feather.ToString("0") + "/" + MonoSingleton<BattleManager>.Instance.GetMaxFeather();

                break;
            }

            yield return null;
        }

        time = 0;

        while (true)
        {
            time += Time.deltaTime;
            
            // After counting, the feather node shrinks linearly from scale 1 to 0 over 0.5 s and
            // is then hidden.
            float scale = (0.5f - time) / 0.5f;
            nodeFeather.transform.localScale = new Vector3(scale, scale, scale);

            if (time >= 0.5f)
            {
                nodeFeather.gameObject.SetActive(false);
                textFeather.text = UserDataAccessor.currentUser.feather.ToString("0") + "/" + MonoSingleton<BattleManager>.Instance.GetMaxFeather();

                // With auto rebirth on and the current stage at or past its set stage, rebirth is
                // started straight from the rebirth panel.
                if(UserDataAccessor.currentUser.autoRebirthInfo.enable && UserDataAccessor.currentUser.autoRebirthInfo.rebirthStage <= (int)UserDataAccessor.currentUser.currentStageValue)
                {
                    rebirthUI.gameObject.SetActive(true);
                    rebirthUI.Initialize();
                    rebirthUI.OnBtnRebirth();
                }
                    
                yield break;
            }

            yield return null;
        }
    }

    public void StartRaid()
    {
        // Raid-style starts hide the tab panels, build the raid list, reset the tap row, show
        // loading until SetEnemy hides it, and swap rebirth for give-up.
        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.gameObject.SetActive(false);

        nodeChallenge.gameObject.SetActive(false);

        InitializeRaidCharacterList();
        nodeRaidCharacterList.gameObject.SetActive(true);

        _shopUI.gameObject.SetActive(false);

        tapItem.Initialize();

        _nodeLoading.gameObject.SetActive(true);

        nodeRelic.gameObject.SetActive(false);

        nodeRebirthBtn.SetActive(false);
        nodeGiveUpBtn.SetActive(true);

        _suqadUI.Initialize();
    }

    public void StartBifSlave()
    {
        // Unlike StartRaid, the stage scene and screen-change overlays are hidden first, and the
        // bif panel is hidden at the end.
        HideStageScreen();

        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.gameObject.SetActive(false);

        nodeChallenge.gameObject.SetActive(false);

        InitializeRaidCharacterList();
        nodeRaidCharacterList.gameObject.SetActive(true);

        _shopUI.gameObject.SetActive(false);

        tapItem.Initialize();

        _nodeLoading.gameObject.SetActive(true);

        nodeRelic.gameObject.SetActive(false);

        nodeRebirthBtn.SetActive(false);
        nodeGiveUpBtn.SetActive(true);

        _suqadUI.Initialize();

        bifAriaUI.gameObject.SetActive(false);
    }

    public void StartForgottenDungeon()
    {
        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.gameObject.SetActive(false);

        nodeChallenge.gameObject.SetActive(false);

        InitializeRaidCharacterList();
        nodeRaidCharacterList.gameObject.SetActive(true);

        _shopUI.gameObject.SetActive(false);

        tapItem.Initialize();

        _nodeLoading.gameObject.SetActive(true);

        nodeRelic.gameObject.SetActive(false);

        nodeRebirthBtn.SetActive(false);
        nodeGiveUpBtn.SetActive(true);

        _suqadUI.Initialize();

        // Otherwise the same as StartRaid, plus hiding the screen-change overlay.
        screenChangeUI.gameObject.SetActive(false);
    }

    public void OnBtnChallenge()
    {
        if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            return;
        }

        // Same tab pattern as the other handlers: activate this panel, hide the others, show its
        // tab image and loop its animation.
        nodeChallenge.gameObject.SetActive(true);

        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.gameObject.SetActive(false);

        nodeRaidCharacterList.gameObject.SetActive(false);

        _shopUI.gameObject.SetActive(false);

        nodeRelic.gameObject.SetActive(false);

        bifAriaUI.gameObject.SetActive(false);

        imageKnight.SetActive(false);
        imageGatcha.SetActive(false);
        imageChallenge.SetActive(true);
        imageRelic.SetActive(false);
        imageShop.SetActive(false);

        animChallenge.gameObject.SetActive(true);
        animChallenge.state.SetAnimation(0, "animation", true);
    }

    public void OnBtnShop()
    {
        if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            return;
        }

        nodeChallenge.gameObject.SetActive(false);
        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.gameObject.SetActive(false);

        nodeRaidCharacterList.gameObject.SetActive(false);

        nodeRelic.gameObject.SetActive(false);

        forgottenDungeonUI.gameObject.SetActive(false);

        // The shop is re-initialised each time its tab opens.
        _shopUI.gameObject.SetActive(true);
        _shopUI.Initialize();

        bifAriaUI.gameObject.SetActive(false);

        imageKnight.SetActive(false);
        imageGatcha.SetActive(false);
        imageChallenge.SetActive(false);
        imageRelic.SetActive(false);
        imageShop.SetActive(true);

        animShop.gameObject.SetActive(true);
        animShop.state.SetAnimation(0, "animation", true);
    }

    public void OnBtnRelic()
    {
        if (MonoSingleton<BattleManager>.Instance.IsBossRaid() || MonoSingleton<BattleManager>.Instance.IsForgottenDungeon() || MonoSingleton<BattleManager>.Instance.IsBifSlave())
        {
            return;
        }

        _nodeCharacterList.transform.localPosition = new Vector3(0.0f, -2000, 0.0f);

        _nodeGachaList.SetActive(false);

        nodeChallenge.gameObject.SetActive(false);
        nodeRaidCharacterList.gameObject.SetActive(false);

        _shopUI.gameObject.SetActive(false);

        nodeRelic.gameObject.SetActive(true);

        forgottenDungeonUI.gameObject.SetActive(false);
        bifAriaUI.gameObject.SetActive(false);

        imageKnight.SetActive(false);
        imageGatcha.SetActive(false);
        imageChallenge.SetActive(false);
        imageRelic.SetActive(true);
        imageShop.SetActive(false);

        // The relic UI is asked to show every time the tab opens, before its looping tab animation
        // starts.
        relicUI.ShowUI(true);

        animRelic.gameObject.SetActive(true);
        animRelic.state.SetAnimation(0, "animation", true);
    }

    public void MakeGoldBox()
    {
        GoldBoxModel model = GoldBoxModel.Create();

        // Random.Range(0, 2) returns 0 or 1, so each rect is picked half the time; x and y are
        // drawn from 0 up to that rect's sizeDelta width and height.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            float x = UnityEngine.Random.Range(0.0f, nodeGoldBox1.GetComponent<RectTransform>().sizeDelta.x);
            float y = UnityEngine.Random.Range(0.0f, nodeGoldBox1.GetComponent<RectTransform>().sizeDelta.y);

            model.transform.SetParent(nodeGoldBox1.transform);
            model.transform.localScale = Vector3.one;
            model.transform.localPosition = new Vector3(x, y, 0.0f);
        }
        else
        {
            float x = UnityEngine.Random.Range(0.0f, nodeGoldBox2.GetComponent<RectTransform>().sizeDelta.x);
            float y = UnityEngine.Random.Range(0.0f, nodeGoldBox2.GetComponent<RectTransform>().sizeDelta.y);

            model.transform.SetParent(nodeGoldBox2.transform);
            model.transform.localScale = Vector3.one;
            model.transform.localPosition = new Vector3(x, y, 0.0f);
        }
    }

    public void ShowGatchaResult(List<CharacterInfo> infoList, bool gambleLevelUp)
    {
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.GatchaResult);
        gatchaResultUI.gameObject.SetActive(true);

        // A single result uses the single-info overload of Initialize; any larger count uses the
        // list overload.
        if (infoList.Count == 1)
        {
            gatchaResultUI.Initialize(infoList[0], gambleLevelUp);
        }
        else
        {
            gatchaResultUI.Initialize(infoList, gambleLevelUp);        
        }

        // Builds "{id,dbNum,activeSkill}" for each result, e.g. "{1,10,3}{2,11,0}" for two, and
        // sends it through PlayfabManager with the remaining cash and ticket counts.
        string s = string.Empty;
        for (int i = 0; i < infoList.Count; i++)
        {
            s += "{" + infoList[i].id + "," + infoList[i].dbNum + "," + infoList[i].activeSkill + "}";
        }

        MonoSingleton<PlayfabManager>.Instance.SendEvent("GatchaResult", string.Format("info{0}, remainCash:{1}, remainTicket:{2}, normalTicket:{3}", s, UserDataAccessor.currentUser.cashValue, UserDataAccessor.currentUser.eliteTicketValue, UserDataAccessor.currentUser.normalTicketValue));
    }

    public void RemoveGoldBox()
    {
        // Destroy takes effect at the end of the frame, so childCount does not change during the
        // loop and every child is visited.
        for (int i = 0; i < nodeGoldBox1.transform.childCount; i++)
        {
            Destroy(nodeGoldBox1.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < nodeGoldBox2.transform.childCount; i++)
        {
            Destroy(nodeGoldBox2.transform.GetChild(i).gameObject);
        }
    }

    public void OnBtnOption()
    {
        CloseOpenUI();
        optionUI.gameObject.SetActive(true);
    }

    public void OnBtnAchievement()
    {
        CloseOpenUI();
        achievementUI.ShowUI();
    }

    public void OnBtnPlayMode()
    {
        // The play-mode panel cannot be opened past stage 500; the button does nothing there.
        if((int)UserDataAccessor.currentUser.currentStageValue > 500)
        {
            return;
        }

        CloseOpenUI();
        playModeUI.gameObject.SetActive(true);
    }

    public void UpdatePlayModeUI()
    {
        playModeUI.UpdateUI();
    }

    public void ShowRaidResultUI(StoneInfo info)
    {
        StartCoroutine(ShowRaidResultUICoroutine(info));
    }

    IEnumerator ShowRaidResultUICoroutine(StoneInfo info)
    {
        // Result popups open 2 seconds after the call.
        yield return new WaitForSeconds(2.0f);

        raidResultPopup.gameObject.SetActive(true);
        raidResultPopup.SetPopup(info);
    }

    public void ShowForgottenDungeonResultUI(int floor)
    {
        StartCoroutine(ShowForgottenDungeonResultUICoroutine(floor));
    }

    public void ShowBifResultUI(int bifBossIndex)
    {
        StartCoroutine(ShowBifResultUICoroutine(bifBossIndex));
    }

    IEnumerator ShowBifResultUICoroutine(int bifBossIndex)
    {
        yield return new WaitForSeconds(2.0f);

        // After the same 2-second delay, the bif result is handed to its popup without activating
        // it here.
        bifResultPopup.SetResult(bifBossIndex);
    }

    public void OnForgottenDungeonLimit()
    {
        // The LostStage script value is parsed as a float and truncated; e.g. "50.0" gives 50 in
        // the toast text.
        int limit = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("LostStage"));
        MonoSingleton<BattleManager>.Instance.ShowToast(limit + "Stage " + MonoSingleton<TextManager>.Instance.GetText("Ares_27"));
    }

    public void CheckForgottenDungeonLimit()
    {
        // The lock node hides once the user's best stage reaches the limit; e.g. a limit of 50
        // with max stage 50 unlocks, 49 keeps it shown.
        int limit = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("LostStage"));
        if((int)UserDataAccessor.currentUser.maxStageValue >= limit)
        {
            nodeForgottenLimit.gameObject.SetActive(false);
        }
        else
        {
            nodeForgottenLimit.gameObject.SetActive(true);
        }
    }

    IEnumerator ShowForgottenDungeonResultUICoroutine(int floor)
    {
        yield return new WaitForSeconds(2.0f);

        forgottenDungeonResultPopup.gameObject.SetActive(true);
        forgottenDungeonResultPopup.SetPopup(floor);
    }

    public void ShowForgottenDungeonResultUI(int floor, double gainRelicPoint, double gainRelicPiece)
    {
        StartCoroutine(ShowForgottenDungeonResultUICoroutine(floor, gainRelicPoint, gainRelicPiece));
    }

    IEnumerator ShowForgottenDungeonResultUICoroutine(int floor, double gainRelicPoint, double gainRelicPiece)
    {
        yield return new WaitForSeconds(2.0f);

        forgottenDungeonResultPopup.gameObject.SetActive(true);
        forgottenDungeonResultPopup.SetPopup(floor, gainRelicPoint, gainRelicPiece);
    }

    public void OnBtnLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    public void StartTutorial()
    {
        // Saved tutorial steps 3 to 6 jump forward to 9 before the tutorial resumes.
        if(UserDataAccessor.currentUser.tutorialIndex >= 3 && UserDataAccessor.currentUser.tutorialIndex <= 6)
        {
            UserDataAccessor.currentUser.tutorialIndex = 9;
        }

        tutorialManager.gameObject.SetActive(true);
        tutorialManager.StartTutorial(UserDataAccessor.currentUser.tutorialIndex);
    }

    public void ShowScreenChange(bool death)
    {
        // The death view is layered on top of the normal screen change only when death is true.
        screenChangeUI.Show();

        if (death)
        {
            screenChangeUI.ShowDeath();
        }
    }

    public void ShowScreenChangeFail()
    {
        screenChangeUI.Show();
        screenChangeUI.ShowFail();
    }

    public void ShowStageSceneUI(int stage)
    {
        stageSceneUI.Show(stage);
    }

    public void HideStageScreen()
    {
        stageSceneUI.gameObject.SetActive(false);
        screenChangeUI.gameObject.SetActive(false);
    }

    public void ShowUpdateSoon()
    {
        ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_163"));
    }

    public void ShowForgottenDungeon()
    {
        CloseOpenUI();
        forgottenDungeonUI.ShowUI();
    }

    public void CloseOpenUI()
    {
        // Hides every overlay panel and shows the rebirth button again; passive info is closed
        // twice, before and after the achievement panel.
        forgottenDungeonUI.gameObject.SetActive(false);

        optionUI.gameObject.SetActive(false);

        rebirthUI.OnBtnClose();

        playModeUI.gameObject.SetActive(false);

        passiveSkillUI.OnBtnClosePassiveInfo();

        achievementUI.gameObject.SetActive(false);
        btnRebirth.gameObject.SetActive(true);
        passiveSkillUI.OnBtnClosePassiveInfo();
    }

    public void ShowIndicator(bool show)
    {
        // Used around server requests such as the squad change to show and hide the busy
        // indicator.
        indicator.gameObject.SetActive(show);
    }

    public void TestAuto()
    {
    }

    public void Test2x()
    {
    }

    public void OnBtnDelete()
    {
    }

    public void OnBtnSlaveReset()
    {
    }

    public void DropEquipItem()
    {
    }
}
