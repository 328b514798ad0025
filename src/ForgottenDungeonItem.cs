/*
 * Sets the dungeon entry's label from a localized text key once, on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgottenDungeonItem : MonoBehaviour
{
    public Text textGotoDungeon;

    void Awake()
    {
        textGotoDungeon.text = MonoSingleton<TextManager>.Instance.GetText("Ares_183");
    }
}
