/*
 * Callback for selecting a character by id, with showToast defaulting to true.
 */
using UnityEngine;

public delegate void OnSelectCharacter(uint id, bool showToast = true);
