/*
 * Queues dropped items and shows them one at a time. AddDropItem appends, and Update spawns a
 * DropInfoModel for the oldest item whenever the timer passes popTime, placing it 150 units above
 * this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropInfoUI : MonoBehaviour
{
	public List<Item> dropList = new List<Item>();	

	private float popTime = 0.4f;
	/// <summary>
	/// Starting at popTime lets the first queued item pop on the first frame, and later items
	/// follow about 0.4 s apart.
	/// </summary>
	private float timer = 0.4f;

    public void AddDropItem(Item item)
    {
		dropList.Add(item);
    }

	public void Update()
	{
		if(dropList.Count > 0)
		{
			timer += Time.deltaTime;
			if(timer > popTime)
			{
				PopItem ();
				timer = 0;
			}
		}
	}

	private void PopItem()
	{
		GameObject loadModel = MonoSingleton<ResourceLoader>.Instance.LoadPrefab("DropInfoModel");
		DropInfoModel popModel = GameObject.Instantiate(loadModel).GetComponent<DropInfoModel>();			
		popModel.SetItem(dropList[0].itemDBNum, dropList[0].count);					
		popModel.transform.SetParent(transform);
		popModel.transform.localScale = Vector3.one;
		popModel.transform.localPosition = new Vector3(0, 150, 0);

		dropList.RemoveAt(0);		
	}	
}
