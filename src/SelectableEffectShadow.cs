/*
 * Sinks the Shadow effects under a Selectable's target graphic while the pointer is both pressed
 * and over it, and lifts them back when either stops. Awake records each shadow's starting
 * effectDistance as its base, and the pointer handlers update the hovered and pressed flags and
 * start one CoDown or CoUp coroutine per shadow. Each coroutine lerps from the current offset
 * toward zero or toward the base and stops as soon as the flags ask for the other direction, so a
 * press and a release can interrupt each other midway. The animation length scales with the
 * Selectable's colors.fadeDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class SelectableEffectShadow : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    bool hovered;
    bool pressed;
    bool upTweening;
    bool downTweening;

    List<Shadow> upTweens = new List<Shadow>();
    List<Shadow> downTweens = new List<Shadow>();
    
    EventTrigger trigger;
    EventTrigger.Entry downEntry;
    EventTrigger.Entry upEntry;
    EventTrigger.Entry enterEntry;
    EventTrigger.Entry exitEntry;

    Selectable selectableTarget;
    Shadow[] shadows;
    Dictionary<Shadow, Vector2> baseDistances = new Dictionary<Shadow, Vector2>();

    protected Selectable SelectableTarget { get { if (selectableTarget == null) selectableTarget = GetComponent<Selectable>(); return selectableTarget; } }
    /// <summary>
    /// Shadows are looked up once, on the target graphic and its children, and the array is cached.
    /// </summary>
    protected Shadow[] Shadows { get { if (shadows == null) shadows = SelectableTarget.targetGraphic.transform.GetComponentsInChildren<Shadow>(); return shadows; } }

    private void Awake()
    {
        for(int i = 0; i < Shadows.Length; i++)
        {
            baseDistances.Add(Shadows[i], Shadows[i].effectDistance);
        }
    }

    private void OnEnable()
    {
        // Clearing the guard lists lets new coroutines start after re-enabling, and every shadow
        // snaps back to its base offset.
        upTweens.Clear();
        downTweens.Clear();
        if (Shadows != null)
        {
            for (int i = 0; i < Shadows.Length; i++)
            {
                Shadows[i].effectDistance = baseDistances[Shadows[i]];
            }
        }
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        hovered = true;
        for (int i = 0; i < Shadows.Length; i++)
        {
            // Entering only sinks the shadow if the button is also pressed, e.g. when the pointer
            // is dragged back onto a held button; otherwise CoDown exits on its first check.
            StartCoroutine(CoDown(Shadows[i]));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        for (int i = 0; i < Shadows.Length; i++)
        {
            StartCoroutine(CoDown(Shadows[i]));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        for (int i = 0; i < Shadows.Length; i++)
        {
            StartCoroutine(CoUp(Shadows[i]));
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovered = false;
        for (int i = 0; i < Shadows.Length; i++)
        {
            StartCoroutine(CoUp(Shadows[i]));
        }
    }

    void ResetDistance()
    {
        for(int i = 0; i < Shadows.Length; i++)
        {
            Shadows[i].effectDistance = baseDistances[Shadows[i]];
        }
    }

    IEnumerator CoDown(Shadow shadow)
    {
        // At most one sink per shadow runs at a time; a repeated call while one is active does
        // nothing.
        if (downTweens.Contains(shadow)) yield break;

        downTweens.Add(shadow);

        var time = 0f;
        var totalDistance = Vector2.Distance(Vector2.zero, baseDistances[shadow]);
        var currentDistance = Vector2.Distance(Vector2.zero, shadow.effectDistance);
        // Duration scales with the distance still to cover: with a base of (3, 4), length 5, a
        // current offset of (1.5, 2), length 2.5, and fadeDuration 0.1, the sink takes 0.1 * 2.5 /
        // 5 = 0.05 seconds.
        var downDuration = SelectableTarget.colors.fadeDuration * (currentDistance / totalDistance);
        var startDistance = shadow.effectDistance;

        while(shadow.effectDistance.x > 0 || shadow.effectDistance.y > 0)
        {
            if (!pressed || !hovered) break;

            time += Time.deltaTime;

            var nextDistance = Vector2.zero;

            // The lerp starts from the distance the sink began at and ends on exactly zero.
            nextDistance.x = Mathf.Lerp(startDistance.x, 0, time / downDuration);
            nextDistance.y = Mathf.Lerp(startDistance.y, 0, time / downDuration);

            shadow.effectDistance = nextDistance;

            yield return null;
        }

        downTweens.Remove(shadow);
    }

    IEnumerator CoUp(Shadow shadow)
    {
        if (upTweens.Contains(shadow)) yield break;

        upTweens.Add(shadow);

        var time = 0f;
        var totalDistance = Vector2.Distance(Vector2.zero, baseDistances[shadow]);
        var lostDistance = totalDistance - Vector2.Distance(Vector2.zero, shadow.effectDistance);
        // Scaled by the distance already lost, so lifting from halfway down takes half of
        // fadeDuration.
        var upDuration = SelectableTarget.colors.fadeDuration * (lostDistance / totalDistance);
        var startDistance = shadow.effectDistance;

        while (shadow.effectDistance.x < baseDistances[shadow].x || shadow.effectDistance.y < baseDistances[shadow].y)
        {
            // Lifting stops if pressed and hovered both become true again, leaving the shadow
            // where CoDown takes over.
            if (pressed && hovered) break;
            time += Time.deltaTime;

            var nextDistance = Vector2.zero;

            nextDistance.x = Mathf.Lerp(startDistance.x, baseDistances[shadow].x, time / upDuration);
            nextDistance.y = Mathf.Lerp(startDistance.y, baseDistances[shadow].y, time / upDuration);

            shadow.effectDistance = nextDistance;

            yield return null;
        }

        upTweens.Remove(shadow);
    }
}
