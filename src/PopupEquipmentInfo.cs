/*
 * Shows one piece of the user's equipment in a popup and passes on its actions: equipping goes to
 * the server, and upgrading opens PopupEquipmentUpgrade. Initialize stores the equipment and
 * character IDs and fills every label. SetStat and the button handlers look the current records up
 * again through those IDs in UserDataAccessor.currentUser. After a successful equip, the reply
 * replaces the user's character and equipment data, the character list and CharacterEquipmentUI
 * are rebuilt, and the popup closes. The upgrade popup calls Refresh when its result is dismissed.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class PopupEquipmentInfo : MonoBehaviour
{
    public Text textName;
    public Text textGrade;
    public Text textAvailable;

    public Text textAttack;
    public Text textAC;
    public Text textMR;
    public Text textHP;
    public Image imageAD;
    public Image imageMD;

    public Text textDescription;

    public List<Text> textOptionList;

    public Text textSetOption;

    public Text textEquip;
    public Text textUpgrade;
    public Text textEnchant;
    public Text textDecompose;

    public CharacterEquipmentUI equipmentUI;
    public PopupEquipmentUpgrade popupUpgrade;

    public Button btnUpgrade;

    /// <summary>
    /// Guards the equip request. It is set before sending and cleared in both branches of the
    /// callback, so presses made while a reply is pending send nothing.
    /// </summary>
    bool request = false;

    uint equipmentID = 0;
    uint characterID = 0;

    /// <summary>
    /// Expects the character to exist in currentUser and info to be in its equipment list, because
    /// SetStat looks the item up again by equipmentID. Refresh calls this again after an upgrade to
    /// redraw every label.
    /// </summary>
    public void Initialize(EquipmentInfo info, uint characterID_)
    {
        equipmentID = info.id;
        characterID = characterID_;

        CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
        CHARACTER_DATA characterData = MonoSingleton<DataManager>.Instance.GetCharacterData(characterInfo.dbNum);

        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(info.dbnumValue);

        textName.text = data.name + " +" + info.upgradeValue;
        textGrade.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_294"), data.grade);
        // An item whose job is None suits any character; otherwise its job must match the
        // character's job. The label's text key and colour show which case holds.
        if (data.job == EJob.None || data.job == characterData.job)
        {
            textAvailable.text = MonoSingleton<TextManager>.Instance.GetText("Ares_297");
            textAvailable.color = Defines.COLOR_MD;
        }
        else
        {
            textAvailable.text = MonoSingleton<TextManager>.Instance.GetText("Ares_298");
            textAvailable.color = Defines.COLOR_AD;
        }

        if (data.attackType == EAttackType.AD)
        {
            imageAD.gameObject.SetActive(true);
            imageMD.gameObject.SetActive(false);
        }
        else
        {
            imageAD.gameObject.SetActive(false);
            imageMD.gameObject.SetActive(true);
        }

        SetStat();

        textDescription.text = data.description;

        // Accessories cannot be upgraded from here. Every other type sets the button back to
        // interactable, which matters because the same popup is reused for different items.
        if (data.type == EquipmentType.Accessory)
            btnUpgrade.interactable = false;
        else
            btnUpgrade.interactable = true;

        if (info.equippedCharacter != 0)
            textEquip.text = MonoSingleton<TextManager>.Instance.GetText("Ares_296");
        else
            textEquip.text = MonoSingleton<TextManager>.Instance.GetText("Ares_290");

        for (int i=0; i< textOptionList.Count; i++)
        {
            textOptionList[i].text = string.Empty;
        }

        textSetOption.text = string.Empty;

        textUpgrade.text = MonoSingleton<TextManager>.Instance.GetText("Ares_291");
        textEnchant.text = MonoSingleton<TextManager>.Instance.GetText("Ares_292");
        textDecompose.text = MonoSingleton<TextManager>.Instance.GetText("Ares_293");
    }

    /// <summary>
    /// Each of the four stat labels first gets its base value. Then the upgrade bonus, summed over
    /// levels 1 to upgradeValue, is applied only to the first positive stat in the order attack,
    /// AC, MR, HP. For example, base attack 100 at +2 with EW_UpValue1 = 5 and EW_UpValue2 = 8
    /// shows 113, while AC, MR and HP stay at their base values.
    /// </summary>
    public void SetStat()
    {
        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);
        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(equipment.dbnumValue);

        textAttack.text = data.attack.ToCommaString();
        textAC.text = data.ac.ToCommaString();
        textMR.text = data.mr.ToCommaString();
        textHP.text = data.hp.ToCommaString();

        if (data.attack > 0)
        {
            double attack = data.attack;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                // Each bonus is parsed as a float and truncated toward zero, so a stored 7.9 adds
                // 7. Attack reads the EW_UpValue keys, while AC, MR and HP all share the
                // ED_UpValue keys.
                attack += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("EW_UpValue" + i));
            }

            textAttack.text = attack.ToCommaString();
        }
        else if (data.ac > 0)
        {
            double ac = data.ac;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                ac += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textAC.text = ac.ToCommaString();
        }
        else if (data.mr > 0)
        {
            double mr = data.mr;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                mr += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textMR.text = mr.ToCommaString();
        }
        else if (data.hp > 0)
        {
            double hp = data.hp;

            for (int i = 1; i <= equipment.upgradeValue; i++)
            {
                hp += (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("ED_UpValue" + i));
            }

            textHP.text = hp.ToCommaString();
        }
    }

    /// <summary>
    /// Sends a character_equip event for the stored character and item. The reply carries the new
    /// state of that character and of the whole equipment list.
    /// </summary>
    public void OnBtnEquip()
    {
        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);
        EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData(equipment.dbnumValue);

        CharacterInfo characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

        // The soul-level limit for the item's part is checked only when the item is not on any
        // character. It comes before the request guard, so this toast can show even while a reply
        // is pending.
        if (equipment.equippedCharacter == 0 && characterInfo.soulLevelValue < equipmentUI.GetLimitSoulLevel(data.part))
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_300"), 2f);
            return;
        }

        if (request) return;

        request = true;

        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);

        new LogEventRequest()
            .SetEventKey("character_equip")
            .SetEventAttribute("character_id", characterID)
            .SetEventAttribute("equipment_id", equipmentID)
            .Send((response) => {

                if (!response.HasErrors)
                {
                    request = false;

                    string json = response.ScriptData.JSON;

                    ResponseCharacterEquip result = JsonUtility.FromJson<ResponseCharacterEquip>(json);

                    result.characterInfo.Load();

                    // CopyValue writes into the character object that currentUser already holds.
                    // The equipment list, by contrast, is replaced as a whole, and Load is called
                    // on each entry.
                    UserDataAccessor.currentUser.GetCharacterInfo(characterID).CopyValue(result.characterInfo);
                    UserDataAccessor.currentUser.equipmentList = result.equipmentList;

                    for (int i = 0; i < UserDataAccessor.currentUser.equipmentList.Count; i++)
                    {
                        UserDataAccessor.currentUser.equipmentList[i].Load();
                    }

                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);

                    MonoSingleton<BattleManager>.Instance._battleUI.RefreshCharacterList(characterID);

                    GameConfigManager.Instance.SaveCharacterSlot();

                    equipmentUI.Initialize(characterID);

                    // The popup closes only on success; on an error it stays open so the user can
                    // press again.
                    gameObject.SetActive(false);
                }
                else
                {
                    request = false;

                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));

                    // When GetString("error") is not an empty string, every entry of the error
                    // data is passed to HandleErrorCode. Otherwise the raw error JSON is passed
                    // instead.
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

    public void OnBtnUpgrade()
    {
        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);

        // At +9 a toast is shown instead of opening the upgrade popup, and that popup refuses +9
        // as well.
        if (equipment.upgradeValue >= 9)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_308"), 2f);
        }
        else
        {
            popupUpgrade.gameObject.SetActive(true);
            // Refresh is passed as the callback, so when the upgrade result is dismissed, this
            // popup and equipmentUI are redrawn from the new data.
            popupUpgrade.Initialize(equipmentID, Refresh);
        }
    }

    public void OnBtnEnchant()
    {
        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_162"), 2f);
    }

    public void OnBtnDecompose()
    {
        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_162"), 2f);
    }

    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        EquipmentInfo equipment = UserDataAccessor.currentUser.GetEquipmentInfo(equipmentID);

        // A null record means the item is no longer in the user's equipment list, for example
        // after an upgrade reply that did not include it. In that case the popup closes rather
        // than showing data that no longer exists.
        if (equipment == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Initialize(equipment, characterID);
        }

        equipmentUI.Initialize(characterID);
    }
}
