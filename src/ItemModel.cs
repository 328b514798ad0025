/*
 * Animates a pooled pickup icon that shows either a gold amount or an item or equipment sprite.
 * SetItem or SetEquipment chooses which child node is visible and resets colors. Move then places
 * the icon and runs MoveCoroutine, whose path depends on whether item is null and equipment is
 * false. Both paths end by setting moveEnd and handing the object back through
 * ObjectPoolManager.ReturnItem. OnItemAcquire acts only once moveEnd is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ItemModel : MonoBehaviour
{
	public Text textItemCount;

	public GameObject node;

	public Image nodeNormal;

	public Image nodeElite;

	public Image nodeUpgrade;

	public Image nodePromotion;

	public Image nodeEquipment;

	public GameObject nodeGold;

	public GameObject nodeTextGold;

	public Text textGold;

	private bool moveEnd;

	private bool end;

	private Transform parent;

	private Item item;

	/// <summary>
	/// Equipment pickups have no item, so this flag sends them along the item path in MoveCoroutine
	/// rather than the gold path.
	/// </summary>
	private bool equipment;

	private CALLBACK_ACQUIRE_ITEM callback;

	public void SetItem(string itemIndex, double count, Transform target, Item item_)
	{
		equipment = false;
		item = item_;
		parent = target;
		nodeNormal.gameObject.SetActive(false);
		nodeElite.gameObject.SetActive(false);
		nodeUpgrade.gameObject.SetActive(false);
		nodePromotion.gameObject.SetActive(false);
		nodeEquipment.gameObject.SetActive(false);
		// Colors are reset to opaque because the final fade of a previous use leaves them
		// transparent on a reused object.
		nodeNormal.color = new Color(1f, 1f, 1f, 1f);
		nodeElite.color = new Color(1f, 1f, 1f, 1f);
		nodePromotion.color = new Color(1f, 1f, 1f, 1f);
		nodeUpgrade.color = new Color(1f, 1f, 1f, 1f);
		nodeEquipment.color = new Color(1f, 1f, 1f, 1f);
		nodeGold.SetActive(false);
		// A null item means a gold pickup: only the gold node is shown, with count formatted. Its
		// text stays hidden until MoveCoroutine reveals it.
		if (item == null)
		{
			nodeGold.SetActive(true);
			nodeTextGold.SetActive(false);
			textGold.text = TextSupport.ToFormatString(count);
			return;
		}
		nodeTextGold.SetActive(false);
		// Known currency indices get their fixed node. Any other index is looked up by
		// item.itemDBNum and shown as a half-size equipment sprite.
		switch (itemIndex)
		{
		case "GradeStone":
			nodePromotion.gameObject.SetActive(true);
			break;
		case "UpStone":
			nodeUpgrade.gameObject.SetActive(true);
			break;
		case "Ticket1":
			nodeNormal.gameObject.SetActive(true);
			break;
		case "Ticket2":
			nodeElite.gameObject.SetActive(true);
			break;
		default:
		{
			ITEM_DATA itemData = MonoSingleton<DataManager>.Instance.GetItemData(item.itemDBNum);
			nodeEquipment.gameObject.SetActive(true);
			nodeEquipment.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", itemData.index);
			nodeEquipment.transform.localScale = Vector3.one * 0.5f;
			break;
		}
		}
	}

	public void SetEquipment(int dbnum, Transform target)
	{
		equipment = true;
		parent = target;
		nodeNormal.gameObject.SetActive(false);
		nodeElite.gameObject.SetActive(false);
		nodeUpgrade.gameObject.SetActive(false);
		nodePromotion.gameObject.SetActive(false);
		nodeEquipment.gameObject.SetActive(false);
		nodeNormal.color = new Color(1f, 1f, 1f, 1f);
		nodeElite.color = new Color(1f, 1f, 1f, 1f);
		nodePromotion.color = new Color(1f, 1f, 1f, 1f);
		nodeUpgrade.color = new Color(1f, 1f, 1f, 1f);
		nodeEquipment.color = new Color(1f, 1f, 1f, 1f);
		nodeGold.SetActive(false);
		Debug.Log("dbnum " + dbnum);
		EQUIPMENT_DATA equipmentData = MonoSingleton<DataManager>.Instance.GetEquipmentData(dbnum);
		nodeTextGold.SetActive(false);
		nodeEquipment.gameObject.SetActive(true);
		nodeEquipment.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite("UI", equipmentData.icon);
		// Equipment icons use full scale, unlike the half scale SetItem uses for item sprites.
		nodeEquipment.transform.localScale = Vector3.one;
	}

	public void Move(Vector3 startPos, float delayFrame)
	{
		base.transform.position = startPos;
		// The node starts at zero scale, so nothing is visible during the start delay.
		node.transform.localScale = Vector3.zero;
		StartCoroutine(MoveCoroutine(startPos, delayFrame));
	}

	private IEnumerator MoveCoroutine(Vector3 startPos, float delayFrame)
	{
		// delayFrame counts 0.016-second steps, about one frame at 60 fps: a delayFrame of 10
		// waits 0.16 seconds.
		yield return new WaitForSeconds(0.016f * delayFrame);
		float moveTime = 0.5f;
		float time = 0f;
		node.transform.localScale = Vector3.one;
		yield return null;
		if (item == null && !equipment)
		{
			nodeTextGold.SetActive(true);
		}
		time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			// On the item path the icon rises 1 unit with ease-out over 0.5 seconds while spinning
			// 1800 degrees per second. The gold path instead drifts up 0.25 units along a straight
			// line.
			if (item != null || equipment)
			{
				float rise = EasingSupport.EaseOutSin(time, 0f, 1f, moveTime);
				base.transform.position = new Vector3(startPos.x, startPos.y + rise, 0f);
				base.transform.Rotate(Vector3.back * 1800f * Time.deltaTime);
			}
			else
			{
				base.transform.position = Vector3.Lerp(startPos, startPos + new Vector3(0f, 0.25f, 0f), time / moveTime);
			}
			if (time >= moveTime)
			{
				if (item != null || equipment)
				{
					yield return null;
				}
				else
				{
					// The gold path ends here: it snaps to 0.25 above the start, holds for 0.5
					// seconds, then returns to the pool.
					base.transform.position = startPos + new Vector3(0f, 0.25f, 0f);
					yield return new WaitForSeconds(0.5f);
					moveEnd = true;
					MonoSingleton<ObjectPoolManager>.Instance.ReturnItem(this);
					yield break;
				}
				break;
			}
			yield return null;
		}
		// The second leg starts from the current position, with time beginning at one frame's
		// delta. It falls 1.15 units with ease-in, still spinning, then snaps to the exact end
		// point and clears the rotation.
		time = Time.deltaTime;
		startPos = base.transform.position;
		while (true)
		{
			time += Time.deltaTime;
			if (item != null || equipment)
			{
				float fall = EasingSupport.EaseInSin(time, 0f, 1.15f, moveTime);
				base.transform.position = new Vector3(startPos.x, startPos.y - fall, 0f);
				base.transform.Rotate(Vector3.back * 1800f * Time.deltaTime);
			}
			else
			{
				base.transform.position = Vector3.Lerp(startPos, new Vector3(startPos.x, startPos.y + 0.25f, 0f), time / moveTime);
			}
			if (time >= moveTime)
			{
				if (item != null || equipment)
				{
					base.transform.position = new Vector3(startPos.x, startPos.y - 1.15f, 0f);
					yield return null;
				}
				else
				{
					base.transform.position = new Vector3(startPos.x, startPos.y + 0.25f, 0f);
					yield return new WaitForSeconds(0.5f);
				}
				base.transform.rotation = Quaternion.identity;
				break;
			}
			yield return null;
		}
		// After a 1-second pause the item rises 0.15 units, ending at its starting height, since 1
		// - 1.15 + 0.15 = 0.
		yield return new WaitForSeconds(1f);
		time = 0f;
		moveTime = 0.5f;
		startPos = base.transform.position;
		while (true)
		{
			time += Time.deltaTime;
			if (item != null || equipment)
			{
				float rise = EasingSupport.EaseOutSin(time, 0f, 0.15f, moveTime);
				base.transform.position = new Vector3(startPos.x, startPos.y + rise, 0f);
				// Alpha falls 1.2 times faster than the motion, so it reaches zero at about 0.42
				// seconds into the 0.5-second rise.
				nodeNormal.color = new Color(1f, 1f, 1f, 1f - time / moveTime * 1.2f);
				nodeElite.color = new Color(1f, 1f, 1f, 1f - time / moveTime * 1.2f);
				nodePromotion.color = new Color(1f, 1f, 1f, 1f - time / moveTime * 1.2f);
				nodeUpgrade.color = new Color(1f, 1f, 1f, 1f - time / moveTime * 1.2f);
				nodeEquipment.color = new Color(1f, 1f, 1f, 1f - time / moveTime * 1.2f);
			}
			else
			{
				base.transform.position = Vector3.Lerp(startPos, new Vector3(startPos.x, startPos.y + 0.25f, 0f), time / moveTime);
			}
			if (time >= moveTime)
			{
				if (item != null || equipment)
				{
					yield return null;
				}
				else
				{
					base.transform.position = new Vector3(startPos.x, startPos.y + 0.25f, 0f);
					yield return new WaitForSeconds(0.5f);
					moveEnd = true;
					MonoSingleton<ObjectPoolManager>.Instance.ReturnItem(this);
					yield break;
				}
				break;
			}
			yield return null;
		}
		// moveEnd is set before the pool return, which is the point after which OnItemAcquire
		// responds.
		moveEnd = true;
		MonoSingleton<ObjectPoolManager>.Instance.ReturnItem(this);
	}

	public void OnItemAcquire()
	{
		if (moveEnd)
		{
			AcquireItem();
		}
	}

	public void AcquireItem()
	{
	}

	public void AnimationEndCallback(Spine.TrackEntry entry)
	{
	}

	private IEnumerator EndCoroutine()
	{
		yield return new WaitForSeconds(1.34f);
		MonoSingleton<ObjectPoolManager>.Instance.ReturnItem(this);
	}
}
