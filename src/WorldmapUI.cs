/*
 * Names the world map from field _worldmapNum on Start; the back button hides the parent object,
 * closing the whole map view.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldmapUI : MonoBehaviour
{
	public int _worldmapNum;
	public Text _textWorldName;

	public void Start()
	{
		var fieldData = MonoSingleton<DataManager>.Instance.GetFieldData(_worldmapNum);
		_textWorldName.text = fieldData.name;
	}

	public void OnBtnBack()
	{
		transform.parent.gameObject.SetActive(false);
	}
}
