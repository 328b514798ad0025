/*
 * Fades a scrollbar's background and handle once scrolling stops: each value change resets a
 * timer, and Update drives both images' alpha from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarController : MonoBehaviour {

    public Image imageBG;
    public Image imageBtn;

    float timer;

	public void OnValueChanged () {
		// Restarting at zero restores full opacity for another second.
		timer = 0;
        imageBG.gameObject.SetActive(true);
	}

    void Update()
    {
        timer += Time.deltaTime;
        // Alpha stays 1 for the first second, then falls linearly to 0 by two seconds, so at 1.5 s
        // it is 0.5; the timer is pinned at 2 so it stops growing.
        if (timer >= 2)
        {
            imageBG.color = new Color(imageBG.color.r, imageBG.color.g, imageBG.color.b, 0);
            // The handle takes the background's RGB, not its own, with the same alpha.
            imageBtn.color = new Color(imageBG.color.r, imageBG.color.g, imageBG.color.b, 0);
            timer = 2;
        }
        else if(timer >= 1)
        {
            imageBG.color = new Color(imageBG.color.r, imageBG.color.g, imageBG.color.b, 2 - timer);
            imageBtn.color = new Color(imageBG.color.r, imageBG.color.g, imageBG.color.b, 2 - timer);
        }
        else
        {
            imageBG.color = new Color(imageBG.color.r, imageBG.color.g, imageBG.color.b, 1);
            imageBtn.color = new Color(imageBG.color.r, imageBG.color.g, imageBG.color.b, 1);
        }

    }
}
