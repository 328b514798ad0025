/*
 * Shows a short explanation toast above a tapped stat. Each OnBtnExplain handler looks up its own
 * text key, places nodeToast over the target and restarts ToastCoroutine, which hides the toast
 * after two seconds. The handlers differ only in the key they pass to TextManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExplainToast : MonoBehaviour
{
    public Text textExplain;
    public GameObject nodeToast;

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnBtnExplainTap(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_125");
        // Places the toast 0.5 world units above the target, keeping the target's x and forcing z
        // to 0.
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        // Stopping the earlier coroutine first gives each tap a full two seconds. For example, if
        // a second stat is tapped 1.5 s after the first, the first coroutine would otherwise hide
        // the new toast only 0.5 s later.
        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }

    public void OnBtnExplainAC(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_128");
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }

    public void OnBtnExplainMR(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_129");
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }

    public void OnBtnExplainMD(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_127");
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }
    public void OnBtnExplainAD(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_126");
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }
    public void OnBtnExplainAS(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_167");
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }

    public void OnBtnExplainHP(Transform target)
    {
        nodeToast.gameObject.SetActive(true);
        textExplain.text = MonoSingleton<TextManager>.Instance.GetText("Ares_130");
        nodeToast.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.5f, 0);

        StopAllCoroutines();
        StartCoroutine(ToastCoroutine());
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shortens how
    /// long the toast stays visible.
    /// </summary>
    IEnumerator ToastCoroutine()
    {
        nodeToast.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        nodeToast.gameObject.SetActive(false);
    }
}
