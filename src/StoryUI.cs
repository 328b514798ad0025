using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoryUI : MonoBehaviour 
{
    public Text				textStory;
	public CanvasGroup canvasGroup;
	private int storyIndex = 0;
	private float time;
	private List<STORY_DATA> storyData = new List<STORY_DATA>();
	public List<GameObject> imageList = new List<GameObject>();
	float waitTime = 2f;
	bool wait = false;

	public void SetStoryUI(int stage)
	{
        storyData   = MonoSingleton<DataManager>.Instance.GetStoryData(stage);
		storyIndex = 0;
        // Needs at least one story entry for the stage; an empty list throws here.
        textStory.text      = storyData[storyIndex].text;
		this.gameObject.SetActive (true);
		for (int i = 0; i < imageList.Count; i++) {
			imageList [i].gameObject.SetActive (false);
		}
		if (storyData [storyIndex].imageIndex != 0) {
			imageList [storyData [storyIndex].imageIndex-1].SetActive (true);
		}
		StartCoroutine (StoryCoroutine());
	}

	IEnumerator StoryCoroutine()
	{
		// Waits one frame before the first fade step.
		yield return null;
		time = waitTime;
		wait = false;
		while (true) {
			time -= Time.deltaTime;
			// The first half of waitTime fades in: alpha goes from 0 at time 2 to 1 at time 1.
			if (time >= waitTime * 0.5f) {
				canvasGroup.alpha = 1f - ((time - waitTime * 0.5f) / (waitTime * 0.5f));
			} else {


                if (!wait) {
                    // Holds the text fully visible for 3 seconds once per entry, then fades out
                    // over the remaining second. A tap during the hold or the fade clears the
                    // flag, so the next entry gets its own hold.
                    wait = true;
                    yield return new WaitForSeconds (3f);
                }
                canvasGroup.alpha = time / (waitTime * 0.5f);
			}
			if (time <= 0f) {
				OnBtn ();
				wait = false;
			}
			yield return null;
		}
	}

    public void OnBtn()
    {
		// Resets the timer and the hold, so a manual tap restarts the fade for the next entry.
		time = waitTime;
		wait = false;
		if(storyIndex >= storyData.Count - 1)
        {
			this.gameObject.SetActive (false);
			StopAllCoroutines ();
			MonoSingleton<BattleManager>.Instance.StoryEnd ();
        }
        else
        {
            storyIndex++;
            // imageIndex is 1-based and 0 means no picture; every picture is hidden before one is
            // chosen.
            if (storyData [storyIndex].imageIndex != 0) {
				for (int i = 0; i < imageList.Count; i++) {
					imageList [i].gameObject.SetActive (false);
				}
				imageList [storyData [storyIndex].imageIndex-1].SetActive (true);
			} else
            {
				for (int i = 0; i < imageList.Count; i++) {
					imageList [i].gameObject.SetActive (false);
				}
			}
            textStory.text = storyData[storyIndex].text;
        }
    }
}
