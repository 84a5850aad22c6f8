/*
 * Draws an aiming preview from pooled "Guide" dots. UpdateGuideLine first releases the previous
 * dots through Init, then casts a line against the "BG" layer along the aim direction. On a hit,
 * it places a marker dot near the hit point, fills dots from the ball toward it at fixed spacing,
 * and adds six dots along the reflected direction. When the cast hits nothing, no dots are drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuideLine : MonoBehaviour
{
    [SerializeField]
    private Camera camera;
    private Transform myTransform;
    private List<GameObject> guideList = new List<GameObject>();
    
    private void Awake()
    {
        myTransform = transform;
    }
    
    public void Init()
    {
        for (int i = 0; i < guideList.Count; i++)
        {
            Alpha.Singleton<ObjectPoolManager>.Instance.Release(guideList[i]);
        }
        
        guideList.Clear();
    }
    
    public void UpdateGuideLine(Vector3 ballPos, Vector3 _dir)
    {
        Init();
        
        Vector3 origin = new Vector3(ballPos.x, ballPos.y, 20);
        float dotSpacing = 0.15f;
        // Dots shrink with the camera's orthographic size. A size of 2.84 gives scale 0.5, and any
        // size at or above 5.68 is capped at 1.
        float scale = camera.orthographicSize / 5.68f;
        if (scale > 1)
            scale = 1;
        
        RaycastHit2D hit;
        Vector2 lineStart = new Vector2(origin.x, origin.y);
        // The cast reaches 100 spacing steps, which is 15 units times the length of _dir.
        Vector2 lineEnd = new Vector2(origin.x + _dir.x * dotSpacing * 100, origin.y + _dir.y * dotSpacing * 100);
        hit = Physics2D.Linecast(lineStart, lineEnd, 1 << LayerMask.NameToLayer("BG"));
        
        GameObject go = null;
        Guide guide = null;
        
        Vector3 endPos = Vector3.zero;
        if (hit && hit.collider != null)
        {
            // The hit point is scaled by 0.98 on y for the collider named "up", and by 0.97 on x
            // for other colliders. Either way, this pulls it toward the world origin.
            if(hit.collider.name.Equals("up"))
            {
                endPos = new Vector3(hit.point.x, hit.point.y * 0.98f, 20);
            }
            else
            {
                endPos = new Vector3(hit.point.x * 0.97f, hit.point.y, 20);
            }
            
            float sqrMag = (endPos - origin).sqrMagnitude;
            
            go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
            guide = go.GetComponent<Guide>();
            go.transform.position = endPos;
            go.transform.localScale = Vector3.one * scale;
            guide.SetImage(true);
            
            guideList.Add(go);
            
            // Steps along _dir from the ball and stops once a dot would be as far from origin as
            // the marker (squared distances are compared). It also stops after 100 dots.
            for (int i = 0; i < 100; i++)
            {
                Vector3 pos = ballPos + dotSpacing * _dir;
                pos.z = 20;
                
                Vector3 diff = pos - origin;
                float sqrMag2 = diff.sqrMagnitude;
                if (sqrMag2 >= sqrMag)
                {
                    break;
                }
                
                go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
                guide = go.GetComponent<Guide>();
                go.transform.position = pos;
                go.transform.localScale = Vector3.one * scale;
                guide.SetImage(false);
                
                guideList.Add(go);

                ballPos = pos;
            }

            // Reflects the direction about the hit normal to draw the bounce, starting from the
            // marker.
            _dir = Vector3.Reflect(_dir, hit.normal);
            
            for (int i = 0; i < 6; i++)
            {
                Vector3 pos = endPos + dotSpacing * _dir;
                pos.z = 20;
                go = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject("Guide");
                guide = go.GetComponent<Guide>();
                go.transform.position = pos;
                go.transform.localScale = Vector3.one * scale;
                guide.SetImage(false);
                
                guideList.Add(go);

                endPos = pos;
            }
        }
    }
}
