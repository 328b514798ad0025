/*
 * Runs one equipment upgrade attempt and shows its outcome. The opener calls Initialize with an
 * equipment ID and a refresh callback; it fills the before and after names, the stat preview, the
 * upgrade-stone count and the paid protection option. OnBtnUpgrade checks stones, the +9 cap and
 * cash, then sends a character_equip_upgrade event. The reply replaces the user's equipment list,
 * cash and stone item, and possibly a character, then opens the result panel filled by
 * SetResultInfo. OnBtnResult closes that panel, redraws or closes this popup, and then calls the
 * stored callback.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class PopupEquipmentUpgrade : MonoBehaviour
{
    public Image imagePrev;
    public Text textNamePrev;
    public Image imageNext;
    public Text textNameNext;
    public Image imageUpgradeItem;
    public Text textUpgradeItemCount;
    public GameObject nodePrevent;
    public Text textPrevent;
    public Toggle togglePrevent;
    public Text textPreventToggle;
    public Text textPreventPrice;
    public Text textUpgrade;
    public Text textCancel;

    public Text textStatPrev;
    public Text textStatNext;
    public Image imageADPrev;
    public Image imageMDPrev;
    public Image imageACPrev;
    public Image imageMRPrev;
    public Image imageHPPrev;
    public Image imageADNext;
    public Image imageMDNext;
    public Image imageACNext;
    public Image imageMRNext;
    public Image imageHPNext;

    public GameObject nodeResult;
    public Text textResult;
    public Text textResultFailDescription;
    public Image imageResultEquipment;
    public Text textResultName;
    public Text textResultStat;
    public Image imageADResult;
    public Image imageMDResult;
    public Image imageACResult;
    public Image imageMRResult;
    public Image imageHPResult;

    /// <summary>
    /// Both are set by Initialize and reused by OnBtnResult, which runs Initialize again with them.
    /// </summary>
    uint equipmentID = 0;
    CALLBACK_REFRESH refreshCallback = null;

    /// <summary>
    /// Set before the upgrade request is sent and cleared in both branches of its callback, so
    /// repeated presses while a reply is pending send nothing.
    /// </summary>
    bool request = false;

    /// <summary>
    /// Every handler depends on the ID and callback stored here, so this has to run first. The
    /// before and after icons use the same sprite; only the names differ by one level, for example
    /// +4 and +5.
    /// </summary>
    public void Initialize(uint equipmentID_, CALLBACK_REFRESH callback_)
    {
        refreshCallback = callback_;

        equipmentID = equipmentID_;

        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);
        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(equipment.dbnumValue);

        imagePrev.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);
        imageNext.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);

        textNamePrev.text = data.name + " +" + equipment.upgradeValue;
        textNameNext.text = data.name + " +" + (equipment.upgradeValue + 1);

        // The stone code is built from the equipment grade, so grade 3 uses E_UpStone3.
        // GetUpgradeItemCount resolves the same code.
        string itemCode = "E_UpStone" + data.grade;
        imageUpgradeItem.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", itemCode, false);

        // The label reads as needed over owned: one stone is needed, and with none owned it shows
        // 1/0 in red.
        if (GetUpgradeItemCount() <= 0)
            textUpgradeItemCount.text = "<color=red>1/0</color>";
        else
            textUpgradeItemCount.text = "1/" + GetUpgradeItemCount();

        SetEquipmentStat();

        // The protection toggle is reset to off on every call, so a choice never carries over to
        // the next attempt or item.
        togglePrevent.isOn = false;

        // E_Break is the first level at which protection is offered. The toggle is usable only
        // from E_Break up to +8, and its price comes from a per-level key, for example
        // E_Up6_Shield at +6. At +9, or below E_Break, it is disabled and the price shown is 0.
        int preventLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_Break"));

        textPrevent.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_302"), (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_Break")));
        textPreventToggle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_303");

        if (equipment.upgradeValue >= 9)
        {
            togglePrevent.interactable = false;
            textPreventPrice.text = "0";
        }
        else if (equipment.upgradeValue >= preventLevel)
        {
            togglePrevent.interactable = true;
            textPreventPrice.text = ((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_Up" + equipment.upgradeValue + "_Shield"))).ToString();
        }
        else
        {
            togglePrevent.interactable = false;
            textPreventPrice.text = "0";
        }

        textUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_291");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_202");
    }

    /// <summary>
    /// Hides all ten stat icons, then shows the pair for the first positive stat in the order
    /// attack, AC, MR, HP. Before is the base plus the bonuses of levels 1 to n; after adds the
    /// bonus of level n+1. Example: base AC 50 at +1 with ED_UpValue1 = 4 and ED_UpValue2 = 6 gives
    /// 54 and 60. At +9 no next key is read, and after repeats before.
    /// </summary>
    void SetEquipmentStat()
    {
        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);
        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(equipment.dbnumValue);

        imageADPrev.gameObject.SetActive(false);
        imageMDPrev.gameObject.SetActive(false);
        imageACPrev.gameObject.SetActive(false);
        imageMRPrev.gameObject.SetActive(false);
        imageHPPrev.gameObject.SetActive(false);

        imageADNext.gameObject.SetActive(false);
        imageMDNext.gameObject.SetActive(false);
        imageACNext.gameObject.SetActive(false);
        imageMRNext.gameObject.SetActive(false);
        imageHPNext.gameObject.SetActive(false);

        if (data.attack > 0)
        {
            // Attack shows the AD pair for AD and the MD pair for any other attack type.
            if (data.attackType == EAttackType.AD)
            {
                imageADPrev.gameObject.SetActive(true);
                imageADNext.gameObject.SetActive(true);
            }
            else
            {
                imageMDNext.gameObject.SetActive(true);
                imageMDPrev.gameObject.SetActive(true);
            }

            double attack = data.attack;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                // Bonuses are truncated to int after float parsing. The branch order and keys
                // match PopupEquipmentInfo.SetStat, so both popups show the same totals.
                attack += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("EW_UpValue" + i));
            }

            textStatPrev.text = attack.ToCommaString();

            if (equipment.upgradeValue < 9)
                textStatNext.text = (attack + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("EW_UpValue" + (equipment.upgradeValue + 1)))).ToCommaString();
            else
                textStatNext.text = textStatPrev.text;
        }
        else if (data.ac > 0)
        {
            imageACNext.gameObject.SetActive(true);
            imageACPrev.gameObject.SetActive(true);

            double ac = data.ac;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                ac += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textStatPrev.text = ac.ToCommaString();

            if (equipment.upgradeValue < 9)
                textStatNext.text = (ac + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + (equipment.upgradeValue + 1)))).ToCommaString();
            else
                textStatNext.text = textStatPrev.text;
        }
        else if (data.mr > 0)
        {
            imageMRNext.gameObject.SetActive(true);
            imageMRPrev.gameObject.SetActive(true);

            double mr = data.mr;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                mr += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textStatPrev.text = mr.ToCommaString();

            if (equipment.upgradeValue < 9)
                textStatNext.text = (mr + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + (equipment.upgradeValue + 1)))).ToCommaString();
            else
                textStatNext.text = textStatPrev.text;
        }
        else if (data.hp > 0)
        {
            imageHPNext.gameObject.SetActive(true);
            imageHPPrev.gameObject.SetActive(true);

            double hp = data.hp;
            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                hp += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textStatPrev.text = hp.ToCommaString();

            if (equipment.upgradeValue < 9)
                textStatNext.text = (hp + (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + (equipment.upgradeValue + 1)))).ToCommaString();
            else
                textStatNext.text = textStatPrev.text;
        }
    }

    /// <summary>
    /// Fills the result panel using the same stat formula as SetEquipmentStat, but only for the
    /// given record's current level. OnBtnUpgrade passes the record it read before the request,
    /// incremented on success, so the panel shows the new level on success and the unchanged level
    /// on failure.
    /// </summary>
    public void SetResultInfo(EquipmentInfo info)
    {
        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(info.dbnumValue);

        imageResultEquipment.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);

        textResultName.text = data.name + " +" + info.upgradeValue;

        imageADResult.gameObject.SetActive(false);
        imageMDResult.gameObject.SetActive(false);
        imageACResult.gameObject.SetActive(false);
        imageMRResult.gameObject.SetActive(false);
        imageHPResult.gameObject.SetActive(false);

        if (data.attack > 0)
        {
            if (data.attackType == EAttackType.AD)
                imageADResult.gameObject.SetActive(true);
            else
                imageMDResult.gameObject.SetActive(true);

            double attack = data.attack;
            for (int i = 1; i <= info.upgradeValue; i++)
            {
                attack += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("EW_UpValue" + i));
            }

            textResultStat.text = attack.ToCommaString();
        }
        else if (data.ac > 0)
        {
            imageACResult.gameObject.SetActive(true);

            double ac = data.ac;
            for (int i = 1; i <= info.upgradeValue; i++)
            {
                ac += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textResultStat.text = ac.ToCommaString();
        }
        else if (data.mr > 0)
        {
            imageMRResult.gameObject.SetActive(true);

            double mr = data.mr;
            for (int i = 1; i <= info.upgradeValue; i++)
            {
                mr += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textResultStat.text = mr.ToCommaString();
        }
        else if (data.hp > 0)
        {
            imageHPResult.gameObject.SetActive(true);

            double hp = data.hp;
            for (int i = 1; i <= info.upgradeValue; i++)
            {
                hp += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textResultStat.text = hp.ToCommaString();
        }
    }

    /// <summary>
    /// Checks run in a fixed order, and each failing check shows its own toast and sends nothing:
    /// no stones, already at +9, then, only when protection is ticked, cash below the price. The
    /// price is computed again here from game data rather than read from the label.
    /// </summary>
    public void OnBtnUpgrade()
    {
        EquipmentInfo info = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);

        int preventLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_Break"));

        int preventPrice = 0;

        // The protection is paid in cash. Its price is nonzero only
        // from E_Break up to +8.
        if (info.upgradeValue >= 9)
            preventPrice = 0;
        else if (info.upgradeValue >= preventLevel)
            preventPrice = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_Up" + info.upgradeValue + "_Shield"));
        else
            preventPrice = 0;

        if (GetUpgradeItemCount() <= 0)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_301"), 2f);
        }
        else if (info.upgradeValue >= 9)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_308"), 2f);
        }
        else if (togglePrevent.isOn && (int)UserDataAccessor.currentUser.cashValue < preventPrice)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_304"), 2f);
        }
        else
        {
            // The pending-request guard comes after the checks, so their toasts still appear while
            // a reply is awaited.
            if (request) return;

            request = true;

            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

            // Protection is sent as the integer 1 or 0, alongside the equipment ID.
            int prevent = 0;

            if (togglePrevent.isOn)
                prevent = 1;

            new LogEventRequest()
                .SetEventKey("character_equip_upgrade")
                .SetEventAttribute("equipment_prevent", prevent)
                .SetEventAttribute("equipment_id", equipmentID)
                .Send((response) => {

                    if (!response.HasErrors)
                    {
                        request = false;

                        string json = response.ScriptData.JSON;

                        ResponseCharacterEquipUpgrade result = JsonUtility.FromJson<ResponseCharacterEquipUpgrade>(json);

                        // info is the record fetched before the request. On success its level is
                        // raised by one here so SetResultInfo shows the new level, and this
                        // happens before equipmentList is replaced below.
                        if (result.success)
                        {
                            textResultFailDescription.gameObject.SetActive(false);
                            info.upgradeValue++;
                            textResult.text = MonoSingleton<TextManager>.Instance.GetText("Ares_305");

                            SetResultInfo(info);
                        }
                        else
                        {
                            // The fail description starts hidden and is shown only when the
                            // reply's destroy flag is set.
                            textResult.text = MonoSingleton<TextManager>.Instance.GetText("Ares_306");
                            textResultFailDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_307");
                            textResultFailDescription.gameObject.SetActive(false);
                            if (result.destroy)
                                textResultFailDescription.gameObject.SetActive(true);

                            SetResultInfo(info);
                        }

                        // The character record is updated only when the reply includes one and
                        // that character exists locally; its data is copied into the existing
                        // object.
                        if (result.characterInfo != null && UserDataAccessor.currentUser.GetCharacterInfo(result.characterInfo.id) != null)
                        {
                            result.characterInfo.Load();
                            UserDataAccessor.currentUser.GetCharacterInfo(result.characterInfo.id).CopyValue(result.characterInfo);
                        }

                        // The whole list is replaced and each entry is loaded, so any item missing
                        // from the reply is absent afterwards. OnBtnResult and
                        // PopupEquipmentInfo.Refresh detect that through a null lookup.
                        UserDataAccessor.currentUser.equipmentList = result.equipmentList;

                        for (int i = 0; i < UserDataAccessor.currentUser.equipmentList.Count; i++)
                        {
                            UserDataAccessor.currentUser.equipmentList[i].Load();
                        }

                        // No local arithmetic is done on cash or on the stone count; both end up
                        // as whatever the reply carries.
                        UserDataAccessor.currentUser.cashValue = (ObscuredInt)result.cash;
                        Item item = UserDataAccessor.currentUser.GetItemByID(result.item.itemID);
                        item.CopyValue(result.item);

                        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);

                        // The result panel opens here, while this popup's own labels keep the old
                        // state until OnBtnResult runs Initialize again.
                        nodeResult.gameObject.SetActive(true);

                        GameConfigManager.Instance.SaveCharacterSlot();
                    }
                    else
                    {
                        request = false;

                        Debug.Log("Error Saving Player Data...");
                        Debug.Log(response.Errors.GetString("error"));

                        // When GetString("error") is not an empty string, each error entry goes to
                        // HandleErrorCode; otherwise the raw error JSON is passed.
                        if (response.Errors.GetString("error") != string.Empty)
                        {
                            foreach (KeyValuePair<string, object> keyValuePair in response.Errors.BaseData)
                            {
                                Debug.Log(string.Format("{0} : {1}", keyValuePair.Key, keyValuePair.Value));
                                if (keyValuePair.Key == "error")
                                {
                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
                                }
                                else
                                {
                                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(keyValuePair.Value.ToString());
                                }
                            }
                        }
                        else
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                    }
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
                });
        }
    }

    /// <summary>
    /// Resolves the grade's stone code to item data, then looks up the user's item by that data's
    /// num. Owning no such item counts as 0.
    /// </summary>
    public int GetUpgradeItemCount()
    {
        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);
        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(equipment.dbnumValue);

        string itemCode = "E_UpStone" + data.grade;
        ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData(itemCode);

        Item item = UserDataAccessor.currentUser.GetItem(itemData.num);
        if (item != null)
            return item.count;
        else
            return 0;
    }

    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called from the result panel. If the item is gone the popup closes; otherwise it redraws for
    /// the next attempt. In both cases the callback then runs, so the opener updates after this
    /// popup.
    /// </summary>
    public void OnBtnResult()
    {
        nodeResult.gameObject.SetActive(false);

        if (UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID) == null)
            gameObject.SetActive(false);
        else
            Initialize(equipmentID, refreshCallback);

        refreshCallback();
    }
}
