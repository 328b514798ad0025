/*
 * Sets a gauge's fill fraction, from 0 to 1, and its label text together.
 */
using UnityEngine;
using UnityEngine.UI;

public class GageUI : MonoBehaviour
{
	public Image gage;	
	public Text gageValue;

	public void SetGageValue(float value, string valueText)
	{
		gage.fillAmount = value;
		gageValue.text = valueText;
	}	
}
