/*
 * Labels the region with field _fieldNum's name on Start and hands a clicked zone's field number
 * to the zone info panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionUI : MonoBehaviour
{
	public int _fieldNum;
	public Text _textRegionName;
	public ZoneInfoUI _zoneInfoUI;

	public void Start()
	{
		var fieldData = MonoSingleton<DataManager>.Instance.GetFieldData(_fieldNum);
		_textRegionName.text = fieldData.name;
	}

	public void OnClickZone(int fieldNum)
	{
		_zoneInfoUI.SetZone(fieldNum);
	}
}
