/*
 * Shows a tip from DataManager each time it is enabled; SetDuration hides the object after the
 * given number of seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour {

	public Text textTip;

	public void OnEnable()
	{
		textTip.text = DataManager.Instance.GetTipData ();
	}

	public void SetDuration(float time)
	{
		StartCoroutine (TimeCoroutine (time));
	}

	IEnumerator TimeCoroutine(float time)
	{
		yield return new WaitForSeconds (time);
		this.gameObject.SetActive (false);
	}
}
