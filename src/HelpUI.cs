using UnityEngine;
using System;

/// <summary>
/// Help screen with a link to the store.
/// </summary>
public class HelpUI : MonoBehaviour
{
    public Action btnStoreCallback;
}
