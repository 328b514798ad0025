/*
 * Drives the raid entry card: it allows entering once the player's highest stage reaches the
 * RaidStage script value, and it shows and collects magi produced by placed stones. Initialize
 * runs on every enable and after each successful collect; Update recomputes the pending magi every
 * frame from the stone inventory and the server time. OnBtnGet sends a stone_get event to
 * GameSparks, replaces the user's magi, radar info and total acquired magi from the reply, and
 * reports that total to a leaderboard. The request flag stops a second collect while one is
 * pending.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class RaidItem : MonoBehaviour {

	public Button btnEnter;
	public Button btnGet;
	public Text textTitle;
	public Text textDescription;
	public Text textGainMagi;
    public GameObject nodeLimit;
    public Text textLimit;
    public Spine.Unity.SkeletonAnimation effectCollect;

    public Text textEnter;
    public Text textGet;

    private bool request = false;

    public void OnEnable()
    {
        Initialize();
    }

    public void Initialize()
    {
        textEnter.text = MonoSingleton<TextManager>.Instance.GetText("Ares_28");
        textGet.text = MonoSingleton<TextManager>.Instance.GetText("Ares_30");
        // RaidStage is parsed as a float and truncated, e.g. "30.0" gives 30; entry opens when
        // this is at or below maxStageValue.
        int stageValue = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RaidStage"));

        if (stageValue <= (int)UserDataAccessor.currentUser.maxStageValue)
		{
            btnEnter.interactable = true;
			textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_26");
            textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_29");
			textGainMagi.text = MonoSingleton<TextManager>.Instance.GetText("Ares_31") +"("+TextSupport.ToCommaString(UserDataAccessor.currentUser.radarInfo.accumulatedMagi)+")";
            nodeLimit.gameObject.SetActive(false);
            // The collect button is enabled only when accumulated magi is above 0.
            if(UserDataAccessor.currentUser.radarInfo.accumulatedMagi > 0)
            {
                btnGet.interactable = true;
            }
            else
            {
                btnGet.interactable = false;
            }
		} 
		else 
		{
			// Locked state: entry is disabled and the limit node shows the required stage.
			btnEnter.interactable = false;
			textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_29");
            textLimit.text = stageValue + "Stage " + MonoSingleton<TextManager>.Instance.GetText("Ares_27");
            nodeLimit.gameObject.SetActive(true);

            var serverTime = TimeManager.Instance.GetTime();
            RadarInfo radarInfo = UserDataAccessor.currentUser.radarInfo;
            var startTime = new System.DateTime(radarInfo.raidStartTime);
            var span = TimeSupport.GetTimeSpan(startTime, serverTime);
           
            // raidStartTime is read as DateTime ticks; a positive value switches the description
            // to a different localized text.
            if (radarInfo.raidStartTime > 0)
            {
                System.TimeSpan timeToCollect = TimeSupport.GetTimeSpan(new System.DateTime(radarInfo.raidStartTime), TimeManager.Instance.GetTime());
                textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_32");
            }
        }
    }

    private void Update()
    {
        // Pending magi starts from the amount the server already accumulated, and each placed
        // stone then adds what it produced since its start time.
        double acquireMagi = UserDataAccessor.currentUser.radarInfo.accumulatedMagi;
        //여그서 스톤 수급
        for (int i = 0; i < UserDataAccessor.currentUser.radarInfo.stoneInventory.Count; ++i)
        {
            StoneInfo info = UserDataAccessor.currentUser.radarInfo.stoneInventory[i];
            if (info == null)
                continue;

            // A slotIndex of -1 marks a stone that is not placed, and such a stone adds nothing.
            if (info.slotIndex != -1)
            {
                // The rate per second is count divided by the StoneTime script value; e.g. count
                // 60 and StoneTime 3600 give 60 / 3600 per second.
                float magiRatio = info.count / float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("StoneTime"));
                System.TimeSpan timeToCollect = TimeSupport.GetTimeSpan(new System.DateTime(info.startTime), TimeManager.Instance.GetTime());
                if (timeToCollect.TotalSeconds > 0)
                {
                    // Seconds already counted in elapsedSecond are subtracted; e.g. 7200 seconds
                    // at 60 / 3600 gives 120, but a currentCount of 50 caps the addition at 50.
                    var total = timeToCollect.TotalSeconds - info.elapsedSecond;
                    int second = (int)total;
                    int count = (int)(second * magiRatio);
                    // Both values are truncated, so nothing is added until at least one whole
                    // second and one whole unit have accrued.
                    if (second >= 1 && count >= 1)
                    {
                        if (count >= info.currentCount)
                        {
                            acquireMagi += info.currentCount;
                        }
                        else
                        {
                            acquireMagi += count;
                        }
                    }
                }
            }
        }

        int stageValue = (int)float.Parse(MonoSingleton<DataManager>.Instance.GetGameScriptData("RaidStage"));

        // Only the unlocked state is refreshed each frame; a locked card keeps the text that
        // Initialize set.
        if (stageValue <= (int)UserDataAccessor.currentUser.maxStageValue)
        {
            btnEnter.interactable = true;
            textGainMagi.text = MonoSingleton<TextManager>.Instance.GetText("Ares_31") + "(" + TextSupport.ToCommaString(acquireMagi) + ")";
            if (acquireMagi > 0)
            {
                btnGet.interactable = true;
            }
            else
            {
                btnGet.interactable = false;
            }
        }
    }

	public void OnBtnGet()
    {
        // Only one collect request runs at a time; the flag is cleared in both response branches.
        if (request)
        {
            return;
        }
        request = true;

        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(true);
        var stoneGet = new LogEventRequest();
        stoneGet.SetEventKey("stone_get");
        stoneGet.Send((response) =>
        {
            if (!response.HasErrors)
            {
                request = false;
                var scriptData = response.ScriptData.JSON;
                ResponseStoneGet retCollectRadar = JsonUtility.FromJson<ResponseStoneGet>(scriptData);

                double oldMagi = UserDataAccessor.currentUser.magi;
                // The server's magi string replaces the local value, and the collect animation
                // plays only when that value went up.
                UserDataAccessor.currentUser.magi = System.Double.Parse(retCollectRadar.magi);
                
                // radarInfo is replaced wholesale, and LoadTime runs on the new object before
                // Initialize reads from it.
                UserDataAccessor.currentUser.radarInfo = retCollectRadar.radarInfo;
                UserDataAccessor.currentUser.radarInfo.LoadTime();

                if (oldMagi < UserDataAccessor.currentUser.magi)
                {
                    this.effectCollect.state.SetAnimation(0, "animation", false);
                }
                try
                {
                    // totalAcquireMagi arrives as a string, is parsed as a double and rounded to a
                    // long by Convert.ToInt64; a score of 0 is not reported.
                    long score = System.Convert.ToInt64(double.Parse(retCollectRadar.totalAcquireMagi));
                    UserDataAccessor.currentUser.totalAcquireMagi = score;
                    if (score != 0)
                    {
                        Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER", (bool success) =>
                        {
                        });
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
                Initialize();
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            }
            else
            {
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));
                request = false;
                if (response.Errors.GetString("error") != string.Empty)
                {
                    foreach (var error in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", error.Key, error.Value));

                        if (error.Key == "error")
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(error.Value.ToString());
                        }
                    }
                }
                else
                {
                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                }

            }

            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
        });
    }

	public void OnBtnEnter()
	{
        // The raid UI is initialized before it is activated, with its stone management panel
        // hidden.
        MonoSingleton<BattleManager>.Instance._battleUI._raidUI.Initialize();
		MonoSingleton<BattleManager>.Instance._battleUI._raidUI.stoneManagementUI.gameObject.SetActive (false);
		MonoSingleton<BattleManager>.Instance._battleUI._raidUI.gameObject.SetActive (true);
	}

    public void OnLimit()
    {
        // Repeats the locked message from textLimit in a toast.
        MonoSingleton<BattleManager>.Instance.ShowToast(textLimit.text,2);
    }
}
