/*
 * Shows a pop-up that describes one skill, using skill data from DataManager and optional CC data.
 * Create and CreateMonster each instantiate the same prefab and call the matching Initialize
 * method, which fills the texts and then calls StartAnimation. StartAnimation stops any running
 * coroutine, resets alpha and starts one of two timed sequences: a blink and fade for player
 * skills, or a slide-in, hold and fade-out for monster skills. Both sequences end by deactivating
 * the object, so each later StartAnimation call reactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SkillDescriptionUI : MonoBehaviour {
    public Text textSkillName;
    public Text textSkillDescription;
    public Text textCC;
    public Image imageMonster;

    public CanvasGroup group;

    /// <summary>
    /// The monster variant slides between these two points along x only, since y and z are the same
    /// in both.
    /// </summary>
    public readonly Vector3 startMonsterPos = new Vector3(-200f,-39f,0f);
    public readonly Vector3 targetMonsterPos = new Vector3(131f, -39f, 0f);
    public readonly Vector3 startPos = new Vector3(463f, -442f, 0f);
    public readonly Vector3 targetPos = new Vector3(463f, -442f, 0f);

    public static SkillDescriptionUI Create(int skillDBNum, CharacterInfo info) {
        // Initialize runs right after Instantiate, so the texts are filled before the pop-up
        // renders its first frame.
        GameObject prefab = Instantiate(ResourceLoader.Instance.LoadPrefab("SkillDescriptionUI"));
        SkillDescriptionUI script = prefab.GetComponent<SkillDescriptionUI>();
        script.Initialize(skillDBNum, info);
        return script;
    }

    public static SkillDescriptionUI CreateMonster(int skillDBNum) {
        GameObject prefab = Instantiate(ResourceLoader.Instance.LoadPrefab("SkillDescriptionUI"));
        SkillDescriptionUI script = prefab.GetComponent<SkillDescriptionUI>();
        script.InitializeMonster(skillDBNum);
        return script;
    }

    public void Initialize(int skillDBNum, CharacterInfo info) {
        // The monster image is hidden here and shown by InitializeMonster, so one instance can
        // switch between the two modes.
        imageMonster.gameObject.SetActive(false);
        transform.localPosition = targetPos;
        SKILL_DATA data = DataManager.Instance.GetSkillData(skillDBNum);
        textSkillName.text = data.name;

        // 거머리 스킬 증가값
        if(data.skillID == (int)ESkillID.Spirit)
        {
            // Only levels 1, 2 and 3 get the yellow suffix, and each level reads its own script
            // value; any other level keeps the plain name.
            if (data.skillLevel == 1)
            {
                // killCountValue and the parsed script value are each truncated to int before they
                // are multiplied. For example, 7.9 kills and "2.5" give 7 * 2 = 14. float.Parse
                // throws if the script value is not a number.
                textSkillName.text = data.name + " <color=yellow>" + string.Format(TextManager.Instance.GetText("Ares_213"), (int)info.killCountValue * (int)float.Parse(DataManager.Instance.GetGameScriptData("SpuitSkill1Value"))) + "</color>";
            }
            else if (data.skillLevel == 2)
            {
                textSkillName.text = data.name + " <color=yellow>" + string.Format(TextManager.Instance.GetText("Ares_213"), (int)info.killCountValue * (int)float.Parse(DataManager.Instance.GetGameScriptData("SpuitSkill2Value"))) + "</color>";
            }
            else if (data.skillLevel == 3)
            {
                textSkillName.text = data.name + " <color=yellow>" + string.Format(TextManager.Instance.GetText("Ares_213"), (int)info.killCountValue * (int)float.Parse(DataManager.Instance.GetGameScriptData("SpuitSkill3Value"))) + "</color>";
            }
        }


        textSkillDescription.text = data.description;
        // Both 0 and -1 mean there is no CC entry. The CC text is emptied rather than hidden, so
        // text from an earlier skill does not stay on screen.
        if (data.ccNum != 0 && data.ccNum != -1) {
            CC_DATA ccData = DataManager.Instance.GetCCData(data.ccNum);
            textCC.text = ccData.description;
        } else {
            textCC.text = string.Empty;
        }
        StartAnimation(false);
    }

    public void InitializeMonster(int skillDBNum) {
        imageMonster.gameObject.SetActive(true);
        transform.localPosition = targetPos;
        SKILL_DATA data = DataManager.Instance.GetSkillData(skillDBNum);
        textSkillName.text = data.name;
        textSkillDescription.text = data.description;
        if (data.ccNum != 0 && data.ccNum != -1) {
            CC_DATA ccData = DataManager.Instance.GetCCData(data.ccNum);
            textCC.text = ccData.description;
        } else {
            textCC.text = string.Empty;
        }
        StartAnimation(true);
    }

    public void StartAnimation(bool isMonster) {
        // Stopping running coroutines first makes a re-initialised pop-up restart its timeline
        // instead of running two sequences at once.
        StopAllCoroutines();
        // Alpha 1 matters for the monster path, which never raises alpha before its fade. The
        // player path sets alpha to 0 straight away.
        group.alpha = 1f;
        gameObject.SetActive(true);
        if(isMonster) {
            StartCoroutine(MoveCoroutine());
        } else {
            StartCoroutine(AlphaCoroutine());
        }
    }

    /// <summary>
    /// Timeline: hidden for 0.25 s, fully visible for 0.8 s, then a linear fade over 0.25 s before
    /// deactivation. For example, 0.1 s into the fade, alpha is 0.6.
    /// </summary>
    IEnumerator AlphaCoroutine() {
        group.alpha = 0f;
        yield return new WaitForSeconds(0.25f);
        group.alpha = 1f;
        yield return new WaitForSeconds(0.8f);
        float time = 0f;
        while(true) {
            time += Time.deltaTime;
            group.alpha = 1f - (time / 0.25f);
            if(time >= 0.25f) {
                gameObject.SetActive(false);
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator MoveCoroutine() {
        // Waits one frame, so for that frame the pop-up stays at the targetPos set by
        // InitializeMonster.
        yield return null;
        float time = 0f;
        while(true) {
            // time is scaled to run from 0 to 1 over 0.25 s, so the slide-in finishes after a
            // quarter second.
            time += Time.deltaTime / 0.25f;
            transform.localPosition = Vector3.Lerp(startMonsterPos, targetMonsterPos, time);
            if(time >= 1f) {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        time = 0f;
        while(true) {
            time += Time.deltaTime;
            group.alpha = 1 - (time / 3f);
            // Here time is in plain seconds. Vector3.Lerp clamps t to 1, so the slide back is done
            // after one second while the alpha fade runs the full 3 seconds.
            transform.localPosition = Vector3.Lerp(targetMonsterPos, startMonsterPos, time);
            if(time >= 3f) {
                gameObject.SetActive(false);
                yield break;
            }
            yield return null;
        }
        
    }
}
