/*
 * Shows a job passive level-up by comparing the previous and current levels. It loads job skill
 * data for both levels, writes the level labels, and fills names and the description from a
 * per-job localized text. The previous-level name is written up to three times: per-job text plus
 * the level, cleared at level 0, then replaced by the previous skill description when that data
 * exists. The last rule that applies wins.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupPassiveOpen : MonoBehaviour {
    public Text textTitle;
    public Text textPassiveName;
    public Text textPassivePrevLevel;
    public Text textPassiveNextLevel;
    public Text textPassivePrevName;
    public Text textPassiveNextName;
    public Text textDescription;
    public List<Image> imagePassive = new List<Image>();

    public void SetPopup(EJob job, int currentPassiveLevel)
    {
        gameObject.SetActive(true);

        // At level 1 this asks for level 0, which may have no data. The null check further down
        // covers that case.
        var prevJobSkillData = MonoSingleton<DataManager>.Instance.GetJobSkillData(job, currentPassiveLevel - 1);
        var jobSkillData = MonoSingleton<DataManager>.Instance.GetJobSkillData(job, currentPassiveLevel);

        textPassivePrevLevel.text = "Lv " + (currentPassiveLevel - 1);
        textPassiveNextLevel.text = "Lv " + currentPassiveLevel;

        // The current level's data is used without a null check, so it must exist.
        textPassiveNextName.text = jobSkillData.description;

        // Every case follows the same pattern with a different text key. A job not listed leaves
        // these three labels unchanged.
        switch(job)
        {
            case EJob.Tanker:
                textPassivePrevName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_70") + (currentPassiveLevel - 1);
                // Removing " Lv" turns a text such as "X Lv" into "X". The previous-name label
                // above keeps it, so level 3 shows "X Lv2".
                textPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_70").Replace(" Lv", string.Empty);
                textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_156"), MonoSingleton<TextManager>.Instance.GetText("Ares_70").Replace(" Lv", string.Empty));
                break;

            case EJob.Warrior:
                textPassivePrevName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_71") + (currentPassiveLevel - 1);
                textPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_71").Replace(" Lv", string.Empty);
                textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_156"), MonoSingleton<TextManager>.Instance.GetText("Ares_71").Replace(" Lv", string.Empty));
                break;

            case EJob.Mage:
                textPassivePrevName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_72") + (currentPassiveLevel - 1);
                textPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_72").Replace(" Lv", string.Empty);
                textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_156"), MonoSingleton<TextManager>.Instance.GetText("Ares_72").Replace(" Lv", string.Empty));
                break;

            case EJob.Ranger:
                textPassivePrevName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_73") + (currentPassiveLevel - 1);
                textPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_73").Replace(" Lv", string.Empty);
                textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_156"), MonoSingleton<TextManager>.Instance.GetText("Ares_73").Replace(" Lv", string.Empty));
                break;

            case EJob.Priest:
                textPassivePrevName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_74") + (currentPassiveLevel - 1);
                textPassiveName.text = MonoSingleton<TextManager>.Instance.GetText("Ares_74").Replace(" Lv", string.Empty);
                textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_156"), MonoSingleton<TextManager>.Instance.GetText("Ares_74").Replace(" Lv", string.Empty));
                break;
        }

        // At level 1 the previous name is cleared. The check below can still overwrite it if
        // level-0 data exists.
        if(currentPassiveLevel - 1 == 0)
        {
            textPassivePrevName.text = string.Empty;
        }

        // When previous data exists, its description replaces whatever the switch or the level
        // check wrote.
        if(prevJobSkillData != null)
        {
            textPassivePrevName.text = prevJobSkillData.description;
        }
    }

    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }
}
