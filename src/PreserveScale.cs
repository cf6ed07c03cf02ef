using UnityEngine;


/// <summary>
/// Counter-scales this object against its parent's scale so its apparent size stays constant.
/// </summary>
[ExecuteInEditMode]
public class PreserveScale : MonoBehaviour
{
    [SerializeField] private bool initialized = false;
    [SerializeField] private Vector3 savedScale;
    [SerializeField] private float parentSavedScale;
    private Transform cachedTransform;

    private float currentParentScale, currentModifier;

    private void Awake()
    {
        cachedTransform = transform;
        Update();
    }

    // Reverse changes to the local scale
    private void Update()
    {
        if (cachedTransform == null) { cachedTransform = transform; }

        // In the editor outside play mode the saved scales are refreshed every frame, so edits
        // there become the new baseline.
        if (((Application.isEditor && (!Application.isPlaying)) || (!initialized)))
        {
            this.initialized = true;
            savedScale = cachedTransform.localScale;

            if (cachedTransform.parent)
            {
                // Squared magnitude of the parent scale is the reference, not its components; the
                // square root of the ratio below turns it back into a scale factor.
                parentSavedScale = cachedTransform.parent.localScale.sqrMagnitude;
            }
            else
            {
                parentSavedScale = 1f;
            }
        } else
        {
            if (cachedTransform.parent)
            {
                currentParentScale = cachedTransform.parent.localScale.sqrMagnitude;
            }
            else
            {
                currentParentScale = 1f;
            }

            // Divides by zero if the parent's saved scale was zero.
            currentModifier = Mathf.Sqrt(currentParentScale / this.parentSavedScale);

            cachedTransform.localScale = savedScale / currentModifier;

        }
    }
}
