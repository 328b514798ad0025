/*
 * Fills one row of a skill list from either active skill data or passive data, chosen by
 * isActiveSkill. Create instantiates the prefab and calls Initialize. Initialize sets the icon,
 * name, description and an optional CC line, resets the icon to opaque and hides the level
 * requirement. Disable can be called afterwards to dim the icon and show a required level, and
 * calling Initialize again undoes that.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoItem : MonoBehaviour {
    public Image imageSkill;

    public Text textName;

    public Text textDescription;

    public Text textCCDescription;

    public Text textRequireLevel;

    public static SkillInfoItem Create(int skillDBNum,  bool isActiveSkill, CharacterInfo info) {
        GameObject itemObject = Instantiate(ResourceLoader.Instance.LoadPrefab("SkillInfoItem"));
        SkillInfoItem script = itemObject.GetComponent<SkillInfoItem>();
        script.Initialize(skillDBNum, isActiveSkill, info);
        return script;
    }

    public void Initialize(int skillDBNum, bool isActiveSkill, CharacterInfo info) {
        // Active and passive skills come from separate tables, so the same skillDBNum is looked up
        // in a different table in each branch.
        if (isActiveSkill) {
            SKILL_DATA data = DataManager.Instance.GetSkillData(skillDBNum);
            // Only -1 counts as no CC here. The CC text object is hidden rather than emptied.
            if (data.ccNum != -1) {
                CC_DATA ccData = DataManager.Instance.GetCCData(data.ccNum);
                textCCDescription.gameObject.SetActive(true);
                textCCDescription.text = ccData.description;
            } else {
                textCCDescription.gameObject.SetActive(false);
            }

            textName.text = data.name;

            // 거머리 스킬일 경우 값 계산 보여주기
            if(data.skillID == (int)ESkillID.Spirit)
            {
                if(data.skillLevel == 1)
                {
                    // This is the same kill-count suffix as in SkillDescriptionUI, with both
                    // factors truncated to int first. For example, killCountValue 3 with script
                    // value "10" shows 30.
                    textName.text = data.name + " <color=yellow>" + string.Format(TextManager.Instance.GetText("Ares_213"), (int)info.killCountValue * (int)float.Parse(DataManager.Instance.GetGameScriptData("SpuitSkill1Value"))) + "</color>";
                }
                else if (data.skillLevel == 2)
                {
                    textName.text = data.name + " <color=yellow>" + string.Format(TextManager.Instance.GetText("Ares_213"), (int)info.killCountValue * (int)float.Parse(DataManager.Instance.GetGameScriptData("SpuitSkill2Value"))) + "</color>";
                }
                else if (data.skillLevel == 3)
                {
                    textName.text = data.name + " <color=yellow>" + string.Format(TextManager.Instance.GetText("Ares_213"), (int)info.killCountValue * (int)float.Parse(DataManager.Instance.GetGameScriptData("SpuitSkill3Value"))) + "</color>";
                }
            }


            textDescription.text = data.description;
            textRequireLevel.gameObject.SetActive(false);
            imageSkill.sprite = SpriteManager.Instance.GetSprite("UI", data.iconImage, false);
            // The icon colour is reset to opaque because Disable lowers its alpha and an item may
            // be initialised again.
            imageSkill.color = new Color(1f, 1f, 1f, 1f);
        }
        else {
            PASSIVE_DATA data = DataManager.Instance.GetPassiveData(skillDBNum);
            if (data.ccNum != -1) {
                CC_DATA ccData = DataManager.Instance.GetCCData(data.ccNum);
                textCCDescription.gameObject.SetActive(true);
                textCCDescription.text = ccData.description;
            } else {
                textCCDescription.gameObject.SetActive(false);
            }

            imageSkill.sprite = SpriteManager.Instance.GetSprite("UI", data.iconImage, false);
            imageSkill.color = new Color(1f, 1f, 1f, 1f);

            textName.text = data.name;
            textDescription.text = data.description;
            
            textRequireLevel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Call this after Initialize, because Initialize hides textRequireLevel. For example, level 15
    /// shows "15Lv" over an icon at half alpha.
    /// </summary>
    public void Disable(int level) {
        imageSkill.color = new Color(1f, 1f, 1f, 0.5f);
        textRequireLevel.gameObject.SetActive(true);
        textRequireLevel.text = level + "Lv";
    }
}
