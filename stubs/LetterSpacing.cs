// Stand-in for the LetterSpacing UI text effect: nothing is drawn, so it has no members.
using UnityEngine;

public class LetterSpacing : MonoBehaviour { }
