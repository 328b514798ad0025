using UnityEngine;

/// <summary>
/// Next-wave panel of the battle screen. BattleUI keeps it as a scene reference only.
/// </summary>
public class NextWaveUI : MonoBehaviour
{
}
