/*
 * Binary searches over lists sorted ascending by id, returning the matching index or -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SearchUtil : MonoBehaviour
{

	/// <summary> 이진검색(정렬이 되어있을경우 50%)
	/// 
	/// </summary>
	/// <param name="list">검색할 리스트</param>
	/// <param name="value">찾고자 하는 값</param>
	/// <returns></returns>
	public static int BinarySearchCharacterInfo(List<CharacterInfo> list, uint value)
	{
		int min = 0;
		int max = list.Count - 1;
		int i;

		while (min <= max)
		{
			// Halving the gap keeps the midpoint from overflowing. With ids 3, 8, 12 and value 12:
			// i=1 sees 8, min becomes 2, then i=2 matches. An empty list gives max -1, so the loop
			// is skipped and -1 is returned.
			i = min + (max - min) / 2 ;
			
			if (value == list[i].id)
			{
				return i;
			}
			else if (value < list[i].id)
			{
				max = i - 1;
			}
			else
			{
				min = i + 1;
			}
		}

		return -1;
	}

	public static int BinarySearchEquipmentInfo(List<EquipmentInfo> list, uint value)
	{
		int min = 0;
		int max = list.Count - 1;
		int i;

		while (min <= max)
		{
			// Same search over equipment; with duplicate ids, whichever match is probed first is
			// returned.
			i = min + (max - min) / 2 ;
			
			if (value == list[i].id)
			{
				return i;
			}
			else if (value < list[i].id)
			{
				max = i - 1;
			}
			else
			{
				min = i + 1;
			}
		}

		return -1;
	}
}
