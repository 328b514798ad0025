/*
 * Plays a full-screen black fade between stages and shows a death or fail animation over it. Show
 * restarts the fade. After one second the image fades to black over two seconds and back over two
 * more. The stage scene UI then opens for the current stage unless ShowDeath or ShowFail ran
 * meanwhile, and the object deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ScreenChangeUI : MonoBehaviour {
    public Image image;
    public SkeletonAnimation deathAnimation;

    bool showStage = false;

    public void Show () {
        showStage = true;

        gameObject.SetActive( true );
        deathAnimation.gameObject.SetActive( false );
        image.color = new Color( 0, 0, 0, 0 );

        // Stopping running coroutines makes a repeated Show restart the fade from transparent,
        // instead of running two fades at once.
        StopAllCoroutines();
        StartCoroutine( FadeCoroutine() );
    }

    public void ShowDeath () {
        // Clearing showStage keeps a running fade from opening the stage UI when it ends.
        showStage = false;

        deathAnimation.gameObject.SetActive( true );
        deathAnimation.state.SetAnimation( 0, "death", false );
    }

    public void ShowFail () {
        showStage = false;

        deathAnimation.gameObject.SetActive( true );
        deathAnimation.state.SetAnimation( 0, "fail", false );
    }

    IEnumerator FadeCoroutine () {
        yield return new WaitForSeconds( 1f );

        float time = 0;
        float targetTime = 2;
        while( true ) {
            time += Time.deltaTime;
            // Alpha is elapsed time over 2 seconds, so 1 second in gives 0.5.
            image.color = new Color( 0, 0, 0, time / targetTime );
            if( time >= targetTime )
                break;

            yield return null;
        }

        time = 0;
        while( true ) {
            time += Time.deltaTime;
            image.color = new Color( 0, 0, 0, 1 - time / targetTime );
            if( time >= targetTime )
                break;

            yield return null;
        }


        if( showStage )
            MonoSingleton<BattleManager>.Instance._battleUI.ShowStageSceneUI( ( int )UserDataAccessor.currentUser.currentStageValue );

        gameObject.SetActive( false );

    }

}
