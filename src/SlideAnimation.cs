/*
 * Popup animation that slides a root RectTransform with DOTween: in from an off-screen offset to
 * the anchored origin, and out from the origin to an offset. The offset is the canvas pixel width
 * horizontally or its height vertically, in the chosen direction. APPopupHandler finds this
 * component as the IPopupAnimation on the popup's GameObject and waits on each coroutine.
 */
using Alpha;
using DG.Tweening;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class SlideAnimation : MonoBehaviour, IPopupAnimation {

    public enum DIRECTION {
        RANDOM,
        LEFT,
        RIGHT,
        UP,
        DOWN
    }

    [SerializeField] private RectTransform _root;
    [SerializeField] private DIRECTION _inDirection;
    [SerializeField] private DIRECTION _outDirection;

    private Canvas _canvas;

    [SerializeField] private float _inDuration = 0.5f;
    [SerializeField] private Ease _inEaseType = Ease.OutBack;

    [SerializeField] private float _outDuration = 0.5f;
    [SerializeField] private Ease _outEaseType = Ease.InBack;

    private Canvas CV {
        get {
            if(_canvas == null) {
                _canvas = GetComponent<Canvas>();   
            }

            return _canvas;
        }
    }

    public IEnumerator AnimationIn() {
        // Starts the root one canvas width or height away, so the tween brings it into place.
        _root.anchoredPosition = GetTargetPosition(_inDirection);

        Tween tween = _root.DOAnchorPos(Vector2.zero, _inDuration)
                           .SetEase(_inEaseType);

        yield return tween.WaitForCompletion();
    }

    public IEnumerator AnimationOut() {
        _root.anchoredPosition = Vector2.zero;

        Tween tween = _root.DOAnchorPos(GetTargetPosition(_outDirection), _outDuration)
                           .SetEase(_outEaseType);

        yield return tween.WaitForCompletion();
    }

    private Vector2 GetTargetPosition(DIRECTION direction) {
        if(direction == DIRECTION.RANDOM) {
            // Random.Range with int bounds excludes 5, so RANDOM picks one of LEFT through DOWN;
            // each call rolls again, so the in and out directions can differ.
            direction = (DIRECTION)Random.Range(1, 5);
        }

        switch(direction) {
            case DIRECTION.LEFT:
                return Vector2.left * CV.pixelRect.width;
            case DIRECTION.RIGHT:
                return Vector2.right * CV.pixelRect.width;
            case DIRECTION.UP:
                return Vector2.up * CV.pixelRect.height;
            case DIRECTION.DOWN:
                return Vector2.down * CV.pixelRect.height;
        }

        return Vector2.zero;
    }
}
