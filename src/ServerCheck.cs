/*
 * Plain data holder with one public boolean flag, check, and no logic.
 */
using UnityEngine;

public class ServerCheck
{
    public bool check;
}
