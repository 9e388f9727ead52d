/*
 * One safe in the knock-out bonus panel: a tap passes this safe to the controller, and
 * RestartButton returns it to its start position, unit scale, idle Spine loop and visible state.
 */
using Spine.Unity;
using UnityEngine;

public class KnockOutSafeButton : MonoBehaviour
{
    public KnockOutSafeController knockOutSafeController;
    public SkeletonGraphic skeleton;

    public RectTransform rectTransform;
    public Vector2 initialPosition;

    private Vector3 initialScale;

    void Start()
    {
        initialScale = new Vector3(1, 1, 1);

        transform.localScale = initialScale;
    }

    public void RestartButton()
    {
        rectTransform.anchoredPosition = initialPosition;

        transform.localScale = initialScale;

        //Set Spine idle
        skeleton.Skeleton.SetSlotsToSetupPose();
        // Clearing tracks before queuing idle stops a leftover open animation, so the idle loop
        // does not wait behind it.
        skeleton.AnimationState.ClearTracks();

        skeleton.AnimationState.AddAnimation(0, "idle", true, 0);

        gameObject.SetActive(true);
    }

    public void SelectSafe()
    {
        knockOutSafeController.SetSelectedSafe(this);

        Debug.Log("opa");
    }
}
