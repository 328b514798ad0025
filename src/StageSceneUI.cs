/*
 * Shows a stage-number banner with a Spine "ready go" animation and hides itself when that
 * animation completes. Show sets the text and position, activates the object and restarts
 * initCoroutine. One frame later, initCoroutine registers the completion handler and starts the
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine;

public class StageSceneUI : MonoBehaviour {
    #region PUBLIC MEMBER VARIABLES : RESOURCE
    public Text textStage;
    public Spine.Unity.SkeletonAnimation anim;
    #endregion

    readonly Vector3 defaultPos = new Vector3(-137, 0, 0);


    public void Show(int stage) {
        this.textStage.text = stage.ToString();
        gameObject.SetActive(true);

        this.textStage.transform.localPosition = defaultPos;

        StopAllCoroutines();
        StartCoroutine(initCoroutine());
    }

    IEnumerator initCoroutine() {
        yield return null;
        
        // Removing the handler before adding it keeps a single subscription when Show runs more
        // than once. The handler fires when any track entry completes.
        this.anim.state.Complete -= AnimationEndCallback;
        this.anim.state.Complete += AnimationEndCallback;
        this.anim.state.SetAnimation(0, "ready go", false);

        textStage.color = new Color(1f, 1f, 1f, 1f);

        float time = 0.0f;
        float targetTime = 0.7f;
        while (true) {
            // time grows by deltaTime / 0.7 until it reaches 0.7, so this wait lasts about 0.49 s.
            // The next loop works the same way and lasts about 0.64 s.
            time += Time.deltaTime / targetTime;
            if (time >= targetTime) { break; }
            yield return null;
        }


        time = 0f;
        targetTime = 0.8f;
        while (true) {
            time += Time.deltaTime / targetTime;
            if (time >= targetTime) {
                break;
            }
            yield return null;
        }
    }

    void AnimationEndCallback(TrackEntry trackEntry) {
        // Deactivating the object also stops its running coroutines.
        gameObject.SetActive(false);
    }
}
