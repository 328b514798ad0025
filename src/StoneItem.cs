/*
 * Shows one stone entry in a selectable list: its grade name, comma-formatted count and icon.
 * Create instantiates the prefab, then stores the StoneInfo and the selection callback. OnSelect
 * plays a button sound, passes the stored info to the callback and shows this item's selection
 * marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoneItem : MonoBehaviour {

    public Text textName;

    public Text textCount;

    public GameObject nodeSelect;

    public Image imageStone;

    CALLBACK_SELECT_STONE callback;

    StoneInfo info;

    public static StoneItem Create(StoneInfo info, CALLBACK_SELECT_STONE callback_) {
        GameObject instance = Instantiate(ResourceLoader.Instance.LoadPrefab("StoneItem"));
        StoneItem script = instance.GetComponent<StoneItem>();
        script.Initialize(info, callback_);
        return script;
    }

    public void Initialize(StoneInfo info_, CALLBACK_SELECT_STONE callback_) {
        callback = callback_;
        this.info = info_;
        STONE_DATA data = DataManager.Instance.GetStoneData(this.info.stoneDBNum);
        // The stone grade value starts at 1, so grade 1 reads index 0 of TEXT_RAID_BOSS_GRADE. The
        // text for "Ares_16" is appended after it.
        textName.text = TextManager.Instance.GetText(Defines.TEXT_RAID_BOSS_GRADE[(int)data.stone - 1]) + TextManager.Instance.GetText("Ares_16");
        textCount.text = TextSupport.ToCommaString(this.info.currentCount);
        imageStone.sprite = ImageSupport.GetStoneSprite(info_.stoneDBNum);
        // The marker starts hidden. Within this class, only Initialize hides it again after
        // OnSelect has shown it.
        nodeSelect.gameObject.SetActive(false);
    }

    public void OnSelect() {
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Button);
        callback.Invoke(info);
        nodeSelect.SetActive(true);
    }
}
