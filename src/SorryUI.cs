/*
 * Each time the panel is enabled its button hides and comes back three seconds later; pressing it
 * closes the panel.
 */
using System.Collections;
using UnityEngine;

public class SorryUI : MonoBehaviour 
{
	public GameObject nodeButton;

	public void OnEnable()
	{
		nodeButton.gameObject.SetActive(false);
		StartCoroutine(ShowCoroutine());
	}

	IEnumerator ShowCoroutine()
	{
		yield return new WaitForSeconds(3);
		nodeButton.gameObject.SetActive(true);
	}
	public void OnBtn()
	{
		gameObject.SetActive(false);
	}

}
