/*
 * Sizes four edge colliders to the camera view on Start. Elements 0 and 1 become full-width bars
 * and 2 and 3 full-height bars, all 0.15 thick, by doubling the absolute world coordinates of the
 * top-left screen corner, which spans the view when the camera is centred on the origin.
 */
using Alpha;
using UnityEngine;

public class BgHandler : MonoBehaviour
{
    [SerializeField] private Camera camera;
    [SerializeField] private BoxCollider2D[] collider2Ds;

    private void Start()
    {
        SetColliders();
    }

    private void SetColliders()
    {
        var cameraPoint = camera.ScreenToWorldPoint(new Vector3(0, camera.pixelHeight, camera.nearClipPlane));

        var colSize = new Vector2(Mathf.Abs(cameraPoint.x) * 2, 0.15f);
        collider2Ds[1].size = colSize;
        collider2Ds[0].size = colSize;

        colSize = new Vector2(0.15f, Mathf.Abs(cameraPoint.y) * 2);
        collider2Ds[3].size = colSize;
        collider2Ds[2].size = colSize;
    }
}
