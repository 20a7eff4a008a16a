/*
 * Each time the object is enabled, sets the box collider's x and y size to the rect transform's
 * width and height, keeping the collider's depth.
 */
using UnityEngine;

public class ColliderSize : MonoBehaviour
{
    [SerializeField]
    private BoxCollider collider;
    [SerializeField]
    private RectTransform rectTransform;
    private void OnEnable()
    {
        collider.size = new Vector3(rectTransform.rect.width, rectTransform.rect.height, collider.size.z);
    }
}
