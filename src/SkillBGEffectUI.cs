using System.Collections;
using UnityEngine;

/// <summary>
/// Background dimming shown behind a monster skill description.
/// </summary>
public class SkillBGEffectUI : MonoBehaviour
{
    /// <summary>
    /// Shows the background again on each call and hides it once the monster description has slid
    /// in (0.25 s), stayed (1.5 s) and slid out (1 s).
    /// </summary>
    public void Set()
    {
        StopAllCoroutines();
        gameObject.SetActive(true);
        StartCoroutine(HideCoroutine());
    }

    IEnumerator HideCoroutine()
    {
        yield return new WaitForSeconds(2.75f);
        gameObject.SetActive(false);
    }
}
