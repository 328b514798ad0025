/*
 * Keeps nodeButton hidden for three seconds each time the panel is enabled. Login only closes the
 * panel, while cancel closes it and tells the GameSpark initializer that the login was cancelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewServerUI : MonoBehaviour
{
    public GameObject nodeButton;

    public void OnEnable()
    {
        nodeButton.gameObject.SetActive(false);

        StartCoroutine(ShowCoroutine());
    }

    IEnumerator ShowCoroutine()
    {
        yield return new WaitForSeconds(3f);
        nodeButton.gameObject.SetActive(true);
    }

    public void OnBtnLogin()
    {
        gameObject.SetActive(false);
    }

    public void OnBtnCancel()
    {
        gameObject.SetActive(false);

        MonoSingleton<SystemInitializerGameSpark>.Instance.ProcessOriginalLoginCancel();

    }
}
