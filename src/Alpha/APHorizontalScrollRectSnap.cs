using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alpha
{
    /// <summary>
    /// ScrollRect에 붙어 content의 자식 하나씩 가로로 맞춰 보여 준다. 아이템이 바뀌면 OnChangeItem과
    /// 리스너(IScrollRectSnap)에 알리고, Refresh 때 리스너에 아이템마다 OnUpdateItem을 알린다.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class APHorizontalScrollRectSnap : MonoBehaviour
    {
        [Serializable]
        public class ChangeItemEvent : UnityEvent<int, RectTransform> { }

        /// <summary>
        /// Optional; its GameObject must carry a component implementing IScrollRectSnap.
        /// </summary>
        [SerializeField]
        GameObject _eventListener;

        [SerializeField]
        float _duration = 0.3f;

        ScrollRect _sr = null;
        IScrollRectSnap _listener;
        int _currentIndex = 0;
        ChangeItemEvent _onChangeItem = new ChangeItemEvent();

        public GameObject EventListener { get { return _eventListener; } set { _eventListener = value; } }
        public ChangeItemEvent OnChangeItem { get { return _onChangeItem; } }

        ScrollRect SR { get { if (_sr == null) _sr = GetComponent<ScrollRect>(); return _sr; } }
        int ItemCount { get { return SR.content == null ? 0 : SR.content.childCount; } }

        IScrollRectSnap Listener
        {
            get
            {
                if (_listener == null && EventListener != null) _listener = EventListener.GetComponent(typeof(IScrollRectSnap)) as IScrollRectSnap;

                return _listener;
            }
        }

        public void Prev()
        {
            Move(_currentIndex - 1, false);
        }

        public void Next()
        {
            Move(_currentIndex + 1, false);
        }

        /// <summary>
        /// index는 0..아이템 수-1로 맞춘다. immediate면 바로, 아니면 _duration 동안 움직인다.
        /// </summary>
        public void Move(int index, bool immediate)
        {
            int count = ItemCount;
            if (count == 0) return;

            index = Mathf.Clamp(index, 0, count - 1);
            float goal = count > 1 ? (float)index / (count - 1) : 0f;

            DOTween.Kill(this);
            if (immediate)
                SR.horizontalNormalizedPosition = goal;
            else
                DOTween.To(() => SR.horizontalNormalizedPosition, x => SR.horizontalNormalizedPosition = x, goal, _duration).SetId(this);

            _currentIndex = index;

            var item = SR.content.GetChild(index) as RectTransform;
            OnChangeItem.Invoke(index, item);
            if (Listener != null) Listener.OnChangeItem(index, item);
        }

        /// <summary>
        /// 아이템 수가 바뀐 뒤 부른다. 아이템마다 OnUpdateItem을 알리고 현재 아이템에 바로 맞춘다.
        /// </summary>
        public void Refresh()
        {
            if (Listener != null)
            {
                for (int i = 0; i < ItemCount; i++)
                    Listener.OnUpdateItem(i, SR.content.GetChild(i) as RectTransform);
            }

            Move(_currentIndex, true);
        }
    }
}
