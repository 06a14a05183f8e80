/*
 * Defines enums for three UI levels and for four show directions plus None.
 */
using UnityEngine;
using UnityEngine.UI;

public enum UILevel
{
    Level1 = 1,
    Level2 =2,
    Level3 = 3,
}

public enum ShowType
{ 
    None = 0,
    LeftToRight = 1,
    RighrToLeft =2,
    UpToBottom = 3,
    BottomToUp = 4,
}
