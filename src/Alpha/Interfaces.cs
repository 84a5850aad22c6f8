/*
 * Callback contracts for the Alpha UI layer. They cover enter and leave hooks for handlers, page
 * transitions and popup animations that run over time, and per-item notifications from scroll
 * views. A page handler type and RectTransform targets tie the transition and scroll contracts to
 * specific UI objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alpha
{
    public interface IHandler
    {
        void OnWillEnter( object param );
        void OnDidEnter( object param );
        void OnWillLeave();
        void OnDidLeave();
    }

    public interface IPageTransition
    {
        /// <summary>
        /// Returning IEnumerator lets these run as Unity coroutines spread across frames.
        /// </summary>
        IEnumerator TransitionIn( APPageHandler page );
        IEnumerator TransitionOut( APPageHandler outPage );
    }

    public interface IPopupAnimation
    {
        IEnumerator AnimationIn();
        IEnumerator AnimationOut();
    }

    public interface IScrollRectLevel
    {
        void OnUpdatePage( int pageIndex, RectTransform target );
        void OnUpdateLevel( int pageIndex, int levelIndex, RectTransform target );
    }

    public interface IScrollRectSnap
    {
        void OnChangeItem( int itemIndex, RectTransform item );
        void OnUpdateItem( int itemIndex, RectTransform item );
    }
}
