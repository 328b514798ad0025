/*
 * Drives one row of the relic list: it shows a relic's name, level, scaled effect text, lock state
 * and the cost of its next step, and sends lock and upgrade events to GameSparks. Create loads and
 * instantiates the prefab and calls Initialize. Initialize reads the relic's table data and the
 * grade's tuning values from DataManager and fills the texts and icons. OnBtnLock and the upgrade
 * path share one request flag, so a row has at most one of these calls open at a time. Each
 * successful response writes the returned relic back into the user's relic list, rebinds this row
 * to it and redraws the row.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Spine;
using Spine.Unity;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;


public class RelicListItem : MonoBehaviour {
    public Text textName;
    public Text textDescription;
    public Image imageIcon;
    public Image imageLock;
    public Image imageUnlock;
    public Image imageUpPoint;
    public Image imageUpPiece;
    public Text textLock;
    public Text textBtnName;
    public Text textCost;
    public Button btnUp;
    public Button btnReset;
    public Text textReset;
    public Text textResetCost;
    /// <summary>
    /// Popup handed in by the owning list; OnBtnReset passes this row's relic to it.
    /// </summary>
    PopupRelicReset resetPopup;
    public SkeletonAnimation animUp;
    public SkeletonAnimation animReinforce;


    public Image imageEmpty;
    public SkeletonAnimation animGamble;

    /// <summary>
    /// The relic shown by this row. After a server response it is replaced by the entry stored in
    /// the user's relic list, so both refer to the same object.
    /// </summary>
    Relic relic;
    /// <summary>
    /// Set while a lock or upgrade event is waiting for its response. Both response branches clear
    /// it, and taps while it is set are ignored.
    /// </summary>
    bool request = false;

    /// <summary>
    /// Only instantiates the loaded prefab and initializes it; the caller must parent, place and
    /// scale the returned row.
    /// </summary>
    public static RelicListItem Create (Relic relic, PopupRelicReset resetPopup_) {
        GameObject originRelicItemObj = MonoSingleton<ResourceLoader>.Instance.LoadPrefab( "RelicListItem" );
        GameObject relicItemObj = GameObject.Instantiate( originRelicItemObj );

        RelicListItem relicItem = relicItemObj.GetComponent<RelicListItem>();
        relicItem.Initialize( relic, resetPopup_ );

        return relicItem;
    }

    public void Initialize (Relic relic_, PopupRelicReset resetPopup_) {
        relic = relic_;
        resetPopup = resetPopup_;

        // The animations and the empty cover start hidden. Initialize runs again after each
        // upgrade, so this also clears the previous effects before they are replayed.
        animUp.gameObject.SetActive( false );

        animReinforce.gameObject.SetActive( false );

        animGamble.gameObject.SetActive(false);
        imageEmpty.gameObject.SetActive(false);



        RELIC_DATA relicData = MonoSingleton<DataManager>.Instance.GetRelicData( relic.dbNum );

        imageIcon.sprite = MonoSingleton<SpriteManager>.Instance.GetSprite( "UI", relicData.icon, false );
        textName.text = relicData.name + " Lv" + relic.levelValue;
        // The description template gets value plus one valueRatio for each level above 1. For
        // example, value 10 and valueRatio 2 at level 3 give 10 + 2 * 2 = 14.
        textDescription.text = string.Format( relicData.description, (int)relicData.value +  ((int)relic.levelValue - 1) * relicData.valueRatio );

        textReset.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_187" );
        textResetCost.text = MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicReset" );

        // Tuning values are strings keyed by grade, such as RelicGrade2MaxLv. They are parsed as
        // floats and truncated, so "12.7" becomes 12, and a non-numeric value makes float.Parse
        // throw.
        int maxLevel = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "MaxLv" ) );
        // Point price grows linearly with level. For example, Price 100 and PriceRatio 50 at level
        // 4 give 100 + 3 * 50 = 250.
        int upPointPrice = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "Price" ) ) + ( ((int)relic.levelValue - 1) * ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "PriceRatio" ) ));
        int upPieceCost = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "UpPrice" ) );

        // At or above the grade's max level, the button shows the UpPrice piece cost and the piece
        // icon in place of the point price; grade 6 relics show Max here.
        if( (int)relic.levelValue >= maxLevel ) {
            textBtnName.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_18" );
            textCost.text = TextSupport.ToCommaString( upPieceCost );

            imageUpPiece.gameObject.SetActive( true );
            imageUpPoint.gameObject.SetActive( false );

            if( ( int )relicData.grade == 6 )
                textBtnName.text = "Max";
        }
        else {
            imageUpPiece.gameObject.SetActive( false );
            imageUpPoint.gameObject.SetActive( true );

            textBtnName.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_17" );
            textCost.text = TextSupport.ToCommaString( upPointPrice );
        }

        // UpdateLock also refreshes the list screen's total reset cost through BattleManager, so
        // the battle UI's relicUI must be reachable whenever a row is initialized.
        UpdateLock();
    }

    /// <summary>
    /// In reset mode the row shows its reset button in place of the upgrade button.
    /// </summary>
    public void EnableReset (bool enable) {
        btnUp.gameObject.SetActive( !enable );
        btnReset.gameObject.SetActive( enable );
    }

    public void OnBtnReset () {
        // Hands the relic and the list screen to the popup; this row sends no request here.
        resetPopup.SetReset( relic, MonoSingleton<BattleManager>.Instance._battleUI.relicUI );
    }

    public void OnBtnLock () {
        if( request )
            return;

        MonoSingleton<SoundManager>.Instance.PlaySound( SoundType.Button3 );

        request = true;
        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator( true );

        // Only the relic's dbNum is sent. The new lock state is whatever relicInfo the response
        // carries.
        new LogEventRequest().SetEventKey( "relic_lock" )
            .SetEventAttribute( "relicDBNum", relic.dbNum )
            .Send( ( response ) => {
                if( !response.HasErrors ) {
                    request = false;
                    var data = response.ScriptData.JSON;
                    ResponseRelicLock result = JsonUtility.FromJson<ResponseRelicLock>( data );
                    // Every entry with this dbNum is replaced by the returned relic and reloaded,
                    // and this row is rebound to it, so the row and the user's list share one
                    // object afterward.
                    for( int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++ ) {
                        if( UserDataAccessor.currentUser.relicList[ i ].dbNum == relic.dbNum ) {
                            UserDataAccessor.currentUser.relicList[ i ] = result.relicInfo;
                            relic = UserDataAccessor.currentUser.relicList[ i ];
                            UserDataAccessor.currentUser.relicList[ i ].Load();
                        }
                    }

                    UpdateLock();
                    MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator( false );
                }
                else {
                    // The flag is cleared before the errors are handled, so the player can tap
                    // again.
                    request = false;
                    Debug.Log( "Error Saving Player Data..." );
                    Debug.Log( response.Errors.GetString( "error" ) );

                    // When the errors carry an error field, each error value is passed to
                    // HandleErrorCode; otherwise the whole error JSON is passed.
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
    /// Checks the cost locally before sending. At max level it needs enough relic pieces and a
    /// grade below 6; below max it needs enough relic points.
    /// </summary>
    public void OnBtnUp () {
        RELIC_DATA relicData = MonoSingleton<DataManager>.Instance.GetRelicData( relic.dbNum );

        int maxLevel = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "MaxLv" ) );
		// Same formulas as in Initialize; they must stay in step so that the cost shown matches
		// the cost checked here.
		int upPointPrice = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "Price" ) ) + ( ((int)relic.levelValue - 1) * ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "PriceRatio" ) ));
        int upPieceCost = ( int )float.Parse( MonoSingleton<DataManager>.Instance.GetGameScriptData( "RelicGrade" + relicData.grade + "UpPrice" ) );

        if( (int)relic.levelValue >= maxLevel ) {
            if( UserDataAccessor.currentUser.relicPieceValue >= upPieceCost && ( int )relicData.grade < 6 ) {
                RequestRelicUpgrade();
            }
            else {
                // A grade 6 relic at max level does nothing on tap and shows no toast.
                if( ( int )relicData.grade != 6 ) {
                    MonoSingleton<BattleManager>.Instance.ShowToast( MonoSingleton<TextManager>.Instance.GetText( "Ares_89" ), 2f );
                }
            }
        }
        else {
            if( UserDataAccessor.currentUser.relicPointValue >= upPointPrice ) {
                RequestRelicUpgrade();
            }
            else {
                MonoSingleton<BattleManager>.Instance.ShowToast( MonoSingleton<TextManager>.Instance.GetText( "Ares_89" ), 2f );
            }
        }
    }

    /// <summary>
    /// Public, so it can be reached without OnBtnUp's cost check; it still honors the request flag.
    /// </summary>
    public void RequestRelicUpgrade () {
        if( request )
            return;

        MonoSingleton<SoundManager>.Instance.PlaySound( SoundType.Button3 );

        request = true;
        MonoSingleton<BattleManager>.Instance._battleUI.ShowIndicator( true );

        new LogEventRequest().SetEventKey( "relic_upgrade" )
            .SetEventAttribute( "relicDBNum", relic.dbNum )
            .Send( (response) => {
                if( !response.HasErrors ) {
                    request = false;
                    var data = response.ScriptData.JSON;
                    ResponseRelicUpgrade result = JsonUtility.FromJson<ResponseRelicUpgrade>( data );
                    for( int i = 0; i < UserDataAccessor.currentUser.relicList.Count; i++ ) {
                        if( UserDataAccessor.currentUser.relicList[ i ].dbNum == relic.dbNum ) {
                            UserDataAccessor.currentUser.relicList[ i ] = result.relicInfo;
                            relic = UserDataAccessor.currentUser.relicList[ i ];
                            UserDataAccessor.currentUser.relicList[ i ].Load();
                        }
                    }

                    // Balances are taken from the response rather than subtracted locally.
                    UserDataAccessor.currentUser.relicPointValue = result.relicPoint;
                    UserDataAccessor.currentUser.relicPieceValue = result.relicPiece;
                    // Refreshes player stats, the squad stat panel and the list screen's point and
                    // piece labels before the row itself is redrawn.
                    MonoSingleton<BattleManager>.Instance.UpdatePlayerData();
                    MonoSingleton<BattleManager>.Instance._battleUI.RefreshStatSquad();
                    MonoSingleton<BattleManager>.Instance._battleUI.relicUI.UpdateInfo();

                    // Initialize recomputes level, description and next cost for the new level and
                    // hides the effect animations, so the effects must be switched on after it, as
                    // below.
                    Initialize( relic, resetPopup );
                    Singleton<GameConfigManager>.Instance.SaveCharacterSlot( true );

                    animUp.gameObject.SetActive( true );
                    animUp.state.SetAnimation( 0, "animation", false );

                    animReinforce.gameObject.SetActive( true );
                    animReinforce.state.SetAnimation( 0, "reinforce", false );

                    MonoSingleton<SoundManager>.Instance.PlaySound( SoundType.levelup );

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
    /// Picks text and icon from relic.isLock, then recomputes the list's total reset cost, which
    /// depends on how many relics are locked.
    /// </summary>
    public void UpdateLock () {
        if( relic.isLock ) {
            textLock.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_195" );
            imageLock.gameObject.SetActive( true );
            imageUnlock.gameObject.SetActive( false );
        }
        else {
            textLock.text = MonoSingleton<TextManager>.Instance.GetText( "Ares_194" );
            imageLock.gameObject.SetActive( false );
            imageUnlock.gameObject.SetActive( true );
        }

        MonoSingleton<BattleManager>.Instance._battleUI.relicUI.UpdateAllResetCost();
    }

    /// <summary>
    /// Removing the handler before adding it keeps a single subscription even if this runs more
    /// than once on the same row.
    /// </summary>
    public void SetGamebleAnimation () {
        // imageEmpty covers the row until the animation's change event uncovers it.
        imageEmpty.gameObject.SetActive( true);
        animGamble.gameObject.SetActive( true );
        animGamble.state.Event -= HandleEvent;
        animGamble.state.Event +=  HandleEvent;
        animGamble.state.SetAnimation( 0, "animation", false );


        
    }
    /// <summary>
    /// Reacts only to the Spine event named change; other events of the animation are ignored.
    /// </summary>
    void HandleEvent (TrackEntry entry, Spine.Event e) {
        if( e.Data.Name == "change" ) {
            imageEmpty.gameObject.SetActive( false );
            MonoSingleton<SoundManager>.Instance.PlaySound( SoundType.SoundDoor );
        }
    }
}
