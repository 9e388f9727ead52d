/*
 * Hides its object once at start if no rewarded video is ready.
 */
using UnityEngine;

public class HideOnVideoAdNotAvailable : MonoBehaviour
{
    private void Start()
    {
        if (!AdsManager.CheckVideoAvailability())
        {
            gameObject.SetActive(false);
        }
    }
}
