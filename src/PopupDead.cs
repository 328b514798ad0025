/*
 * Drives the death popup's two panels. Each enable resets it to the death panel, and DeadRevival
 * swaps in the revival panel. RevivalConfirm only closes the popup, while DeadConfirm and
 * RevivalTown change to the town scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDead : MonoBehaviour {

    public GameObject nodeDead;
    public GameObject nodeRevival;

    public void OnEnable() {
        nodeDead.SetActive(true);
        nodeRevival.SetActive(false);
    }

    public void DeadConfirm()
    {
        GameManager.Instance.ChangeScene(EScene.Town);
    }

    public void DeadRevival()
    {
        nodeDead.SetActive(false);
        nodeRevival.SetActive(true);
    }

    public void RevivalConfirm()
    {
        // The price entry is parsed as a float and truncated, so a non-numeric entry throws before
        // the popup closes.
        int price = (int)float.Parse(DataManager.Instance.GetGameScriptData("RevivalPrice"));
        this.gameObject.SetActive(false);
    }

    public void RevivalTown()
    {
        GameManager.Instance.ChangeScene(EScene.Town);
    }



}
