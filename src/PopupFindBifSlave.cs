/*
 * Offers a challenge against a boss chosen by index and closes by itself after five seconds unless
 * the user picks an action first. SetPopup stores the index and starts the timer, and the
 * challenge button passes that index to BattleManager.StartBifSlave.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupFindBifSlave : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textChallenge;
    public Text textCancel;

    int dbnum;

    public void SetPopup(int bifSlaveIndex)
    {
        dbnum = bifSlaveIndex;

        gameObject.SetActive(true);

        BIF_BOSS_DATA data = MonoSingleton<DataManager>.Instance.GetBifBossData(bifSlaveIndex);

        textTitle.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_317"), data.name);
        textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_318"), data.name);
        textChallenge.text = MonoSingleton<TextManager>.Instance.GetText("Ares_6");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_299");

        // Stopping first restarts the timer if SetPopup is called while the popup is already open.
        // The object is activated above first because Unity cannot start a coroutine on an
        // inactive object.
        StopAllCoroutines();
        StartCoroutine(AutoCloseCoroutine());
    }

    IEnumerator AutoCloseCoroutine()
    {
        yield return new WaitForSeconds(5f);

        gameObject.SetActive(false);
    }

    public void OnBtnChallenge()
    {
        StopAllCoroutines();
        MonoSingleton<BattleManager>.Instance.StartBifSlave(dbnum);

        gameObject.SetActive(false);
    }

    public void OnBtnCancel()
    {
        StopAllCoroutines();

        gameObject.SetActive(false);
    }
}
