/*
 * Fills each squad portrait from the current user's squad, in order.
 */
using UnityEngine;

public class SquadUI : MonoBehaviour {
    #region PUBLIC MEMBER VARIABLES : DATA

    public CharacterPortrait[] portraits = new CharacterPortrait[12];

    #endregion // PUBLIC MEMBER VARIABLES : DATA

    #region PUBLIC METHODS : ETC

    /// <summary>
    /// 초기화
    /// </summary>
    public void Initialize() {
        for (int i = 0; i < portraits.Length; i++) {
            // The squad list needs at least portraits.Length entries. The second argument is the
            // 1-based slot number, so portraits[0] gets slot 1.
            portraits[i].Initialize(UserDataAccessor.currentUser.squad[i], i + 1);
        }
    }

    #endregion // PUBLIC METHODS : ETC
}
