/*
 * Shows one equipment entry as an icon and a "+upgrade" label, and Create instantiates the prefab
 * and then calls Initialize. Only the id is kept, so GetInfo, GetUpgrade, GetGrade and Refresh
 * re-read the current user's record and reflect later changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentItem : MonoBehaviour
{
	public Image imageEquip;
	public Text textUpgrade;
	

	private uint id;
	/// <summary>
	/// Invoked with this item's id when the button is pressed; it is set by Initialize, and
	/// invoking it while null throws a NullReferenceException.
	/// </summary>
	private CALLBACK_EQUIPMENT callback;   


	public static EquipmentItem Create( EquipmentInfo info, CALLBACK_EQUIPMENT callback_ )
	{
		var itemObject = GameObject.Instantiate( MonoSingleton<ResourceLoader>.Instance.LoadPrefab("EquipmentItem") );
		var item = itemObject.GetComponent<EquipmentItem>();

		item.Initialize( info, callback_ );

		return item;
	}

	public void Initialize( EquipmentInfo info, CALLBACK_EQUIPMENT callback_ )
	{		
		callback = callback_;

		id = info.id;

		EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData((int)info.dbnumValue);

		imageEquip.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);	

		textUpgrade.text = "+" + info.upgradeValue;
	}

	public void OnBtn()
	{  
		callback( GetID() );
	}

	public uint GetID()
	{
		return id;
	}

	public EquipmentInfo GetInfo()
	{
		return UserDataAccessor.currentUser.GetEquipmentInfo( id );
	}

	public int GetUpgrade()
	{
		EquipmentInfo info = GetInfo();
		return (int)info.upgradeValue;
	}

	public int GetGrade()
	{
		EquipmentInfo info = GetInfo();

		EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData((int)info.dbnumValue);

		return data.grade;
	}

	public void Refresh()
	{
		// Looks the record up again by id, so an upgrade made elsewhere appears here once Refresh
		// runs.
		EquipmentInfo info = GetInfo();

		EQUIPMENT_DATA data = MonoSingleton<DataManager>.Instance.GetEquipmentData((int)info.dbnumValue);

		imageEquip.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", data.icon, false);	

		textUpgrade.text = "+" + info.upgradeValue;
	}
}
