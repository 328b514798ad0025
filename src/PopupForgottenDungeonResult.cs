/*
 * Shows the result popup for a cleared forgotten-dungeon floor. The single-argument SetPopup rolls
 * that floor's relic-piece drops and adds the relic-point bonus. It then credits both to the
 * current user, raises the best floor, advances the current floor and saves. The three-argument
 * overload only shows gains computed by its caller and saves, leaving user totals and floor
 * progress unchanged. The buttons hide the popup and hand control to BattleManager, or show a
 * two-second info toast.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupForgottenDungeonResult : MonoBehaviour
{
    public Text textTitle;
    public Text textDescription;
    public Text textRelicPoint;
    public Text textRelicPiece;
    public Text textManageRelic;
    public Text textStage;
    public GameObject nodePoint;
    public GameObject nodePiece;

    /// <summary>
    /// Rewards are looked up by the floor argument, but progress below reads and increments the
    /// stored currentFloorValue. The two agree only when the caller passes the floor just cleared.
    /// </summary>
    public void SetPopup(int floor)
    {
        gameObject.SetActive(true);
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Success);

        textTitle.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_199"),floor);
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_200");

        Debug.Log("DungeonFloor");
        var data = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData(floor);

        textManageRelic.text = MonoSingleton<TextManager>.Instance.GetText("Ares_189");
        textStage.text = MonoSingleton<TextManager>.Instance.GetText("Ares_211");

        // The base points are raised by a percentage bonus. For example, relicPoint 200 with
        // GetRelicPointDrop returning 25 gives 200 + (200 * 25) / 100 = 250.
        double point = data.relicPoint + ((data.relicPoint * DataCalculator.Common.GetRelicPointDrop()) / 100);
        textRelicPoint.text = point.ToCommaString();

        double relicPiece = 0;
        // dropDBNum, dropChance and dropValue are parallel arrays read at the same index. The
        // other two must be at least as long as dropDBNum. Because of the short-circuit &&, only
        // RelicChip entries roll a chance; other drops are neither rolled nor counted here.
        for(int i = 0; i < data.dropDBNum.Length; i++)
        {
            var item = MonoSingleton<DataManager>.Instance.GetItemData((int)data.dropDBNum[i]);
            //상자 확률 계산
            if (item.index == "RelicChip" && DataCalculator.Common.GetRandomSuccess((int)data.dropChance[i]))
            {
                // The drop value is cast to int before it is added, so any fraction is dropped.
                // Two successful entries of 3 and 4 give 7 pieces.
                relicPiece += (int)data.dropValue[i];
            }
        }

        // A row is shown only for a positive total, so a failed roll leaves the piece row hidden.
        if(relicPiece > 0)
        {
            nodePiece.gameObject.SetActive(true);
        }
        else
        {
            nodePiece.gameObject.SetActive(false);
        }

        if(point > 0)
        {
            nodePoint.gameObject.SetActive(true);
        }
        else
        {
            nodePoint.gameObject.SetActive(false);
        }

        // Totals are credited before the floor counters change, and all user changes finish before
        // the save at the end.
        UserDataAccessor.currentUser.relicPieceValue += relicPiece;
        textRelicPiece.text = relicPiece.ToCommaString();


        UserDataAccessor.currentUser.relicPointValue += point;

        //최고층 이상이면 업데이트
        if((int)UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue < (int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue)
        {
            // The best floor takes the current floor before the increment, so it records the floor
            // just cleared. For example, current 5 with best 4 gives best 5, then current 6.
            UserDataAccessor.currentUser.forgottenDungeonInfo.maxFloorValue = UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue;
        }
        // 다음스테이지 오픈
        UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)(int)(UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue + 1);

        // The save runs after every user field above has been updated.
        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    /// <summary>
    /// Gains arrive already computed. Nothing here adds them to the user or moves floor progress,
    /// so the caller must do both.
    /// </summary>
    public void SetPopup(int floor, double gainRelicPoint, double gainRelicPiece)
    {
        gameObject.SetActive(true);
        MonoSingleton<SoundManager>.Instance.PlaySound(SoundType.Success);

        textTitle.text = string.Format(MonoSingleton<TextManager>.Instance.GetText("Ares_199"), floor);
        textDescription.text = MonoSingleton<TextManager>.Instance.GetText("Ares_200");

        Debug.Log("DungeonFloor");
        var data = MonoSingleton<DataManager>.Instance.GetForgottenDungeonData(floor);

        textManageRelic.text = MonoSingleton<TextManager>.Instance.GetText("Ares_189");
        textStage.text = MonoSingleton<TextManager>.Instance.GetText("Ares_211");

        textRelicPoint.text = gainRelicPoint.ToCommaString();

        if (gainRelicPiece > 0)
        {
            nodePiece.gameObject.SetActive(true);
        }
        else
        {
            nodePiece.gameObject.SetActive(false);
        }

        if (gainRelicPoint > 0)
        {
            nodePoint.gameObject.SetActive(true);
        }
        else
        {
            nodePoint.gameObject.SetActive(false);
        }

        textRelicPiece.text = gainRelicPiece.ToCommaString();

        Singleton<GameConfigManager>.Instance.SaveCharacterSlot(true);
    }

    //관리
    public void OnBtnManageRelic()
    {
        // The popup hides, opens the relic panel, sets BattleState.WaitEnemy and shows the battle
        // loading node, in that order.
        gameObject.SetActive(false);
        MonoSingleton<BattleManager>.Instance._battleUI.OnBtnRelic();
        MonoSingleton<BattleManager>.Instance.state = BattleState.WaitEnemy;
        MonoSingleton<BattleManager>.Instance._battleUI._nodeLoading.gameObject.SetActive(true);
    }

    //스테이지 열기
    public void OnBtnStage()
    {
        // Starting is allowed up to a stored floor of 100. A value of 101 or more shows the toast
        // and keeps the popup open.
        if((int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue > 100)
        {
            MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_252"),2f);
        }
        else
        {
            // The stored floor is used, which SetPopup(int) has already advanced past the cleared
            // floor.
            MonoSingleton<BattleManager>.Instance.StartForgottenDungeon((int)UserDataAccessor.currentUser.forgottenDungeonInfo.currentFloorValue);
            gameObject.SetActive(false);
        }
    }

    public void OnBtnRelicPoint()
    {
        MonoSingleton<BattleManager>.Instance.ShowToast(MonoSingleton<TextManager>.Instance.GetText("Ares_201"),2f);
    }

    public void OnBtnRelicPiece()
    {
        // The toast text is the RelicChip item's own description from the item data.
        var itemData = MonoSingleton<DataManager>.Instance.GetItemData("RelicChip");
        MonoSingleton<BattleManager>.Instance.ShowToast(itemData.description,2f);
    }
}
