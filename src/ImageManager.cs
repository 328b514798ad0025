/*
 * Holds sprite references, assigned in the Unity inspector, for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageManager : MonoSingleton<ImageManager>
{
    public Sprite ad;
    public Sprite md;
    public Sprite tp;

    public Sprite[] grade = new Sprite[6];
    public Sprite[] job = new Sprite[5];
}
