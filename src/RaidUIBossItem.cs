/*
 * Draws one boss slot on the raid screen. Initialize shows either the boss found for this
 * position, with grade, icon, level and a cleared mark, or a disabled placeholder with the region
 * number and configured wait, and then clears the highlight. OnBtnSelect passes the slot's index
 * to the callback, which calls SetSelected on each slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RaidUIBossItem : MonoBehaviour
{
    public GameObject nodeBoss;

    public Image imageBoss;
    public Image imageGrade;
    public Image imageBossIcon;

    public Text textGrade;

    public GameObject nodeSuccess;

    public GameObject nodeSelected;
    public GameObject nodeDisable;

    public Text textRegion;
    public Text textTime;
    public Text textLevel;

    int index;

    int raidBossDBNum = 0;

    CALLBACK_RAID_BOSS_SELECT callback;

    public void Initialize(int raidBossDbNum_, int index_, CALLBACK_RAID_BOSS_SELECT callback_)
    {
        this.callback = callback_;
        this.index = index_;
        this.raidBossDBNum = raidBossDbNum_;

        RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;
        // The boss shown is read from radarInfo.raidBoss at this index, not from the
        // raidBossDbNum_ argument.
        if (radarInfo.raidBoss[index] != -1)
        {
            this.nodeDisable.gameObject.SetActive(false);
            this.nodeBoss.gameObject.SetActive(true);
            RAID_BOSS_DATA data = MonoSingleton<DataManager>.Instance.GetRaidBossData(radarInfo.raidBoss[index]);
            imageGrade.sprite = ImageSupport.GetStoneSpriteRaidBoss(data.grade);
            // Grades start at 1, so grade 1 reads the first TEXT_RAID_BOSS_GRADE entry.
            textGrade.text = MonoSingleton<TextManager>.Instance.GetText(Defines.TEXT_RAID_BOSS_GRADE[data.grade - 1]);          

            imageBossIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.iconName, false);
            textLevel.text = "Lv." + data.level;

            if (radarInfo.raidClear[index])
            {
                this.nodeSuccess.SetActive(true);
            }
            else
            {
                this.nodeSuccess.SetActive(false);
            }
        }
        else
        {
            this.nodeDisable.gameObject.SetActive(true);
            this.textRegion.text = (index + 1) + MonoSingleton<TextManager>.Instance.GetText("Ares_46");

            DateTime raidBossTime;
            // Adding the configured seconds to a zero DateTime splits them into clock parts. For
            // example, 3725 shows "(1:2:5)", without zero padding, and waits of a day or more wrap
            // around.
            raidBossTime = new DateTime().AddSeconds((int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RaidBossTime" + (index + 1))));
            TimeSpan timeSpan = new TimeSpan();

            this.textTime.text = string.Format("({0}:{1}:{2})", raidBossTime.Hour, raidBossTime.Minute, raidBossTime.Second);
            this.nodeBoss.gameObject.SetActive(false);
        }

        this.SetSelected(false);
    }

    public void OnBtnSelect()
    {
        this.callback(index);
    }

    public void SetSelected(bool selected)
    {
        this.nodeSelected.SetActive(selected);
    }
}
