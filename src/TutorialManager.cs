/*
 * Drives a numbered tutorial over the battle UI. StartTutorial places a circle or square highlight
 * and the dialog from tutorialFocusPos, runs that step's UI setup, and types the step's text with
 * PlayText. Until the typing ends, dialogEnd blocks OnBtn and OnBtnBG. After that, the highlighted
 * button, a background tap or LongPress advances the step through NextStep. NextStep saves the new
 * index on the user and either starts the next step or closes the tutorial when the data table has
 * no entry for it. Most advances go through NextStepProcess, which also reports the cleared step
 * to the server.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 튜토리얼 진행을 표시하는 기능이 들어있는 클래스
/// </summary>
public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Layout of one step. pos and size place the circle, with size as its scale, or the square,
    /// with size as its sizeDelta. rotateZ turns only the circle, and posY sets the dialog's
    /// vertical position.
    /// </summary>
    [System.Serializable]
    public struct TUTORIAL_INFO
    {
        public Vector2 pos;
        public Vector2 size;
        public bool isCircle;
        public float rotateZ;
        public float posY;
        public Vector2 dialogPos;
    }
    public List<TUTORIAL_INFO> tutorialFocusPos = new List<TUTORIAL_INFO>();

    public GameObject nodeCircle;
    public GameObject nodeSquare; // 튜토리얼에서 강조시키고자 하는 영역에 대한 UI
    public GameObject nodeDialog; // 튜토리얼 대사에 대한 UI
    public Text textDescription; // 대사
    public GatchaListItem gatchaItem;

    private int currentTutorialIndex; // 현재 튜토리얼 인덱스
    private bool dialogEnd;

    public void StartTutorial(int tutorialIndex) //튜토리얼이 시작되었을 때 호출
    {
        // Index 0 is treated as the first step and written back to the user, so a new user starts
        // at step 1.
        if(tutorialIndex == 0)
        {
            tutorialIndex = 1;
            UserDataAccessor.currentUser.tutorialIndex = tutorialIndex;
        }
        // Steps are numbered from 1 while the list is zero-based, so step 10 reads
        // tutorialFocusPos[9].
        TUTORIAL_INFO info = tutorialFocusPos[tutorialIndex - 1];
        currentTutorialIndex = tutorialIndex;
        nodeDialog.transform.localPosition = new Vector3(0.0f, info.posY);

        if (info.isCircle) //원 모양의 튜토리얼
        {
            nodeCircle.gameObject.SetActive(true);
            nodeSquare.gameObject.SetActive(false);
            nodeCircle.transform.localScale = info.size;
            nodeCircle.transform.localPosition = info.pos;
            nodeCircle.transform.localEulerAngles = new Vector3(0.0f, 0.0f, info.rotateZ);
        }
        else //사각 모양의 튜토리얼
        {
            nodeCircle.gameObject.SetActive(false);
            nodeSquare.gameObject.SetActive(true);
            nodeSquare.transform.GetComponent<RectTransform>().sizeDelta = info.size;
            nodeSquare.transform.localPosition = info.pos;
        }

        TUTORIAL_DATA data = MonoSingleton<DataManager>.Instance.GetTutorialData(tutorialIndex);

        textDescription.text = data.desription;
        // Cleared right after being set because PlayText types the text in again from empty.
        textDescription.text = string.Empty;

        // Per-step setup on entry: step 1 calls the options panel's OnBtnClose and step 2 opens
        // the gacha through OnBtnGacha. Steps 3 and 10 hide parts of their UI here, and PlayText
        // shows them again after a delay.
        switch (currentTutorialIndex)
        {
            case 1:
                MonoSingleton<BattleManager>.Instance._battleUI.optionUI.OnBtnClose();
                break;
            case 2:
                MonoSingleton<BattleManager>.Instance._battleUI.OnBtnGacha();
                break;
            case 3:
                nodeDialog.gameObject.SetActive(false);
                nodeSquare.gameObject.SetActive(false);
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                break;
            case 10:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[3].OnBtnSelectCharacter();
                nodeCircle.gameObject.SetActive(false);
                break;
            case 11:
                break;
            case 12:
                break;
            case 13:
                break;
            case 14:
                break;
            case 15:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[0].OnBtnInfo();
                break;
            case 16:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[0].OnBtnInfo();
                break;
            case 17:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[0].OnBtnInfo();			    
                MonoSingleton<BattleManager>.Instance._battleUI.characterInfoUI.OnBtnUpgrade();
                break;
            case 18:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[0].OnBtnInfo();
                MonoSingleton<BattleManager>.Instance._battleUI.characterInfoUI.OnBtnPromotion();
                break;
        }

        // NextStep saves this again when the tutorial ends.
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);

        // Stops any typing still running for the previous step before the new text starts, so two
        // coroutines never append to the same label.
        StopAllCoroutines();
        dialogEnd = false;
        StartCoroutine(PlayText(data.desription));
    }

    private IEnumerator PlayText(string story)
    {
        dialogEnd = false;
        
        yield return null;
        // Step 3 waits five seconds and step 10 two seconds before the hidden highlight and dialog
        // return and the typing begins.
        if (currentTutorialIndex == 3)
        {
            yield return new WaitForSeconds(5.0f);
            nodeSquare.gameObject.SetActive(true);
            nodeDialog.gameObject.SetActive(true);
        }
        else if (currentTutorialIndex == 10)
        {
            yield return new WaitForSeconds(2.0f);
            nodeCircle.gameObject.SetActive(true);
        }
        
        // One character per wait. A WaitForSeconds shorter than a frame still resumes no sooner
        // than the next frame, so a 100-character line takes at least 100 frames.
        for (int i = 0; i < story.Length; i++)
        {
            textDescription.text = textDescription.text + story[i];
            yield return new WaitForSeconds(0.01f);
        }
        // Only from here on do button and background taps take effect for this step.
        dialogEnd = true;
    }

    /// <summary>
    /// Handles a tap on the highlighted target. Each step with actions presses the matching game
    /// button for the player and then advances. Steps without actions ignore the tap and wait for
    /// OnBtnBG or LongPress.
    /// </summary>
    public void OnBtn()
    {
        if (dialogEnd == false) return;
        switch (currentTutorialIndex)
        {
            case 1:
                MonoSingleton<BattleManager>.Instance._battleUI.OnBtnGacha();
                NextStepProcess();
                break;
            case 2:
                gatchaItem.OnBtnBuy();
                NextStepProcess();
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            case 6:
                break;
            case 7:
                MonoSingleton<BattleManager>.Instance._battleUI.gatchaResultUI.OnBtnClose();
                NextStepProcess();
                break;
            case 8:
                MonoSingleton<BattleManager>.Instance._battleUI.OnBtnCharacter();
                NextStepProcess();
                break;
            case 9:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[3].OnBtnSelectCharacter();
                
                    NextStepProcess();
                break;
            case 10:

                // Adds the first owned character not yet in the squad and advances through
                // NextStep, without the server report that NextStepProcess sends. If every
                // character is already in the squad, nothing happens and the step stays.
                for (int i = 0; i < UserDataAccessor.currentUser.characterList.Count; i++)
                {
                    if (UserDataAccessor.currentUser.IsCharacterEnter(UserDataAccessor.currentUser.characterList[i].id) == false)
                    {
                        MonoSingleton<BattleManager>.Instance.OnSquadAdd(UserDataAccessor.currentUser.characterList[i].id);
                        NextStep();
                        break;
                    }
                }
                break; 
            case 11:
                Debug.Log("11ActiveSkill");
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[1].OnBtnActiveSkill();
                NextStepProcess();
                break;
            case 12:
                break;
            case 13:
                break;
            case 14:
                MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[0].OnBtnInfo();
                NextStepProcess();
                break;
            case 15:
                break;
            case 16:
                Debug.Log("OnbtnUpgrade");
                MonoSingleton<BattleManager>.Instance._battleUI.characterInfoUI.OnBtnUpgrade();
                NextStepProcess();
                break;
            case 17:
                Debug.Log("OnbtnPromotion");
                MonoSingleton<BattleManager>.Instance._battleUI.characterInfoUI.OnBtnPromotion();
                NextStepProcess();
                break;
            case 18:
                MonoSingleton<BattleManager>.Instance._battleUI.characterInfoUI.OnBtnClose();
                NextStepProcess();
                break;
        }
    }

    /// <summary>
    /// Background taps advance only steps 3, 4, 5, 6, 13 and 15, each with the server report.
    /// </summary>
    public void OnBtnBG()
    {
        if (dialogEnd == false) return;
        switch (currentTutorialIndex)
        {
            case 1:
                break;
            case 2:
                break;
            case 3:
                NextStepProcess();
                break;
            case 4:
                NextStepProcess();
                break;
            case 5:
                NextStepProcess();
                break;
            case 6:
                NextStepProcess();
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                break;
            case 10:
                break;
            case 11:
                break;
            case 12:
                break;
            case 13:
                NextStepProcess();
                break;
            case 14:
                break;
            case 15:
                NextStepProcess();
                break;
            case 16:
                break;
            case 17:
                break;
            case 18:
                break;
        }
    }

    public void NextStep()
    {
        // The new index is stored on the user before the existence check, so it is saved even when
        // it is one past the last step.
        currentTutorialIndex++;
        UserDataAccessor.currentUser.tutorialIndex = currentTutorialIndex;
        Debug.Log(string.Empty + currentTutorialIndex);
        if (MonoSingleton<DataManager>.Instance.ExistTutorial(UserDataAccessor.currentUser.tutorialIndex) == false)
        {
            // Past the last step, the tutorial object is hidden and BattleManager's state is set
            // to WaitEnemy.
            gameObject.SetActive(false);
            MonoSingleton<BattleManager>.Instance.state = BattleState.WaitEnemy;
            Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
        }
        else
        {
            StartTutorial(currentTutorialIndex);
        }
    }

    /// <summary>
    /// Only step 12 reacts: it opens the first portrait's menu and advances without the server
    /// report.
    /// </summary>
    public void LongPress()
    {
        if (currentTutorialIndex == 12)
        {
            MonoSingleton<BattleManager>.Instance._battleUI._suqadUI.portraits[0].nodeMenu.SetActive(true);
            NextStep();
        }
    }

    public void NextStepProcess()
    {
        NextStepRequest();
    }

    /// <summary>
    /// NextStep has already raised currentTutorialIndex, so the value sent is the next step, as
    /// the user's tutorialIndex holds it. For example, clearing step 2 sends 3.
    /// </summary>
    public void NextStepRequest()
    {
        NextStep();
        new LogEventRequest().SetEventKey("tutorial_clear")
            .SetEventAttribute("tutorialIndex", currentTutorialIndex).Send((response) =>
            {
                // A successful reply needs no handling, since the step has already advanced
                // locally.
                if (!response.HasErrors)
                {
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                    Debug.Log(response.Errors.GetString("error"));
                    if (response.Errors.GetString("error") != string.Empty)
                    {
                        // Each error value goes to HandleErrorCode whatever its key; with no error
                        // string, the whole error JSON is passed instead.
                        foreach (KeyValuePair<string, object> pair in response.Errors.BaseData)
                        {
                            Debug.Log(string.Format("{0} : {1}", pair.Key, pair.Value));
                            if (pair.Key == "error")
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                            }
                        }
                    }
                    else
                    {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                    }
                }
            });
    }
}
