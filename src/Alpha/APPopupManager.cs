/*
 * Keeps a static registry of popups found among this object's direct children, keyed by GameObject
 * name, and opens them by name. Every Show overload ends in the camera-based _Show. That method
 * points the popup canvas at the given camera (or the page's PageCamera) and wraps the caller's
 * close callback so CurrentPopup is cleared first. Because the registry and CurrentPopup are
 * static, popups can be opened from anywhere once a manager has woken.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Alpha { 

    public class APPopupManager : MonoBehaviour {

        private static Dictionary<string, APPopupHandler> _popups = new Dictionary<string, APPopupHandler>();
        private static APPopupHandler _currentPopup;
        public static APPopupHandler CurrentPopup { get { return _currentPopup;}}
        private void Awake() {
            // Only direct children are scanned; popups nested deeper are not registered.
            for(int i = 0; i < transform.childCount; ++i) {
                APPopupHandler popup = transform.GetChild(i).GetComponent<APPopupHandler>();
                if(popup != null) {
                    // Children start inactive and appear only through Show.
                    popup.gameObject.SetActive(false);
                    // The static map outlives this component, so a manager that wakes again (the
                    // scene loaded anew) replaces the entries of the same names.
                    _popups[popup.name] = popup;
                }
            }
        }

        public static void Show(string name, APPageHandler page) {
            _Show(name, page, null, null);
        }

        public static void Show(string name, APPageHandler page, object param) {
            _Show(name, page, param, null);
        }


        public static void Show(string name, APPageHandler page, Action<object> closeCallback) {
            _Show(name, page, null, closeCallback);
        }

        public static void Show(string name, APPageHandler page, object param, Action<object> closeCallback) {
            _Show(name, page, param, closeCallback);
        }

        public static void Show(string name, Camera popupCamera) {
            _Show(name, popupCamera, null, null);
        }

        public static void Show(string name, Camera popupCamera, object param) {
            _Show(name, popupCamera, param, null);
        }


        public static void Show(string name, Camera popupCamera, Action<object> closeCallback) {
            _Show(name, popupCamera, null, closeCallback);
        }

        public static void Show(string name, Camera popupCamera, object param, Action<object> closeCallback) {
            _Show(name, popupCamera, param, closeCallback);
        }

        private static void _Show(string name, APPageHandler page, object param, Action<object> closeCallback) {
            // Uses the page's PageCamera, so a null page throws before any lookup.
            _Show(name, page.PageCamera, param, closeCallback);
        }

        private static void _Show(string name, Camera popupCamera, object param, Action<object> closeCallback) {
            // An unregistered name throws KeyNotFoundException. CurrentPopup tracks only the
            // latest popup shown and is cleared, before the caller's close callback runs, when
            // that popup closes.
            var popup = _currentPopup = _popups[name];
            // The popup canvas renders with the caller's camera, for example the camera of the
            // page it appears over.
            _currentPopup.PopupCanvas.worldCamera = popupCamera;

            _currentPopup.Show(param, (value) => {
                // Compares against the popup captured for this call: if A is shown, then B, and A
                // closes, CurrentPopup stays B.
                if (_currentPopup == popup) _currentPopup = null;
                
                if(closeCallback != null) {
                    closeCallback(value);
                }
            });
        }
    }


}
