using UnityEngine;

/// <summary>
/// Set up in the scene: the holder that popups are spawned under, and the popup prefabs.
/// </summary>
public class OverlayManager : Singleton<OverlayManager>
{
    public Transform PopupHolder;
    public GameObject PopupPromoSinglePrefab;
    public GameObject PopupPromoMultiPrefab;
    public GameObject PopupThankYouPrefab;
}
