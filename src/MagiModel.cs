/*
 * Spawns a floating pickup effect from a prefab. After a delay it rises above a jittered start
 * point, flies to a point just above the target, swells, shrinks away and destroys itself.
 * StartMove must follow Create, since it sets the path and starts the coroutine.
 */
using System.Collections;
using UnityEngine;

public class MagiModel : MonoBehaviour
{
	public GameObject nodeMagi;

	private Vector3 start;

	private Vector3 end;

	private int feather;

	private float delay;

	public static MagiModel Create()
	{
		GameObject original = MonoSingleton<ResourceLoader>.Instance.LoadPrefab("MagiModel");
		GameObject gameObject = Object.Instantiate(original);
		return gameObject.GetComponent<MagiModel>();
	}

	public void StartMove(Vector3 start_, Vector3 end_, int feather_, float delay_)
	{
		delay = delay_;
		feather = feather_;
		// The start is jittered by up to 0.25 units horizontally and 0.1 vertically, so several
		// spawns from one point spread out.
		start = start_ + new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(-0.1f, 0.1f), 0f);
		end = end_;
		// Feather values 50, 10, 5 and 1 scale the visual to 1.0, 0.75, 0.65 and 0.5; any other
		// value keeps its current scale.
		switch (feather)
		{
		case 50:
			nodeMagi.transform.localScale = Vector3.one * 2f * 0.5f;
			break;
		case 10:
			nodeMagi.transform.localScale = Vector3.one * 1.5f * 0.5f;
			break;
		case 5:
			nodeMagi.transform.localScale = Vector3.one * 1.3f * 0.5f;
			break;
		case 1:
			nodeMagi.transform.localScale = Vector3.one * 1f * 0.5f;
			break;
		}
		nodeMagi.gameObject.SetActive(false);
		StartCoroutine(MoveCoroutine());
	}

	private IEnumerator MoveCoroutine()
	{
		yield return new WaitForSeconds(delay);
		nodeMagi.gameObject.SetActive(true);
		float time = 0f;
		// The peak is 1.3 to 1.6 units above the start, and the target is raised by 0.5. Both are
		// set when the coroutine runs, after the delay.
		Vector3 startUp = start + new Vector3(0f, Random.Range(1.3f, 1.6f), 0f);
		end = end + new Vector3(0f, 0.5f, 0f);
		while (true)
		{
			time += Time.deltaTime;
			float progress = EasingSupport.EaseInSin(time, 0f, 1f, 1f);
			base.transform.position = Vector3.Lerp(start, startUp, progress);
			if (time >= 1f)
			{
				break;
			}
			yield return null;
		}
		time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			float progress = EasingSupport.EaseInSin(time, 0f, 1f, 1f);
			base.transform.position = Vector3.Lerp(startUp, end, progress);
			if (time >= 1f)
			{
				break;
			}
			yield return null;
		}
		time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			float progress = EasingSupport.EaseInSin(time, 0f, 1f, 0.5f);
			// The root grows from 1 to 1.2 over 0.5 seconds. The shrink then starts again from 1
			// and goes down to 0 before the object is destroyed.
			base.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.2f, progress);
			if (time >= 0.5f)
			{
				break;
			}
			yield return null;
		}
		time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			float progress = EasingSupport.EaseInSin(time, 0f, 1f, 0.5f);
			base.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, progress);
			if (time >= 0.5f)
			{
				break;
			}
			yield return null;
		}
		Object.Destroy(base.gameObject);
	}
}
