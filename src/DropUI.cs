/*
 * Pressing the button stops every coroutine on this object, including the fade in
 * VisibleCoroutine, and sets the canvas group fully opaque.
 */
using System.Collections;
using UnityEngine;

public class DropUI : MonoBehaviour
{
	public CanvasGroup canvasGroup;

	public void OnBtn()
	{
		StopAllCoroutines();
		canvasGroup.alpha = 1;
	}

	IEnumerator VisibleCoroutine()
	{		
		yield return new WaitForSeconds(2.5f);		

		float time = 1f;
		while(true)
		{
			time -= Time.deltaTime * 2f;					
			canvasGroup.alpha = time;

			if(time <= 0)
				canvasGroup.alpha = 0f;

			yield return null;
		}
	}	
}
