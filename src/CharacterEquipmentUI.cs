/*
 * Runs the equipment screen for one character. Initialize stores the character id and syncs the
 * scroll list of EquipmentItem objects with the user's equipment: it creates items that are
 * missing and destroys items for equipment no longer owned. It then sorts the list, marks slots
 * locked by soul level, draws the six slot icons and sets the card image. The six per-slot arrays
 * are indexed by casting the index to EquipmentPart. Clicks on a slot or a list item both open
 * PopupEquipmentInfo. Closing refreshes CharacterInfoUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class CharacterEquipmentUI : MonoBehaviour
{
    public CharacterInfoUI characterInfoUI;

    /// <summary>
    /// Lock overlay for each slot, shown by CheckLimit while the character's soul level is below
    /// that part's requirement.
    /// </summary>
    public GameObject[] nodeLimit = new GameObject[6]; //0~5

    public Text[] textLimit = new Text[6];
    public Image[] imageEquipment = new Image[6];

    public Text[] textUpgrade = new Text[6];

    public Text[] textPartname = new Text[6];

    public GameObject nodeScrollView;

    public PopupEquipmentInfo infoPopup;
    public List<EquipmentItem> equipmentList = new List<EquipmentItem>();

    public Image imageCharacter;

    /// <summary>
    /// Set by Initialize; every other method reads the character through this id, so Initialize
    /// must run first.
    /// </summary>
    private uint characterID;
    public void Initialize(uint characterID_)
    {
        characterID = characterID_;
        SetText();
        // Adds an item for each owned equipment that has no item with the same id yet. The id
        // check is a linear scan, so the pass costs owned count times item count.
        for (int i = 0; i < UserDataAccessor.currentUser.equipmentList.Count; i++)
        {
            bool exist = false;
            EquipmentInfo equipment = UserDataAccessor.currentUser.equipmentList[i];

            for (int j = 0; j < equipmentList.Count; j++)
                if (equipmentList[j].GetID() == equipment.id)
                    exist = true;

            if (!exist)
            {
                EquipmentItem item = EquipmentItem.Create(equipment, CallbackEquipmentSelected);
                equipmentList.Add(item);
                item.transform.SetParent(nodeScrollView.transform);
            }
        }

        // Walks backwards so that RemoveAt does not skip the next item. Items whose id
        // GetEquipmentInfo no longer finds are destroyed.
        for (int i = equipmentList.Count - 1; i >= 0; i--)
        {
            if (UserDataAccessor.currentUser.GetEquipmentInfo(equipmentList[i].GetID()) == null)
            {
                Destroy(equipmentList[i].gameObject);
                equipmentList.RemoveAt(i);
            }
        }

        Sort();

        CheckLimit();

        RefreshEquipment();

        var characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);
        var data = MonoSingleton<DataManager>.Instance.GetCharacterData(characterInfo.dbNum);

        imageCharacter.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.cardImage);
    }

    /// <summary>
    /// Labels each slot by casting its index to EquipmentPart; None leaves the label as it is.
    /// </summary>
    private void SetText()
    {
        for (int i = 0; i < textPartname.Length; i++)
        {
            switch ((EquipmentPart)i)
            {
                case EquipmentPart.Weapon:
                    textPartname[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_284");
                    break;
                case EquipmentPart.Body:
                    textPartname[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_285");
                    break;
                case EquipmentPart.Ring:
                    textPartname[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_287");
                    break;
                case EquipmentPart.Belt:
                    textPartname[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_288");
                    break;
                case EquipmentPart.Hat:
                    textPartname[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_286");
                    break;
                case EquipmentPart.Neck:
                    textPartname[i].text = MonoSingleton<TextManager>.Instance.GetText("Ares_289");
                    break;
                case EquipmentPart.None:
                    break;
            }
        }
    }

    /// <summary>
    /// Hides all six icons first, then shows slot i only when characterInfo.equipment[i] holds a
    /// non-zero equipment id. The character's equipment array must not be longer than
    /// imageEquipment.
    /// </summary>
    private void RefreshEquipment()
    {
        var characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

        for (int i = 0; i < this.imageEquipment.Length; i++)
        {
            this.imageEquipment[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < characterInfo.equipment.Length; i++)
        {
            if (characterInfo.equipment[i] != 0)
            {
                this.imageEquipment[i].gameObject.SetActive(true);
                EquipmentInfo info = UserDataAccessor.currentUser.GetEquipmentInfo(characterInfo.equipment[i]);
                // dbnumValue selects the static equipment row for the icon, and upgradeValue is
                // shown as "+N".
                EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData((int)info.dbnumValue);
                imageEquipment[i].sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon);
                textUpgrade[i].text = "+" + info.upgradeValue;
            }
            else
            {
                this.imageEquipment[i].gameObject.SetActive(false);

            }
        }
    }



    /// <summary>
    /// Orders by upgrade, then grade, then id, all descending. For example, items with upgrades 3,
    /// 3 and 1 and grades 2, 5 and 9 list as +3 grade 5, then +3 grade 2, then +1. Calling
    /// SetAsLastSibling in that order makes the scroll view order match.
    /// </summary>
    public void Sort()
    {
        var orderedList = equipmentList.OrderByDescending(item => item.GetUpgrade()).ThenByDescending(item => item.GetGrade()).ThenByDescending(item => item.GetID());

        var list = orderedList.ToList();

        for (int i = 0; i < list.Count; ++i)
        {
            list[i].transform.SetAsLastSibling();
            list[i].Refresh();

            // Resets scale and position, which are not normalised when new items are reparented in
            // Initialize.
            if (!list[i].transform.localScale.Equals(Vector3.one))
                list[i].transform.localScale = Vector3.one;
            if (!list[i].transform.localPosition.Equals(Vector3.zero))
                list[i].transform.localPosition = Vector3.zero;

            //캐릭터 착용 여부에 따른 리스트 표시
            if (list[i].GetInfo().equippedCharacter != 0)   //착용중
                list[i].gameObject.SetActive(false);
            else
                list[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For each slot, shows the required soul level in the Ares_295 format and shows the overlay
    /// while the character is below it. For example, a requirement of 30 at soul level 25 keeps the
    /// slot locked.
    /// </summary>
    public void CheckLimit()
    {
        var characterInfo = UserDataAccessor.currentUser.GetCharacterInfo(characterID);

        for (int i = 0; i < nodeLimit.Length; i++)
        {
            var value = GetLimitSoulLevel((EquipmentPart)i);

            var limitText = MonoSingleton<TextManager>.Instance.GetText("Ares_295");
            limitText = string.Format(limitText, value);

            textLimit[i].text = limitText;

            if ((int)characterInfo.soulLevelValue >= value)
                nodeLimit[i].gameObject.SetActive(false);
            else
                nodeLimit[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reads the per-part script value as a float and truncates it. None and any value outside the
    /// six parts give 99999. The starting 10000 is always overwritten.
    /// </summary>
    public int GetLimitSoulLevel(EquipmentPart part)
    {
        int limitSoulLevel = 10000;
        switch (part)
        {
            case EquipmentPart.Weapon:
                limitSoulLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_WeaponSlot"));
                break;
            case EquipmentPart.Body:
                limitSoulLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_BodySlot"));
                break;
            case EquipmentPart.Ring:
                limitSoulLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_RingSlot"));
                break;
            case EquipmentPart.Belt:
                limitSoulLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_BeltSlot"));
                break;
            case EquipmentPart.Hat:
                limitSoulLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_HatSlot"));
                break;
            case EquipmentPart.Neck:
                limitSoulLevel = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("E_NeckSlot"));
                break;
            case EquipmentPart.None:
                limitSoulLevel = 99999;
                break;
            default:
                limitSoulLevel = 99999;
                break;
        }

        return limitSoulLevel;
    }

    /// <summary>
    /// Refreshes the character info panel before hiding, so equipment changes made here show there.
    /// </summary>
    public void OnBtnClose()
    {
        characterInfoUI.SetCharacterInfo(characterID);
        this.gameObject.SetActive(false);
    }

    public void OnBtnHelp()
    {

    }

    /// <summary>
    /// A filled slot opens the info popup for its equipment id; an empty slot (id 0) does nothing.
    /// </summary>
    public void OnBtnEquipment(int index)
    {
        var equipmentID = UserDataAccessor.currentUser.GetCharacterInfo(characterID).equipment[index];

        if (equipmentID != 0)
            CallbackEquipmentSelected(equipmentID);

        switch ((EquipmentPart)index)
        {
            case EquipmentPart.Weapon:
                break;
            case EquipmentPart.Body:
                break;
            case EquipmentPart.Ring:
                break;
            case EquipmentPart.Belt:
                break;
            case EquipmentPart.Hat:
                break;
            case EquipmentPart.Neck:
                break;
            case EquipmentPart.None:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Also passed to EquipmentItem.Create as the list-item click callback. The popup gets the
    /// equipment info together with this screen's character id.
    /// </summary>
    public void CallbackEquipmentSelected(uint id)
    {
        infoPopup.gameObject.SetActive(true);
        infoPopup.Initialize(UserDataAccessor.currentUser.GetEquipmentInfo(id), this.characterID);
    }
}
