/*
 * Toggles a scroll area between two preset heights and keeps its width. It also swaps which button
 * is visible, so only the opposite action is offered.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpreadScroll : MonoBehaviour {
    public Button btnSpread;
    public Button btnFold;
    public RectTransform scrollRect;
    public float scrollHeightSpread;
    public float scrollHeightFold;

    public void OnBtnSpread() {
        btnSpread.gameObject.SetActive(false);
        btnFold.gameObject.SetActive(true);
        // Only the height changes; sizeDelta.x is written back unchanged.
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, scrollHeightSpread);
    }

    public void OnBtnFold() {
        btnSpread.gameObject.SetActive(true);
        btnFold.gameObject.SetActive(false);
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, scrollHeightFold);
    }
}
