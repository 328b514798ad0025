using UnityEngine;

/// <summary>
/// Hero screen opened from the hero list. The detail panel shows the hero; the upgrade, promotion
/// and equipment tabs and the soul reset popup all work on the hero last set here.
/// </summary>
public class CharacterInfoUI : MonoBehaviour
{
    public CharacterInfoDetailUI detailUI;

    public CharacterUpgradeUI upgradeUI;
    public CharacterPromotionUI promotionUI;
    public CharacterEquipmentUI equipmentUI;

    /// <summary>
    /// Tab markers: shown while the upgrade or promotion tab is open. The tabs clear them when they
    /// close.
    /// </summary>
    public GameObject imageUpgrade;
    public GameObject imagePromotion;

    public PopupSoulReset popupSoulReset;
    /// <summary>
    /// Shared by the upgrade and promotion tabs to confirm using heroes that carry soul levels.
    /// </summary>
    public PopupCautionSoulTransition popupSoulTransition;

    private uint characterID;

    /// <summary>
    /// Also called by the tabs and the soul reset popup when they change the hero, so the panel
    /// shows the hero's new state.
    /// </summary>
    public void SetCharacterInfo(uint characterID_)
    {
        characterID = characterID_;

        detailUI.gameObject.SetActive(true);
        detailUI.SetCharacterInfo(characterID);
    }

    /// <summary>
    /// Upgrade and promotion are tabs: opening one closes the other.
    /// </summary>
    public void OnBtnUpgrade()
    {
        promotionUI.gameObject.SetActive(false);
        imagePromotion.SetActive(false);

        upgradeUI.gameObject.SetActive(true);
        upgradeUI.Initialize(characterID);
        imageUpgrade.SetActive(true);
    }

    public void OnBtnPromotion()
    {
        upgradeUI.gameObject.SetActive(false);
        imageUpgrade.SetActive(false);

        promotionUI.gameObject.SetActive(true);
        promotionUI.Initialize(characterID);
        imagePromotion.SetActive(true);
    }

    public void OnBtnEquipment()
    {
        equipmentUI.gameObject.SetActive(true);
        equipmentUI.Initialize(characterID);
    }

    public void OnBtnSoulReset()
    {
        popupSoulReset.gameObject.SetActive(true);
        popupSoulReset.SetPopup(UserDataAccessor.currentUser.GetCharacterInfo(characterID), this);
    }

    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }
}
