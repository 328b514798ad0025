/*
 * Drives a settings panel that turns the stored user settings into live audio, effect and
 * frame-rate state, and writes each toggle change back into UserDataAccessor.currentUser.setting.
 * Awake applies the stored values to the sound sources, the mixer, the effect nodes and the frame
 * rate, and OnEnable copies them into the toggles each time the panel opens. Closing the panel
 * sends the whole settings object to GameSparks as the "option_set" event and takes the server's
 * reply as the new local settings. Coupon entry sends the "use_coupon" event, then grants the
 * reward locally and saves through GameConfigManager. A PlayFab coupon path (UseCoupon,
 * CatalogSuccess, LogFailure, LogSuccess) steps through catalog versions and shares the
 * catalogIndex, couponCode and inventory fields across its asynchronous callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using SmoothMoves;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using PlayFab;
using PlayFab.ClientModels;

using GooglePlayGames;
using UnityEngine.SceneManagement;

public class OptionUI : MonoBehaviour
{
    public AudioSource bgSound;
    public AudioSource effectSound;
    public GameObject nodeEffect;
    public GameObject nodeSkillEffect;

    public Text textGoogleID;
    public Text textCafe;
    public Text textAsk;
    public Text textCoupon;
    public Text textLogout;

    public Toggle toggleBGSound;
    public Toggle toggleEffectSound;
    public Toggle toggleEffect;
    public Toggle toggleSkillEffect;
    public Toggle toggle30Fps;
    public Toggle toggle60Fps;
    
    public GameObject nodeCoupon;
    public InputField textCouponText;
    public GameObject nodeLoading;
    public GameObject nodeSaveServer;

    public GameObject nodeCouponReward;
    public Text textCouponReward;
    public Text textCouponRewardCount;
    public GameObject nodeRewardRuby;
    public GameObject nodeRewardUpStone;
    public GameObject nodeRewardGradeStone;
    public GameObject nodeRewardNormalTicket;
    public GameObject nodeRewardEliteTicket;
    public GameObject nodeRewardmagi;
    public GameObject nodeRewardsoul;

    /// <summary>
    /// Set when a coupon request is sent and cleared in both branches of the GameSparks reply, so
    /// further taps on the confirm button are ignored while a request is in flight.
    /// </summary>
    private bool request = false;
    public Text textCouponDescription;

    private List<CatalogItem> catalogList = new List<CatalogItem>();
    /// <summary>
    /// Filled by InventorySuccess from the PlayFab inventory. UseCoupon and CatalogSuccess compare
    /// each item's CatalogVersion with a coupon catalog version to skip versions the player already
    /// owns.
    /// </summary>
    private List<ItemInstance> inventory = new List<ItemInstance>();

    /// <summary>
    /// The coupon catalog version the PlayFab path is trying. It starts at 1, and UseCoupon,
    /// CatalogSuccess and LogFailure advance it until it exceeds the number of coupon data entries.
    /// </summary>
    private int catalogIndex = 1;
    /// <summary>
    /// Held in a field so that UseCoupon can call itself again from PlayFab callbacks with the code
    /// that was entered.
    /// </summary>
    private string couponCode = string.Empty;


    public Button btnLanguage;
    public GameObject nodeLanguage;
    public GameObject nodeLanguageRestart;
    public Toggle toggleKorean;
    public Toggle toggleJapanese;
    public Toggle toggleEnglish;

    /// <summary>
    /// Applies the stored settings to the real audio and rendering state once. Initialize only
    /// updates the toggles, so this step is what makes the settings take effect. A mixer value of 0
    /// dB is full level and -80 dB is the AudioMixer's floor, which is silence. The background
    /// source plays at half volume, while the effect source plays at full volume.
    /// </summary>
    public void Awake()
    {
        if (UserDataAccessor.currentUser.setting.bgSound)
        {
            bgSound.volume = 0.5f;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("bgVolume", 0.0f);
        }
        else
        {
            bgSound.volume = 0;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("bgVolume", -80f);
        }

        if (UserDataAccessor.currentUser.setting.effectSound)
        {
            effectSound.volume = 1.0f;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("effectVolume", 0.0f);
        }
        else
        {
            effectSound.volume = 0;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("effectVolume", -80f);
        }

        if (UserDataAccessor.currentUser.setting.visualEffect)
        {
            nodeEffect.gameObject.SetActive(true);
        }
        else
        {
            nodeEffect.gameObject.SetActive(false);
        }

        // frameDown true means 30 fps and false means 60 fps. OnToggleFrame keeps the same
        // mapping.
        if (UserDataAccessor.currentUser.setting.frameDown)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
        nodeSaveServer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every activation, so the toggles show the current settings each time the panel
    /// opens, including settings replaced by the server reply from OnBtnClose.
    /// </summary>
    public void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Copies the stored settings into the toggles and fills the localized labels. It reads the
    /// settings but does not change any audio or frame-rate state itself.
    /// </summary>
    public void Initialize()
    {
        toggleBGSound.isOn = UserDataAccessor.currentUser.setting.bgSound;
        toggleEffectSound.isOn = UserDataAccessor.currentUser.setting.effectSound;
        toggleEffect.isOn = UserDataAccessor.currentUser.setting.visualEffect;
        toggleSkillEffect.isOn = UserDataAccessor.currentUser.setting.skillEffect;

        btnLanguage.gameObject.SetActive(true);
        InitializeLanguage();

        // Both frame toggles are set as a pair so that exactly one is on, matching the frameDown
        // mapping of 30 versus 60 fps.
        if (UserDataAccessor.currentUser.setting.frameDown)
        {
            toggle60Fps.isOn = false;
            toggle30Fps.isOn = true;
        }
        else
        {
            toggle30Fps.isOn = false;
            toggle60Fps.isOn = true;
        }

        // The label is a localized prefix followed by the Play Games user ID.
        textGoogleID.text = MonoSingleton<TextManager>.Instance.GetText("Ares_112") + PlayGamesPlatform.Instance.GetUserId();

        textCafe.text = MonoSingleton<TextManager>.Instance.GetText("Ares_113");

        textAsk.text = MonoSingleton<TextManager>.Instance.GetText("Ares_114");

        textCoupon.text = MonoSingleton<TextManager>.Instance.GetText("Ares_115");

        textLogout.text = MonoSingleton<TextManager>.Instance.GetText("Ares_116");
    }

    /// <summary>
    /// The panel hides and the sign-in and save flag are cleared; the user is cleared when the title
    /// opens, as the battle scene reads it until then. GameSparks is then reset and reconnected, so
    /// the title screen starts with a fresh session.
    /// </summary>
    public void OnBtnLogout()
    {
        this.gameObject.SetActive(false);
        #region SAVE

        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

        Singleton<GameConfigManager>.Instance.SetCheckSave(false);
        #endregion

        GameSparks.Core.GS.Disconnect();
        GameSparks.Core.GS.Reset();
        GameSparks.Core.GS.Reconnect();

        MonoSingleton<BattleManager>.Instance.GoToTitle();
    }

    /// <summary>
    /// Changes both the AudioSource volume and the mixer's "bgVolume" parameter, the same pair
    /// Awake sets, so the two stay in step. The new value is kept in memory only; OnBtnClose sends
    /// it to the server.
    /// </summary>
    public void OnToggleBGSound()
    {
        if (toggleBGSound.isOn)
        {
            bgSound.volume = 0.5f;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("bgVolume", 0.0f);
        }
        else
        {
            bgSound.volume = 0;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("bgVolume", -80f);
        }
        UserDataAccessor.currentUser.setting.bgSound = toggleBGSound.isOn;
    }

    /// <summary>
    /// Skill effects are hidden by scaling the node to zero rather than deactivating it as
    /// OnToggleEffect does, so the node keeps running while it is invisible.
    /// </summary>
    public void OnToggleSkillEffect()
    {
        if (toggleSkillEffect.isOn)
        {
            nodeSkillEffect.transform.localScale = Vector3.one;
        }
        else
        {
            nodeSkillEffect.transform.localScale = Vector3.zero;
        }

        UserDataAccessor.currentUser.setting.skillEffect = toggleSkillEffect.isOn;
    }

    /// <summary>
    /// Mirrors OnToggleBGSound for effects, but uses full source volume (1.0) and the
    /// "effectVolume" mixer parameter.
    /// </summary>
    public void OnToggleEffectSound()
    {
        Debug.Log("OnToggleEffectSound");
        if (toggleEffectSound.isOn)
        {
            effectSound.volume = 1.0f;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("effectVolume", 0.0f);
        }
        else
        {
            effectSound.volume = 0;
            MonoSingleton<SoundManager>.Instance.mixer.SetFloat("effectVolume", -80f);
        }

        UserDataAccessor.currentUser.setting.effectSound = toggleEffectSound.isOn;
    }

    public void OnToggleEffect()
    {
        if (toggleEffect.isOn)
        {
            nodeEffect.gameObject.SetActive(true);
        }
        else
        {
            nodeEffect.gameObject.SetActive(false);
        }

        UserDataAccessor.currentUser.setting.visualEffect = toggleEffect.isOn;
    }

    /// <summary>
    /// The frame rate follows toggle60Fps, while the stored flag follows toggle30Fps. The two agree
    /// when exactly one toggle is on. For example, with 30 on and 60 off, the target is 30 fps and
    /// frameDown becomes true.
    /// </summary>
    public void OnToggleFrame()
    {
        if (toggle60Fps.isOn)
        {
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 30;
        }

        UserDataAccessor.currentUser.setting.frameDown = toggle30Fps.isOn;
        Debug.Log("ChangeFrame : " + Application.targetFrameRate);
    }

    /// <summary>
    /// Opens the community home through the GLink SDK's shared instance.
    /// </summary>
    public void OnNaverCafe()
    {
        GLink.sharedInstance().executeHome();
    }

    public void OnFacebook()
    {
        Application.OpenURL("https://www.facebook.com/example-game-page/");
    }

    /// <summary>
    /// Shows the coupon popup, resets the description to the prompt text so any error message from
    /// an earlier attempt is gone, and clears the input field.
    /// </summary>
    public void OnCoupon()
    {
        nodeCoupon.gameObject.SetActive(true);

        //쿠폰 번호를 입력해주세요.
        textCouponText.placeholder.GetComponent<Text>().text = MonoSingleton<TextManager>.Instance.GetText("Ares_118");

        //쿠폰 번호를 입력해주세요.
        textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_118");

        textCouponText.text = string.Empty;
    }

    public void OnCouponRewardConfirm()
    {
        nodeCouponReward.SetActive(false);
    }

    /// <summary>
    /// Normalizes the entered code, sends it to GameSparks, and grants the reward when the reply
    /// succeeds.
    /// </summary>
    public void OnCouponConfirm()
    {
        Debug.Log("Coupon : " + textCouponText.text);
        if (request)
            return;

        request = true;
        string couponNumber = textCouponText.text;
        // Input shorter than 10 characters, or 11 or more than 12 characters, is sent as typed.
        // For length 10 or 12, the dashes are stripped and new ones are inserted at 7 and then at
        // 3. The higher position goes first so the earlier insert does not shift it. Example:
        // "ABCDEFGHIJ" becomes "ABCDEFG-HIJ" and then "ABC-DEFG-HIJ". "ABC-DEFG-HIJ" (12
        // characters) strips back to the same 10 characters and gives the same result.
        if (couponNumber.Length < 10)
        {
        }
        else if (couponNumber.Length == 10 || couponNumber.Length == 12)
        {
            couponNumber = couponNumber.Replace("-", string.Empty);
            couponNumber = couponNumber.Insert(7, "-");
            couponNumber = couponNumber.Insert(3, "-");
        }

        nodeLoading.gameObject.SetActive(true);

        // The normalized code is sent as the "couponNumber" attribute of the "use_coupon" event.
        // The callback hides the loading node and clears the request flag on both paths.
        new LogEventRequest().SetEventKey("use_coupon").SetEventAttribute("couponNumber", couponNumber).Send((response) =>
        {
            if (!response.HasErrors)
            {
                nodeLoading.gameObject.SetActive(false);
                request = false;

                // The ScriptData reply is parsed into ResponseUseCoupon. Its rewardType name and
                // rewardCount go to the string overload of ShowCouponReward, which grants the
                // reward and saves.
                var json = response.ScriptData.JSON;
                var data = JsonUtility.FromJson<ResponseUseCoupon>(json);

                ShowCouponReward(data.rewardType, data.rewardCount);

                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
            }
            else
            {
                nodeLoading.gameObject.SetActive(false);
                request = false;
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));

                // When the errors object has an "error" entry, every key/value pair is checked.
                // The two coupon-specific codes both show the same localized message in the popup,
                // which stays open for another try. Any other value goes to
                // RequestManager.HandleErrorCode. Codes are compared as text because the value is
                // an object, so the enum is cast to int and then turned into a string. Without an
                // "error" entry, the whole errors JSON goes to HandleErrorCode.
                if (response.Errors.GetString("error") != string.Empty)
                {
                    foreach (var pair in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", pair.Key, pair.Value));

                        if (pair.Key == "error")
                        {
                            if (pair.Value.ToString() == ((int)ErrorCode.CODE_NOT_EXIST_COUPON).ToString())
                            {
                                textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_117");
                            }
                            else if (pair.Value.ToString() == ((int)ErrorCode.CODE_ALREADY_USE_COUPON).ToString())
                            {
                                textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_117");
                            }
                            else
                            {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                            }
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                        }
                    }
                }
                else
                {
                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                }
            }

            // Runs after either outcome so the battle UI indicator is always hidden once the reply
            // arrives.
            MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator(false);
        });
    }


    /// <summary>
    /// Reward display for the PlayFab path. It looks up COUPON_DATA by catalog number and grants it
    /// the same way the string overload grants a server reward.
    /// </summary>
    private void ShowCouponReward(int num)
    {
        nodeLoading.gameObject.SetActive(false);
        nodeCoupon.SetActive(false);
        nodeCouponReward.SetActive(true);

        //보상 획득
        textCouponReward.text = MonoSingleton<TextManager>.Instance.GetText("Ares_119");

        COUPON_DATA data = MonoSingleton<DataManager>.Instance.GetCouponData(num);

        // Every reward icon is hidden first so that only the one for this reward type shows.
        // Money, Gold and None show no icon, only the count text.
        nodeRewardGradeStone.SetActive(false);
        nodeRewardRuby.SetActive(false);
        nodeRewardUpStone.SetActive(false);
        nodeRewardNormalTicket.SetActive(false);
        nodeRewardEliteTicket.SetActive(false);
        nodeRewardmagi.gameObject.SetActive(false);
        nodeRewardsoul.gameObject.SetActive(false);

        textCouponRewardCount.text = TextSupport.ToCommaString(data.count);

        switch (data.shopCostType)
        {
            case ShopCostType.Money:
                break;
            case ShopCostType.Ruby:
                nodeRewardRuby.SetActive(true);
                // Ruby and ticket balances are ints, so the cast drops any fractional part. For
                // example, a count of 2.9 adds 2.
                UserDataAccessor.currentUser.cashValue += (int)data.count;
                break;
            case ShopCostType.Magi:
                nodeRewardmagi.gameObject.SetActive(true);
                textCouponRewardCount.text = TextSupport.ToCommaString(data.count);
                UserDataAccessor.currentUser.magi += data.count;
                break;
            case ShopCostType.NormalTicket:
                nodeRewardNormalTicket.SetActive(true);
                // Tickets are added both to the ticket counter and as an inventory Item built from
                // the "Ticket1" or "Ticket2" item data number. Upgrade and promotion stones are
                // added only as items.
                UserDataAccessor.currentUser.normalTicketValue += (int)data.count;
                ITEM_DATA normalTicketData = MonoSingleton<DataManager>.Instance.GetItemData("Ticket1");
                Item normalTicketItem = new Item();
                normalTicketItem.itemDBNum = normalTicketData.num;
                normalTicketItem.count = (int)data.count;
                UserDataAccessor.currentUser.AcquireItem(normalTicketItem);
                break;
            case ShopCostType.EliteTicket:
                nodeRewardEliteTicket.SetActive(true);
                UserDataAccessor.currentUser.eliteTicketValue += (int)data.count;
                ITEM_DATA eliteTicketData = MonoSingleton<DataManager>.Instance.GetItemData("Ticket2");
                Item eliteTicketItem = new Item();
                eliteTicketItem.itemDBNum = eliteTicketData.num;
                eliteTicketItem.count = (int)data.count;
                UserDataAccessor.currentUser.AcquireItem(eliteTicketItem);
                break;
            case ShopCostType.UpgradeStone:
                nodeRewardUpStone.SetActive(true);
                ITEM_DATA upStoneData = MonoSingleton<DataManager>.Instance.GetItemData("UpStone");
                Item upStoneItem = new Item();
                upStoneItem.itemDBNum = upStoneData.num;
                upStoneItem.count = (int)data.count;
                UserDataAccessor.currentUser.AcquireItem(upStoneItem);
                break;
            case ShopCostType.PromotionStone:
                nodeRewardGradeStone.SetActive(true);
                ITEM_DATA gradeStoneData = MonoSingleton<DataManager>.Instance.GetItemData("GradeStone");
                Item gradeStoneItem = new Item();
                gradeStoneItem.itemDBNum = gradeStoneData.num;
                gradeStoneItem.count = (int)data.count;
                UserDataAccessor.currentUser.AcquireItem(gradeStoneItem);
                break;
            // Gold rewards are added to the gold balance.
            case ShopCostType.Gold:
                UserDataAccessor.currentUser.gold += data.count;
                break;
            case ShopCostType.None:
                break;
            case ShopCostType.Soul:
                nodeRewardsoul.gameObject.SetActive(true);
                UserDataAccessor.currentUser.feather += data.count;
                break;
            default:
                break;
        }

        // Saves after granting so the new balances persist. This runs for every reward type,
        // including types that grant nothing.
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    /// <summary>
    /// Same granting logic as the int overload, but the reward type comes as a name mapped by
    /// Enums.GetShopCostType and the count comes straight from the server reply.
    /// </summary>
    private void ShowCouponReward(string rewardType, double count)
    {
        nodeLoading.gameObject.SetActive(false);
        nodeCoupon.SetActive(false);
        nodeCouponReward.SetActive(true);
        textCouponReward.text = MonoSingleton<TextManager>.Instance.GetText("Ares_119");
        
        nodeRewardGradeStone.SetActive(false);
        nodeRewardRuby.SetActive(false);
        nodeRewardUpStone.SetActive(false);
        nodeRewardNormalTicket.SetActive(false);
        nodeRewardEliteTicket.SetActive(false);
        nodeRewardmagi.gameObject.SetActive(false);
        nodeRewardsoul.gameObject.SetActive(false);

        // The count text is set before the switch, so every reward type shows the count, even
        // types with no icon.
        textCouponRewardCount.text = TextSupport.ToCommaString(count);

        switch (Enums.GetShopCostType(rewardType))
        {
            case ShopCostType.Money:
                break;
            case ShopCostType.Ruby:
                nodeRewardRuby.SetActive(true);
                UserDataAccessor.currentUser.cashValue += (int)count;
                break;
            case ShopCostType.Magi:
                nodeRewardmagi.gameObject.SetActive(true);
                textCouponRewardCount.text = TextSupport.ToCommaString(count);
                UserDataAccessor.currentUser.magi += count;
                break;
            case ShopCostType.NormalTicket:
                nodeRewardNormalTicket.SetActive(true);
                UserDataAccessor.currentUser.normalTicketValue += (int)count;

                ITEM_DATA normalTicketData = MonoSingleton<DataManager>.Instance.GetItemData("Ticket1");
                Item normalTicketItem = new Item();
                normalTicketItem.itemDBNum = normalTicketData.num;
                normalTicketItem.count = (int)count;
                UserDataAccessor.currentUser.AcquireItem(normalTicketItem);

                break;
            case ShopCostType.EliteTicket:
                nodeRewardEliteTicket.SetActive(true);
                UserDataAccessor.currentUser.eliteTicketValue += (int)count;

                ITEM_DATA eliteTicketData = MonoSingleton<DataManager>.Instance.GetItemData("Ticket2");
                Item eliteTicketItem = new Item();
                eliteTicketItem.itemDBNum = eliteTicketData.num;
                eliteTicketItem.count = (int)count;
                UserDataAccessor.currentUser.AcquireItem(eliteTicketItem);
                break;
            case ShopCostType.UpgradeStone:
                nodeRewardUpStone.SetActive(true);
                ITEM_DATA upStoneData = MonoSingleton<DataManager>.Instance.GetItemData("UpStone");
                Item upStoneItem = new Item();
                upStoneItem.itemDBNum = upStoneData.num;
                upStoneItem.count = (int)count;
                UserDataAccessor.currentUser.AcquireItem(upStoneItem);
                break;
            case ShopCostType.PromotionStone:
                nodeRewardGradeStone.SetActive(true);
                ITEM_DATA gradeStoneData = MonoSingleton<DataManager>.Instance.GetItemData("GradeStone");
                Item gradeStoneItem = new Item();
                gradeStoneItem.itemDBNum = gradeStoneData.num;
                gradeStoneItem.count = (int)count;
                UserDataAccessor.currentUser.AcquireItem(gradeStoneItem);
                break;
            case ShopCostType.Gold:
                UserDataAccessor.currentUser.gold += count;
                break;
            case ShopCostType.None:
                break;
            case ShopCostType.Soul:
                nodeRewardsoul.gameObject.SetActive(true);
                UserDataAccessor.currentUser.feather += count;
                break;
            default:
                break;
        }

        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    /// <summary>
    /// The save callback is registered before the save starts so PlayfabManager can report the
    /// result to OnGoogleSaveCallback, which hides the loading node. The save itself goes through
    /// GameConfigManager.SaveCharacterSlot.
    /// </summary>
    public void OnBtnGoogleSave()
    {
        nodeLoading.gameObject.SetActive(true);
        MonoSingleton<PlayfabManager>.Instance.callbackSave = OnGoogleSaveCallback;
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    /// <summary>
    /// Registers the load callback, shows the loading node, and then asks PlayfabManager to load
    /// from the server.
    /// </summary>
    public void OnBtnGoogleLoad()
    {
        MonoSingleton<PlayfabManager>.Instance.callbackLoad = OnGoogleLoadCallback;
        nodeLoading.gameObject.SetActive(true);
        MonoSingleton<PlayfabManager>.Instance.LoadServer();
    }

    /// <summary>
    /// Both outcomes show a 2-second toast with a different text key and hide the loading node. The
    /// registration made by OnBtnGoogleSave is then removed.
    /// </summary>
    public void OnGoogleSaveCallback(bool success)
    {
        if (success == false)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_246"), 2.0f);
            nodeLoading.gameObject.SetActive(false);
        }
        else
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_253"), 2.0f);
            nodeLoading.gameObject.SetActive(false);
        }
        MonoSingleton<PlayfabManager>.Instance.callbackSave = null;
    }

    /// <summary>
    /// Only a failure shows a toast and hides the loading node here. On success, this method leaves
    /// the loading node as it is and only removes the registration.
    /// </summary>
    public void OnGoogleLoadCallback(bool success)
    {
        if (success == false)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_254"), 2.0f);
            nodeLoading.gameObject.SetActive(false);
        }

        MonoSingleton<PlayfabManager>.Instance.callbackLoad = null;
    }

    public void OnCouponCancel()
    {
        nodeCoupon.gameObject.SetActive(false);
    }

    /// <summary>
    /// The panel hides at once, and the whole settings object is serialized with JsonUtility and
    /// sent as "option_set". On success, the local settings are replaced by the object the server
    /// returns, so the server's values win. On error, both key branches pass the value to
    /// HandleErrorCode alike.
    /// </summary>
    public void OnBtnClose()
    {
        this.gameObject.SetActive(false);

        new LogEventRequest().SetEventKey("option_set").SetEventAttribute("setting", JsonUtility.ToJson(UserDataAccessor.currentUser.setting))
        .Send((response) =>
        {
            if (!response.HasErrors)
            {
                var json = response.ScriptData.JSON;
                ResponseSetting data = JsonUtility.FromJson<ResponseSetting>(json);
                UserDataAccessor.currentUser.setting = data.setting;
            }
            else
            {
                Debug.Log("Error Saving Player Data...");
                Debug.Log(response.Errors.GetString("error"));

                if (response.Errors.GetString("error") != string.Empty)
                {
                    foreach (var pair in response.Errors.BaseData)
                    {
                        Debug.Log(string.Format("{0} : {1}", pair.Key, pair.Value));

                        if (pair.Key == "error")
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                        }
                        else
                        {
                            MonoSingleton<RequestManager>.Instance.HandleErrorCode(pair.Value.ToString());
                        }
                    }
                }
                else
                {
                    MonoSingleton<RequestManager>.Instance.HandleErrorCode(response.Errors.JSON);
                }
            }
        });
    }

    /// <summary>
    /// Fetches the PlayFab inventory asynchronously. InventorySuccess stores the result, so checks
    /// in UseCoupon use the last list received, which is empty until the first reply. On failure,
    /// the stored list is left unchanged.
    /// </summary>
    private void GetInventory()
    {
        GetUserInventoryRequest request = new GetUserInventoryRequest();

        PlayFabClientAPI.GetUserInventory(request, InventorySuccess, InventoryFail);
    }

    /// <summary>
    /// A catalog fetch failure is shown to the user as the coupon error message, and loading ends.
    /// </summary>
    void CatalogFail(PlayFabError error)
    {
        textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_117");
        nodeLoading.gameObject.SetActive(false);
    }

    void InventoryFail(PlayFabError error)
    {
    }

    void InventorySuccess(GetUserInventoryResult result)
    {
        inventory = result.Inventory;
    }

    /// <summary>
    /// Walks coupon catalog versions starting at catalogIndex. Past the last coupon data entry, it
    /// reports the invalid-coupon message and stops. For a serverCoupon entry the player already
    /// owns, it advances and recurses; otherwise it tries to redeem that version. Example with 3
    /// entries: version 1 is owned, so version 2 is tried. If 2 fails with a non-invalid error,
    /// LogFailure tries 3. If 3 fails too, the index becomes 4, which is greater than 3, and the
    /// message appears.
    /// </summary>
    private void UseCoupon(string couponCode_)
    {
        couponCode = couponCode_;
        if (catalogIndex > MonoSingleton<DataManager>.Instance.GetCouponData().Count)
        {
            nodeLoading.gameObject.SetActive(false);
            textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_117");

            Debug.Log("CouponFail Already Use or Invalid Coupon");
        }
        else
        {
            COUPON_DATA data = MonoSingleton<DataManager>.Instance.GetCouponData(catalogIndex);

            if (data.serverCoupon == true)
            {
                bool exist = false;
                for (int i = 0; i < inventory.Count; i++)
                {
                    // The inventory CatalogVersion text is parsed as an integer to compare it with
                    // the numeric index. The loop runs through the whole inventory even after a
                    // match.
                    if (int.Parse(inventory[i].CatalogVersion) == catalogIndex)
                    {
                        exist = true;
                        Debug.Log("exist " + catalogIndex);
                    }
                }

                if (exist == false)
                {
                    Debug.Log("CoupoenRequest " + catalogIndex);
                    var request = new RedeemCouponRequest { CatalogVersion = catalogIndex.ToString(), CouponCode = couponCode };
                    PlayFabClientAPI.RedeemCoupon(request, LogSuccess, LogFailure);
                }
                else
                {
                    catalogIndex++;
                    UseCoupon(couponCode);
                }
            }
            else
            {
                Debug.Log("CoupoenRequest2 " + catalogIndex);
                var request = new RedeemCouponRequest { CatalogVersion = catalogIndex.ToString(), CouponCode = couponCode };
                PlayFabClientAPI.RedeemCoupon(request, LogSuccess, LogFailure);
            }
        }
    }

    /// <summary>
    /// Uses only the first catalog item's version. If the inventory holds that version and its
    /// coupon data is a serverCoupon, the search moves to the next index through UseCoupon.
    /// Otherwise, that version is redeemed directly. An empty catalog ends the search with the
    /// invalid-coupon message.
    /// </summary>
    void CatalogSuccess(GetCatalogItemsResult result)
    {
        if (result.Catalog.Count > 0)
        {
            bool existCoupon = false;

            for (int i = 0; i < inventory.Count; i++)
            {
                if (inventory[i].CatalogVersion == result.Catalog[0].CatalogVersion)
                {
                    COUPON_DATA data = MonoSingleton<DataManager>.Instance.GetCouponData(int.Parse(result.Catalog[0].CatalogVersion));
                    if (data.serverCoupon == true)
                    {
                        existCoupon = true;
                    }
                }
            }

            if (existCoupon)
            {
                catalogIndex++;
                UseCoupon(couponCode);
            }
            else
            {
                var request = new RedeemCouponRequest { CatalogVersion = result.Catalog[0].CatalogVersion, CouponCode = couponCode };
                PlayFabClientAPI.RedeemCoupon(request, LogSuccess, LogFailure);
            }
        }
        else
        {
            nodeLoading.gameObject.SetActive(false);
            textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_117");

            Debug.Log("CouponFail Already Use or Invalid Coupon");
        }
    }

    /// <summary>
    /// An invalid coupon code ends the search with the message. Any other error moves on to the
    /// next catalog version, so each version is tried in turn.
    /// </summary>
    private void LogFailure(PlayFabError error)
    {
        if (error.Error == PlayFabErrorCode.InvalidCouponCode)
        {
            nodeLoading.gameObject.SetActive(false);
            textCouponDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_117");

            Debug.Log("CouponFail Already Use or Invalid Coupon");
        }
        else
        {
            Debug.Log("CouponFail Already Use or Invalid Coupon " + error.HttpCode);
            catalogIndex++;
            UseCoupon(couponCode);
        }
    }

    /// <summary>
    /// Refreshes the inventory so the version just redeemed counts as owned in later checks, then
    /// shows and grants the reward for the current catalogIndex.
    /// </summary>
    private void LogSuccess(RedeemCouponResult result)
    {
        GetInventory();
        Debug.Log("Success" + result.CustomData);
        nodeLoading.gameObject.SetActive(false);
        ShowCouponReward(catalogIndex);
    }

    public void OnBtnLanguage()
    {
        nodeLanguage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resolves the current language as InitializeLanguage does: stored "None" means the system
    /// language, a stored name is parsed, and a parse failure falls back to English. Toggles are
    /// checked in the order Korean, Japanese, then English for anything else. Example: stored
    /// "None", the system is Japanese and Korean is on, so SetLanguage(Korean) is called and the
    /// restart prompt appears. With no change, the picker just closes.
    /// </summary>
    public void OnBtnLanguageConfirm()
    {
        SystemLanguage language = Application.systemLanguage;

        if (Singleton<GameConfigManager>.Instance.GetLanguage() == "None")
        {
            language = Application.systemLanguage;
        }
        else
        {
            try
            {
                language = Enums.GetEnums<SystemLanguage>(Singleton<GameConfigManager>.Instance.GetLanguage());
            }
            catch (System.Exception)
            {
                language = SystemLanguage.English;
            }
        }

        bool changed = false;

        if (toggleKorean.isOn)
        {
            if (language != SystemLanguage.Korean)
            {
                changed = true;
                language = SystemLanguage.Korean;
            }
        }
        else if (toggleJapanese.isOn)
        {
            if (language != SystemLanguage.Japanese)
            {
                changed = true;
                language = SystemLanguage.Japanese;
            }
        }
        else
        {
            if (language != SystemLanguage.English)
            {
                language = SystemLanguage.English;
                changed = true;
            }
        }

        if (changed)
        {
            nodeLanguageRestart.gameObject.SetActive(true);
            Singleton<GameConfigManager>.Instance.SetLanguage(language);
        }
        else
        {
            nodeLanguage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resolves the effective language, clears all three toggles, and turns on exactly one. Any
    /// language other than Japanese or Korean, such as a French system language when "None" is
    /// stored, shows as English.
    /// </summary>
    public void InitializeLanguage()
    {
        SystemLanguage realLanguage = SystemLanguage.English;

        if(Singleton<GameConfigManager>.Instance.GetLanguage() == "None")
        {
            realLanguage = Application.systemLanguage;
        }
        else
        {
            try
            {
                realLanguage = Enums.GetEnums<SystemLanguage>(Singleton<GameConfigManager>.Instance.GetLanguage());
            }
            catch (System.Exception)
            {
                realLanguage = SystemLanguage.English;
            }
        }

        toggleJapanese.isOn = false;
        toggleKorean.isOn = false;
        toggleEnglish.isOn = false;

        switch (realLanguage)
        {
            case SystemLanguage.Japanese:
                toggleJapanese.isOn = true;
                break;
            case SystemLanguage.English:
            // default shares the English label, so every unlisted language falls through to the
            // English toggle.
            default:
                toggleEnglish.isOn = true;
                break;

            case SystemLanguage.Korean:
                toggleKorean.isOn = true;
                break;
        }
    }

    /// <summary>
    /// Reached from the restart prompt that OnBtnLanguageConfirm shows. It loads the title scene by
    /// name, which must be a scene included in the build.
    /// </summary>
    public void OnBtnRestartConfirm()
    {
        SceneManager.LoadScene("TitleSceneGameSpark");
    }
}
