/*
 * Base class for popups that run their show or hide sequence as a coroutine: lifecycle hooks run
 * before and after an optional enter or exit animation, and a close callback runs at the end. Show
 * stores the parameter and callback, activates the object and starts the enter sequence. Hide is
 * available to subclasses only; it runs the exit sequence and passes its own parameter to the
 * stored callback. The animation is any IPopupAnimation component on the same GameObject.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Alpha {

    [RequireComponent(typeof(Canvas))]
    public abstract class APPopupHandler : MonoBehaviour, IHandler {

        private object _param;
        private Action<object> _closeCallback;
    
        private Canvas _canvas;
        public Canvas PopupCanvas {
            get {
                if(_canvas == null) {
                    _canvas = GetComponent<Canvas>();
                }

                return _canvas;
            }
        }

        private IPopupAnimation _animation;
        protected IPopupAnimation Animation {
            get {
                if(_animation == null) {
                    _animation = GetComponent(typeof(IPopupAnimation)) as IPopupAnimation;
                }

                return _animation;
            }
        }

        /// <summary>
        /// True only while an enter or exit animation is running; subclasses can check it to ignore
        /// input meanwhile.
        /// </summary>
        protected bool IsPlayingAnimation { get; private set; }

        #region Public Methods
        public virtual void OnWillEnter(object param) {

        }

        public virtual void OnDidEnter(object param) {

        }

        public virtual void OnWillLeave() {

        }

        public virtual void OnDidLeave() {

        }

        public void Show() {
            Show(null, null);
        }

        public void Show(object param) {
            Show(param, null);
        }

        public void Show(Action<object> closeCallback) {
            Show(null, closeCallback);
        }

        public void Show(object param, Action<object> closeCallback) {
            _param = param;
            _closeCallback = closeCallback;

            // Activation comes before StartCoroutine, which Unity refuses on an inactive
            // GameObject; for the same reason, Hide works only while the popup is active.
            gameObject.SetActive(true);
            StartCoroutine(CoShow());
        }

        protected void Hide(object param = null) {
            StartCoroutine(CoHide(param));
        }
        #endregion

        #region Private Methods
        private IEnumerator CoShow() {
            OnWillEnter(_param);
           
            if(Animation == null) {
                gameObject.SetActive(true);
            } else {
                IsPlayingAnimation = true;
                yield return Animation.AnimationIn();
                IsPlayingAnimation = false;
            }

            OnDidEnter(_param);
        }

        private IEnumerator CoHide(object param) {
            OnWillLeave();
           
            if(Animation == null) {
                gameObject.SetActive(false);
            } else {
                IsPlayingAnimation = true;
                yield return Animation.AnimationOut();
                IsPlayingAnimation = false;
            }

            OnDidLeave();

            // The callback receives Hide's parameter, not the one given to Show.
            if(_closeCallback != null) {
                _closeCallback(param);
            }

            gameObject.SetActive(false);
        }
        #endregion
    }

}
