/*
 * Runs the relic list screen: it shows the player's relic points and pieces, the reset and draw
 * costs, and one RelicListItem row per owned relic under nodeScroll. ShowUI either rebuilds the
 * rows from the user's relic list or keeps them. The reset and back buttons toggle a shared reset
 * mode that every row follows. The draw button checks locally that an undrawn grade-1 relic
 * remains and that points cover the price, then sends a relic_gatcha event. The response replaces
 * the whole relic list and adds a row for the drawn relic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


public class RelicUI : MonoBehaviour {
    public Text textResetAll;
    public Text textResetAllCost;

    public Text textReset;
    public Text textResetCost;

    public Text textRelicPoint;
    public Text textRelicPiece;

    public Text textGatcha;
    public Text textGatchaCost;

    public GameObject nodeScroll;
    public PopupRelicReset resetPopup;

    public GameObject nodeEmpty;
    public Button btnBack;
    public Image imageBack;

    /// <summary>
    /// Reset mode shared by all rows; each row is told of a change through EnableReset.
    /// </summary>
    bool enableReset = false;
    /// <summary>
    /// Blocks a second draw request until the first response arrives.
    /// </summary>
    bool request = false;

    /// <summary>
    /// Rows in creation order. A drawn relic's row is appended here but placed first among
    /// nodeScroll's children.
    /// </summary>
    List<RelicListItem> relicItem = new List<RelicListItem>();

    public void ShowUI (bool resetList = true) {
        imageBack.gameObject.SetActive( false );
        textResetAll.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_203" );
        UpdateAllResetCost();
        textReset.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_206" );
        // The single reset cost is parsed as a float and truncated before comma formatting.
        textResetCost.text = TextSupport.ToCommaString( (int)float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicReset" ) ) );

        UpdateInfo();

        // The draw price depends on how many relics are owned; with 3 relics,
        // GetRelicGambleData(3) supplies it.
        int userGambleNum = UserDataAccessor.currentUser.relicList.Count;
        RELIC_GAMBLE_DATA gambleData = MonoSingleton<DataManager>.Instance.GetRelicGambleData( userGambleNum );
        textGatcha.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_4" );
        textGatchaCost.text = TextSupport.ToFormatString( gambleData.price );

        // Showing the screen always leaves reset mode. Rows created or kept below have their
        // reset buttons hidden.
        enableReset = false;

        // A full rebuild destroys every row and creates one per owned relic, then moves nodeEmpty
        // back to the top of the scroll and shows it.
        if( resetList ) {
            for( int i = 0; i < relicItem.Count; i++ ) {
                GameObject.Destroy( relicItem[i].gameObject );
            }
            relicItem.Clear();

            for( int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++ ) {
                RelicListItem item = RelicListItem.Create( UserDataAccessor.currentUser.relicList[i], resetPopup );
                item.transform.SetParent( nodeScroll.transform );
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.EnableReset( enableReset );
                relicItem.Add( item );
            }
            nodeEmpty.transform.SetAsFirstSibling();
            nodeEmpty.gameObject.SetActive( true );
        }
        else {
            // Without a rebuild, the existing rows only pick up the reset mode cleared above.
            for( int i = 0; i < relicItem.Count; i++ ) {
                relicItem[ i ].EnableReset( enableReset );
            }
        }

        btnBack.gameObject.SetActive( false );
    }

    public void UpdateInfo () {
        textRelicPoint.text = TextSupport.ToCommaString( UserDataAccessor.currentUser.relicPointValue );
        textRelicPiece.text = TextSupport.ToCommaString( UserDataAccessor.currentUser.relicPieceValue );
    }

    public void UpdateAllResetCost () {
        // The total is the base RelicAllReset cost plus RelicRockPriceRatio per locked relic. For
        // example, base 500, ratio 100 and 2 locked relics give 700.
        int allResetCost = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicAllReset" ) );

        for( int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++ ) {
            if( UserDataAccessor.currentUser.relicList[ i ].isLock )
                allResetCost += ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicRockPriceRatio" ) );
        }

        textResetAllCost.text = TextSupport.ToCommaString( allResetCost );
    }

    public void OnBtnReset () {
        // Toggles reset mode on all rows; the back button is visible only while it is on.
        enableReset = !enableReset;

        for( int i = 0; i < relicItem.Count; i++ ) {
            relicItem[ i ].EnableReset( enableReset );
        }

        btnBack.gameObject.SetActive( enableReset );
    }

    public void OnBtnResetAll () {
        bool existResetRelic = false;
        // Reset-all is offered only if at least one relic is unlocked. If all are locked, or none
        // are owned, a toast is shown instead.
        for( int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++ ) {
            if( UserDataAccessor.currentUser.relicList[ i ].isLock == false )
                existResetRelic = true;
        }

        if( existResetRelic ) {
            resetPopup.SetResetAll( this );
        }
        else {
            MonoSingleton<BattleManager>.Instance.ShowToast( MonoSingleton<TextManager>.Instance.GetText( "Ares_235" ), 2f );
        }
    }

    public void OnBtnGatcha () {
        // Collects grade-1 relics not yet owned, comparing the table ids of owned relics. If none
        // remain, the draw is refused before any cost check.
        List<RELIC_DATA> relicList = MonoSingleton<DataManager>.Instance.GetRelicDataByGrade( 1 );

        int userGambleNum = UserDataAccessor.currentUser.relicList.Count;
        RELIC_GAMBLE_DATA gambleData = MonoSingleton<DataManager>.Instance.GetRelicGambleData( userGambleNum );

        List<int> undrawnRelics = new List<int>();
        for( int i = relicList.Count - 1; i >= 0; i-- ) {
            bool existRelic = false;
            for( int j = 0; j < UserDataAccessor.currentUser.relicList.Count; j++ ) {
                RELIC_DATA data = MonoSingleton<DataManager>.Instance.GetRelicData( UserDataAccessor.currentUser.relicList[ j ].dbNum );
                if( relicList[ i ].id == data.id ) {
                    existRelic = true;
                }
            }

            if( !existRelic )
                undrawnRelics.Add( relicList[ i ].num );
        }

        if( undrawnRelics.Count == 0 ) {
            MonoSingleton<BattleManager>.Instance.ShowToast( MonoSingleton<TextManager>.Instance.GetText( "Ares_205" ), 2f );
            return;
        }

        // Only relic points are checked against the price; the new balance comes from the
        // response.
        if( UserDataAccessor.currentUser.relicPointValue >= gambleData.price ) {
            RequestRelicGatcha();
        }
        else {
            MonoSingleton<BattleManager>.Instance.ShowToast( MonoSingleton<TextManager>.Instance.GetText( "Ares_89" ), 2f );
        }
    }

    void RequestRelicGatcha () {
        if( request )
            return;

        request = true;

        // The event carries no attributes; the drawn relic comes back in result.relic.
        new LogEventRequest().SetEventKey( "relic_gatcha" )
            .Send( (response) => {
                if( !response.HasErrors ) {
                    request = false;
                    var data = response.ScriptData.JSON;
                    ResponseRelicGatcha result = JsonUtility.FromJson<ResponseRelicGatcha>( data );
                    // The returned list replaces the local one as a whole, and each entry is
                    // loaded.
                    UserDataAccessor.currentUser.relicList = result.relicList;
                    for( int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++ ) {
                        UserDataAccessor.currentUser.relicList[i].Load();
                        // Only the drawn relic, matched by dbNum, gets a new row. It is placed
                        // first, plays the draw animation and hides nodeEmpty.
                        if( UserDataAccessor.currentUser.relicList[ i ].dbNum == result.relic.dbNum ) {
                            RelicListItem item = RelicListItem.Create( UserDataAccessor.currentUser.relicList[ i ], resetPopup );
                            item.transform.SetParent( nodeScroll.transform );
                            item.transform.SetAsFirstSibling();
                            item.transform.localPosition = Vector3.zero;
                            item.transform.localScale = Vector3.one;
                            item.EnableReset( enableReset );
                            item.SetGamebleAnimation();

                            this.relicItem.Add( item );

                            nodeEmpty.gameObject.SetActive( false );

                            // The scroll is shifted to y 230 while nodeEmpty is hidden;
                            // ShowEmptyNode moves it back to 348 after the animation.
                            nodeScroll.transform.localPosition = new Vector3( nodeScroll.transform.localPosition.x, 230f, 0f );
                            StartCoroutine( ShowEmptyNode() );
                        }
                    }

                    UserDataAccessor.currentUser.relicPointValue = result.relicPoint;
                    Singleton<GameConfigManager>.Instance.SaveCharacterSlot( true );

                    // ShowUI(false) updates labels and costs without rebuilding rows and hides
                    // imageBack. imageBack is therefore shown after it, and stays up until
                    // ShowEmptyNode hides it.
                    ShowUI( false );
                    imageBack.gameObject.SetActive( true );
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator( false );
                }
                else {
                    request = false;
                    Debug.Log( "Error Saving Player Data..." );
                    Debug.Log( response.Errors.GetString( "error" ) );

                    if( response.Errors.GetString( "error" ) != string.Empty ) {
                        foreach( KeyValuePair<string, object> pair in response.Errors.BaseData ) {
                            Debug.Log( string.Format( "{0} : {1}", pair.Key, pair.Value ) );
                            if( pair.Key == "error" ) {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode( pair.Value.ToString() );
                            }
                            else {
                                MonoSingleton<RequestManager>.Instance.HandleErrorCode( pair.Value.ToString() );
                            }
                        }
                    }
                    else {
                        MonoSingleton<RequestManager>.Instance.HandleErrorCode( response.Errors.JSON );
                    }

                }
                MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator( false );
            } );
    }

    /// <summary>
    /// Waits 2.7 seconds, restores nodeEmpty as the first child and the scroll position, then hides
    /// imageBack one frame later.
    /// </summary>
    IEnumerator ShowEmptyNode () {
        yield return new WaitForSeconds( 2.7f );
        nodeEmpty.gameObject.SetActive( true );
        nodeEmpty.transform.SetAsFirstSibling();
        nodeScroll.transform.localPosition = new Vector3( nodeScroll.transform.localPosition.x, 348f, 0f );

        yield return null;

        imageBack.gameObject.SetActive( false );

    }

    /// <summary>
    /// Toggles reset mode through OnBtnReset, then hides the back button in either case.
    /// </summary>
    public void OnBtnBack () {
        OnBtnReset();
        btnBack.gameObject.SetActive( false );
    }
}
