/*
 * Runs a window with four tab toggles in which only the slave tab can be used. Awake sets the tab
 * labels once. Initialize fills each BifAriaSlaveItem row and selects the slave tab. Any toggle
 * change snaps back to that tab with a toast.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BifAriaUI : MonoBehaviour
{
    public Toggle toggleSlave;
    public Toggle togglePortal;
    public Toggle toggleTemple;
    public Toggle toggleCrafting;

    public Text textSlave;
    public Text textPortal;
    public Text textTemple;
    public Text textCrafting;

    public GameObject scrollSlave;
    public List<BifAriaSlaveItem> slaveList = new List<BifAriaSlaveItem>();

    private void Awake()
    {
        textSlave.text = MonoSingleton<TextManager>.Instance.GetText("Ares_280");
        textPortal.text = MonoSingleton<TextManager>.Instance.GetText("Ares_281");
        textTemple.text = MonoSingleton<TextManager>.Instance.GetText("Ares_282");
        textCrafting.text = MonoSingleton<TextManager>.Instance.GetText("Ares_283");
    }

    /// <summary>
    /// Rows get 1-based record numbers in list order, so slaveList[0] shows record 1.
    /// </summary>
    public void Initialize()
    {
        for (int i = 0; i < slaveList.Count; i++)
        {
            slaveList[i].Initialize(i + 1);
        }

        toggleSlave.isOn = true;
        togglePortal.isOn = false;
        toggleTemple.isOn = false;
        toggleCrafting.isOn = false;
    }

    /// <summary>
    /// Every toggle change forces the slave tab back on and the others off, then shows the Ares_162
    /// toast.
    /// </summary>
    public void OnToggle()
    {
        toggleSlave.isOn = true;
        togglePortal.isOn = false;
        toggleTemple.isOn = false;
        toggleCrafting.isOn = false;

        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_162"), 2.0f);
    }

    public void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }
}
