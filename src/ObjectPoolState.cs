/*
 * States of a pooled object; Count equals None, which is 2, the number of real states.
 */
using UnityEngine;

public enum ObjectPoolState
{
    Activate = 0,
    Deactivate,

    None,
    Count = None,
}
