using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One drop pop-up queued by DropInfoUI: the item's icon, name and count, removed after a second.
/// </summary>
public class DropInfoModel : MonoBehaviour
{
    public Image imageItem;
    public Text textName;

    public void SetItem(int itemDBNum, int count)
    {
        ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData(itemDBNum);
        imageItem.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", itemData.index);
        textName.text = itemData.name + " x" + count;

        StartCoroutine(PopCoroutine());
    }

    IEnumerator PopCoroutine()
    {
        // Rises 100 units over one second from where DropInfoUI placed it, then goes away.
        float time = 0f;
        while (time < 1f)
        {
            time += Time.deltaTime;
            transform.localPosition += new Vector3(0f, 100f * Time.deltaTime, 0f);
            yield return null;
        }
        Destroy(gameObject);
    }
}
