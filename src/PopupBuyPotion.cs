/*
 * Shows a potion purchase popup that steps through item records whose index strings are "Potion"
 * followed by a number. The selected potion is held only as its item DB number in potionDBNum.
 * OnEnable sets it to Potion1, the left and right buttons move it by one, and Refresh redraws
 * name, description, amount and price from that number. A separate toggle flips the sign shown on
 * the amount step labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyPotion : MonoBehaviour {

    public Image imageIcon;
    public Text textName;
    public Text textDescription;
    public Text textAmount;
    public Text textPrice;
    /// <summary>
    /// Reset to zero whenever the popup opens or the selection changes, and shown in brackets in
    /// the amount line.
    /// </summary>
    int potionCount = 0;

    /// <summary>
    /// Step sizes shown on the amount labels, paired by position with textAmountControl.
    /// </summary>
    public int[] amountControl = new int[] { 1, 5, 10, 50 };
    public bool isPlus = true;
    public Text[] textAmountControl = new Text[4];
    /// <summary>
    /// -1 until OnEnable runs; Refresh and both arrow buttons look the item up by this number, so
    /// OnEnable must run before them.
    /// </summary>
    private int potionDBNum = -1;

    const string potionStr = "Potion";

    /// <summary>
    /// Opens on Potion1; the arrow buttons step from there.
    /// </summary>
    public void OnEnable() {
        potionCount = 0;
        potionDBNum = DataManager.Instance.GetItemData(potionStr + 1).num;
        ITEM_DATA data = DataManager.Instance.GetItemData(potionDBNum);
        textName.text = data.name;
        // The description value is the game script entry keyed by the item's index string, parsed
        // as a float and truncated, so "1500.7" shows as "1,500"; a non-numeric entry makes
        // float.Parse throw.
        textDescription.text = TextManager.Instance.GetText("Main_Potion") + TextSupport.ToCommaString((int)float.Parse(DataManager.Instance.GetGameScriptData(data.index)));
        textAmount.text = string.Format("{0} [{1}]", TextManager.Instance.GetText("Main_PotionValue"), potionCount);
        textPrice.text = "0";
    }

    public void Refresh()
    {
        potionCount = 0;
        ITEM_DATA data = DataManager.Instance.GetItemData(potionDBNum);
        textName.text = data.name;
        textDescription.text = TextManager.Instance.GetText("Main_Potion") + TextSupport.ToCommaString((int)float.Parse(DataManager.Instance.GetGameScriptData(data.index)));
        textAmount.text = string.Format("{0} [{1}]", TextManager.Instance.GetText("Main_PotionValue"), potionCount);
        textPrice.text = "0";
    }

    public void OnBtnAmountControl(int index)
    {
       
    }

    public void OnBtnBuy()
    {
        
    }

    public void OnBtnCancel()
    {
        gameObject.SetActive(false);
    }

    public void OnBtnPlus()
    {
        // Each label in textAmountControl reads amountControl at the same position, so
        // amountControl needs at least as many entries; with isPlus false the step 5 reads "-5".
        isPlus = !isPlus;
        for (int i=0; i<textAmountControl.Length; ++i)
        {
            if (isPlus == true)
                textAmountControl[i].text = "+" + amountControl[i].ToString();
            else textAmountControl[i].text = "-" + amountControl[i].ToString();
        }
    }

    public void OnBtnLeft()
    {
        ITEM_DATA data = DataManager.Instance.GetItemData(potionDBNum);
        // Removes "Potion" from the current index string to get its number, so "Potion3" gives 3.
        // Index 1 is the lower bound, and pressing left there does nothing.
        int index = int.Parse(data.index.Replace(potionStr, string.Empty));
        if (index > 1)
        {
            index -= 1;
            ITEM_DATA nextData = DataManager.Instance.GetItemData(potionStr + index);
            this.potionDBNum = nextData.num;
            Refresh();
        }
    }

    public void OnBtnRight()
    {
        ITEM_DATA data = DataManager.Instance.GetItemData(potionDBNum);
        int index = int.Parse(data.index.Replace(potionStr, string.Empty));
        // The upper bound comes from the data itself: when the lookup for the next name, such as
        // "Potion4" after "Potion3", gives null, the selection stays as it is.
        ITEM_DATA nextData = DataManager.Instance.GetItemData(potionStr + (index + 1));
        if(nextData != null)
        {
            index += 1;
            this.potionDBNum = nextData.num;
            Refresh();
        }
        
    }
}
