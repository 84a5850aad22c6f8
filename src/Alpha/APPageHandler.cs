/*
 * Abstract base for a page: holds the page's camera and canvas, offers empty enter and leave hooks
 * for subclasses, and shows or hides the page by toggling its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alpha {

    public abstract class APPageHandler : MonoBehaviour, IHandler {

        [SerializeField] private Camera _camera;
        [SerializeField] private Canvas _canvas;

        /// <summary>
        /// APPopupManager reads this camera to render popups opened over the page.
        /// </summary>
        public Camera PageCamera { get { return _camera; } }
        public Canvas PageCanvas { get { return _canvas; } }

        private GraphicRaycaster _gr;
        protected GraphicRaycaster GR { 
            get { 
                if(_gr == null) {
                    _gr = PageCanvas.GetComponent<GraphicRaycaster>();
                }
                return _gr; 
            } 
        }

        /// <summary>
        /// Toggles UI raycasting on the page canvas; it needs a GraphicRaycaster there, which GR
        /// finds once and caches.
        /// </summary>
        public virtual bool InputEnabled {
            get { return GR.enabled; }
            set { GR.enabled = value; }
        }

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
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
        #endregion
    }

}
