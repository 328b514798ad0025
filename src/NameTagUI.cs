/*
 * Holds a name label reference and calls Refresh once when Unity runs Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameTagUI : MonoBehaviour
{
    public Text textName;

    private int level;

    public void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
    }

    public void Update()
    {
    }
}
