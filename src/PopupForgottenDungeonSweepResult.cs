/*
 * Shows the summary after sweeping a range of forgotten-dungeon floors. The relic point and piece
 * totals come from the caller, and other drops are tallied into nine fixed slots and granted
 * through StageReward. The four-argument overload rolls drops for every floor from startFloor to
 * endFloor inclusive. The five-argument overload uses a drop list decided elsewhere. Both skip
 * RelicChip entries, leaving pieces to the gainPiece argument.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupForgottenDungeonSweepResult : MonoBehaviour
{

    public Text textTitle;
    public Text textDescription;

    public Text textGainRelicPoint;
    public Text textGainPiece;

    public Text textConfirm;

    public GameObject nodeRelicPoint;
    public GameObject nodeRelicPiece;

    /// <summary>
    /// Slot i shows item number i + 1. Both lists need at least nine entries, because the tally
    /// loops index them up to 8.
    /// </summary>
    public List<GameObject> nodeDrop = new List<GameObject>();
    public List<Text> textDrop = new List<Text>();

    public void SetResult(double gainRelicPoint, double gainPiece, int startFloor, int endFloor)
    {
        gameObject.SetActive(true);
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
        textTitle.text = "Success";

        textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_192"), startFloor, endFloor);
        textGainRelicPoint.text = gainRelicPoint.ToCommaString();
        textGainPiece.text = gainPiece.ToCommaString();

        if(gainRelicPoint > 0)
        {
            nodeRelicPoint.gameObject.SetActive(true);
        }
        else
        {
            nodeRelicPoint.gameObject.SetActive(false);
        }
        if(gainPiece > 0)
        {
            nodeRelicPiece.gameObject.SetActive(true);
        }
        else
        {
            nodeRelicPiece.gameObject.SetActive(false);
        }

        DropItems(startFloor, endFloor);
    }

    /// <summary>
    /// Unlike the four-argument overload, the title is localized and no random rolls happen here.
    /// Every entry in dropList counts as already won.
    /// </summary>
    public void SetResult(double gainRelicPoint, double gainPiece, int startFloor, int endFloor, List<ResponseDropInfo> dropList)
    {
        gameObject.SetActive(true);
        textConfirm.text = MonoSingleton<TextManager>.Instance.GetText("Ares_197");
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_196");

        textDescription.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_192"), startFloor, endFloor);
        textGainRelicPoint.text = gainRelicPoint.ToCommaString();
        textGainPiece.text = gainPiece.ToCommaString();

        if (gainRelicPoint > 0)
        {
            nodeRelicPoint.gameObject.SetActive(true);
        }
        else
        {
            nodeRelicPoint.gameObject.SetActive(false);
        }
        if (gainPiece > 0)
        {
            nodeRelicPiece.gameObject.SetActive(true);
        }
        else
        {
            nodeRelicPiece.gameObject.SetActive(false);
        }

        // There is one counter per item number from 1 to 9. An item number outside that range
        // falls outside the array.
        int[] itemCount = new int[9];

        for(int i = 0; i < itemCount.Length; i++)
        {
            itemCount[i] = 0;
        }

        StageReward reward = new StageReward();

        for(int i = 0; i < dropList.Count; i++)
        {
            var item = MonoSingleton<DataManager>.Instance.GetItemData(dropList[i].num);
            if (item.index == "RelicChip")
                continue;

            // Duplicate entries add up in one slot but stay separate in the reward. For example,
            // counts 2 and 5 for item 3 show 7 in slot 2 and add two Items.
            itemCount[item.num - 1] += dropList[i].count;

            Item reward_item = new Item();

            reward_item.itemDBNum = item.num;
            reward_item.count = dropList[i].count;

            reward.itemList.Add(reward_item);
        }

        // Slots with a zero count are hidden, so an empty drop list hides all nine.
        for(int i = 0; i < itemCount.Length; i++)
        {
            if(itemCount[i] > 0)
            {
                nodeDrop[i].gameObject.SetActive(true);
                textDrop[i].text = itemCount[i].ToCommaString();
            }
            else
            {
                nodeDrop[i].gameObject.SetActive(false);
            }
        }

        // The reward is granted only after the slots are filled, once per SetResult call.
        reward.AcquireReward();
    }

    /// <summary>
    /// Drops for each floor are rolled independently, so each call can give a different total.
    /// </summary>
    private void DropItems(int startFloor, int endFloor)
    {
        int[] itemCount = new int[9];

        for(int i = 0; i < itemCount.Length; i++)
        {
            itemCount[i] = 0;
        }

        StageReward reward = new StageReward();

        // The bounds are inclusive: start 3 and end 5 visit three floors. If start is greater than
        // end, no floor is visited, all slots hide and an empty reward is acquired.
        for(int i = startFloor; i <= endFloor; i++)
        {
            var data = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData(i);
            for(int j = 0; j < data.dropChance.Length; j++)
            {
                // Each entry rolls before the RelicChip check, so piece entries still make a
                // random draw and are then discarded.
                if(DataCalculator.Common.GetRandomSuccess((int)data.dropChance[j]))
                {
                    int dbNum = (int)data.dropDBNum[j];
                    int dropCount = (int)data.dropValue[j];
                    var item = MonoSingleton<DataManager>.Instance.GetItemData((int)data.dropDBNum[j]);
                    if (item.index == "RelicChip")
                        continue;


                    // The drop's database number is used directly as the slot number, which is why
                    // it must be between 1 and 9.
                    itemCount[dbNum - 1] += dropCount;

                    Item reward_item = new Item();

                    reward_item.itemDBNum = dbNum;
                    reward_item.count = dropCount;

                    reward.itemList.Add(reward_item);
                }
            }
        }

        for(int i = 0; i < itemCount.Length; i++)
        {
            if(itemCount[i] > 0)
            {
                nodeDrop[i].gameObject.SetActive(true);
                textDrop[i].text = itemCount[i].ToCommaString();
            }
            else
            {
                nodeDrop[i].gameObject.SetActive(false);
            }
        }

        reward.AcquireReward();
    }


	/// <summary>
	/// Confirming only hides the popup. The reward was already acquired in SetResult.
	/// </summary>
	public void OnBtnConfirm()
    {
        gameObject.SetActive(false);
	}
	
}
