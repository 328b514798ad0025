/*
 * Shows a confirm dialog and resets it to the quit view on every enable. When quitApplication is
 * set, confirm swaps the quit view for a save view and then quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupToMain : MonoBehaviour
{
    public bool quitApplication;

    public GameObject nodeQuit;
    public GameObject nodeSave;
    public UnityEngine.UI.Text textDescription;
    public UnityEngine.UI.Text textConfirm;
    public UnityEngine.UI.Text textCancel;

    public void OnEnable()
    {
        nodeQuit.SetActive(true);
        nodeSave.SetActive(false);
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_234");
        textCancel.text = MonoSingleton<TextManager>.Instance.GetText("Ares_94");
    }
    public void OnBtnConfirm()
    {
        // With quitApplication off, confirm does nothing.
        if (quitApplication)
        {
            textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_93");
            nodeQuit.SetActive(false);
            nodeSave.SetActive(true);

            StartCoroutine(QuitCoroutine());
        }
    }

    IEnumerator QuitCoroutine()
    {
        // Waiting one frame lets the swapped text and save node be drawn before Application.Quit
        // runs.
        yield return null;

        Application.Quit();
    }

    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }
}
