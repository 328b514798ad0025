/*
 * Shows the result popup for a boss given by index. Its button closes the popup, switches the
 * battle UI to the character view, sets the battle state to wait for an enemy and shows the
 * loading node, in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBifAriaResult : MonoBehaviour {

    public Text textTitle;
    public Text textDescription;
    public Text textConfirm;

    public void SetResult(int bifBossIndex)
    {
        gameObject.SetActive(true);
        BIF_BOSS_DATA data = DataManager.Instance.GetBifBossData(bifBossIndex);
        textTitle.text = string.Format(TextManager.Instance.GetText("Ares_309"), data.name);
        int index = 310;
        // The description key is offset from 310 by the boss grade, so grade 1 reads "Ares_310"
        // and grade 3 reads "Ares_312".
        textDescription.text = TextManager.Instance.GetText("Ares_" + (index + data.grade - 1));
        textConfirm.text = TextManager.Instance.GetText("Ares_197");
    }

    public void OnBtnStage()
    {
        gameObject.SetActive(false);
        BattleManager.Instance._battleUI.OnBtnCharacter();
        BattleManager.Instance.state = BattleState.WaitEnemy;
        BattleManager.Instance._battleUI._nodeLoading.gameObject.SetActive(true);
    }
}
