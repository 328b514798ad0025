/*
 * Confirms a one-pull or ten-pull gatcha. SetPopup stores both callbacks, shows the icon for the
 * chosen currency, and enables each button only when the user's balance covers its cost. A pull
 * button runs its callback and then hides the popup, while close hides it without running either.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGatchaConfirm : MonoBehaviour
{

    public Text textTitle;
    public Text textDescription;
    public Text textOne;
    public Text textTen;
    public Button btnOne;
    public Button btnTen;
    public GameObject nodeElite;
    public GameObject nodeNormal;
    public GameObject nodeRuby;

    /// <summary>
    /// The callbacks are held until a pull button fires, and each SetPopup call replaces them.
    /// </summary>
    private CALLBACK_GATCHA_ONE callbackOne;
    private CALLBACK_GATCHA_TEN callbackTen;

    private ShopCostType costType;

    public void SetPopup(CALLBACK_GATCHA_ONE callbackOne_, CALLBACK_GATCHA_TEN callbackTen_, int costOne, int costTen, ShopCostType type)
    {
        textTitle.text = MonoSingleton<TextManager>.Instance.GetText("Ares_90");
        costType = type;
        gameObject.SetActive(true);
        callbackOne = callbackOne_;
        callbackTen = callbackTen_;
        textOne.text = costOne.ToCommaString();
        textTen.text = costTen.ToCommaString();

        // Only Ruby, EliteTicket and NormalTicket are handled. Any other type leaves the icons and
        // button states as a previous call set them.
        if (type == ShopCostType.Ruby)
        {
            nodeElite.gameObject.SetActive(false);
            nodeNormal.gameObject.SetActive(false);
            nodeRuby.gameObject.SetActive(true);


            // A balance equal to the cost still enables the button. For example, 300 against a
            // cost of 300 is not less, so the button can be pressed.
            if (UserDataAccessor.currentUser.cashValue < costOne)
            {
                btnOne.interactable = false;
            }
            else
            {
                btnOne.interactable = true;
            }
            if (UserDataAccessor.currentUser.cashValue < costTen)
            {
                btnTen.interactable = false;
            }
            else
            {
                btnTen.interactable = true;
            }
        }
        else if (type == ShopCostType.EliteTicket)
        {
            nodeElite.gameObject.SetActive(true);
            nodeNormal.gameObject.SetActive(false);
            nodeRuby.gameObject.SetActive(false);

            if (UserDataAccessor.currentUser.eliteTicketValue < costOne)
            {
                btnOne.interactable = false;
            }
            else
            {
                btnOne.interactable = true;
            }
            if (UserDataAccessor.currentUser.eliteTicketValue < costTen)
            {
                btnTen.interactable = false;
            }
            else
            {
                btnTen.interactable = true;
            }

        }
        else if (type == ShopCostType.NormalTicket)
        {
            nodeElite.gameObject.SetActive(false);
            nodeNormal.gameObject.SetActive(true);
            nodeRuby.gameObject.SetActive(false);

            if (UserDataAccessor.currentUser.normalTicketValue < costOne)
            {
                btnOne.interactable = false;
            }
            else
            {
                btnOne.interactable = true;
            }
            if (UserDataAccessor.currentUser.normalTicketValue < costTen)
            {
                btnTen.interactable = false;
            }
            else
            {
                btnTen.interactable = true;
            }
        }
    }


    public void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    public void OnBtnOne()
    {
        // The callback runs before the popup hides, while the popup is still active.
        callbackOne();
        gameObject.SetActive(false);
    }

    public void OnBtnTen()
    {
        callbackTen();
        gameObject.SetActive(false);
    }
}
