using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Goes straight to the title scene on the first frame.
        SceneManager.LoadScene("TitleScene");
	}
}
