/*
 * Shows a text toast for a given time. Show restarts the display at full opacity, and the hide
 * coroutine waits the time minus 0.5 seconds, fades out over the last 0.5 seconds and then
 * deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToastUI : MonoBehaviour {

    public Text textString;
    public CanvasGroup group;

    public void Show(string text, float time)
    {
        gameObject.SetActive(true);
        textString.text = text;
        // This stops an earlier toast's fade, so each Show gets its full time.
        StopAllCoroutines();
        group.alpha = 1;
        StartCoroutine(HideCoroutine(time));
    }

    IEnumerator HideCoroutine(float hideTime)
    {
        float time = 0.5f;
        yield return new WaitForSeconds(hideTime - time);
        while (true)
        {
            // Alpha equals the seconds left in the fade, so 0.2 seconds into the fade gives 0.3.
            time -= Time.deltaTime;
            group.alpha = time;
            if(time <= 0)
            {
                group.alpha = 0;
                break;
            }
            yield return null;
        }
        gameObject.SetActive(false);
    }
}
