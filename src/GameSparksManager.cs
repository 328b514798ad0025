using UnityEngine;

/// <summary>
/// The first instance wins and persists; later copies destroy themselves.
/// </summary>
public class GameSparksManager : MonoBehaviour {
    // Public reference to itself, Singleton design pattern
    public static GameSparksManager instance = null;

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }
}
