/*
 * Switches between the town and battle views of one loaded scene by toggling their root objects
 * and canvases, and records the current view in GameConfigManager; Awake starts in town.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoSingleton<GameManager>
{
    public GameObject nodeBattleScene;
    public GameObject nodeTownScene;

    public Canvas battleCanvas;
    public Canvas townCanvas;

    public void Awake()
    {
        // Runs during Awake, so the four public references must already be assigned in the
        // inspector.
        ChangeScene(EScene.Town);
    }

    public void ChangeScene(EScene scene)
    {
        Debug.Log("ChangeScene");
        StartCoroutine(ChangeSceneCoroutine(scene));
    }

    IEnumerator ChangeSceneCoroutine(EScene scene)
    {
        // This switch runs synchronously inside StartCoroutine, before the first yield, so the
        // views have already changed when ChangeScene returns.
        switch(scene)
        {
            case EScene.Town:
                Singleton<GameConfigManager>.Instance.currentScene = EScene.Town;
                nodeBattleScene.SetActive(false);
                nodeTownScene.SetActive(true);
                battleCanvas.gameObject.SetActive(false);
                townCanvas.gameObject.SetActive(true);

                // Only the town branch resets timeScale; entering battle keeps whatever value is
                // current.
                Time.timeScale = 1;
                break;
            case EScene.Battle:
                Singleton<GameConfigManager>.Instance.currentScene = EScene.Battle;
                nodeTownScene.SetActive(false);
                nodeBattleScene.SetActive(true);
                battleCanvas.gameObject.SetActive(true);
                townCanvas.gameObject.SetActive(false);

                BattleManager.Instance.ChangeScene();
                break;

            case EScene.None:
                break;
        }

        yield return null;
    }
}
