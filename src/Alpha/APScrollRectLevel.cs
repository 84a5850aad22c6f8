/*
 * Builds a horizontally snapping grid of level slots inside a ScrollRect's content: each page gets
 * a VerticalLayoutGroup of rows, each row a HorizontalLayoutGroup of columns, and each column one
 * instance of LevelPrefab. Rebuild clears the current set through Invalidate, then GetPage takes
 * an inactive page from _pagePool or creates one, and UpdateRow and UpdateCol fit its rows and
 * columns to Height and Width, deactivating surplus ones instead of destroying them. In play mode
 * pooled pages are only hidden and reused, and after building UpdateLevels hands each page and
 * visible level to the IScrollRectLevel listener before the snap component refreshes. In edit mode
 * the property setters rebuild immediately and Invalidate destroys the pooled pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alpha
{
   //------------------------------------------------------------------------------------------------------------------------
   /// <summary>
   /// Allows you to create multi-page rectangular layout groups.
   /// </summary>
    [RequireComponent(typeof(ScrollRect), typeof(APHorizontalScrollRectSnap))]
    public class APScrollRectLevel : MonoBehaviour
    {
        #region Serialize-fields

        [SerializeField]
        GameObject _eventListener;

        [SerializeField]
        private RectTransform _pagePrefab = null;
        [SerializeField]
        private RectTransform _levelPrefab = null;
        [SerializeField]
        private int _pageCount;
        [SerializeField]
        private int _width;
        [SerializeField]
        private int _height;

        #endregion

        ScrollRect _sr = null;
        RectTransform _rt;
        APHorizontalScrollRectSnap _hsrs;
        [SerializeField]
        List<RectTransform> _pages = new List<RectTransform>();
        [SerializeField]
        List<RectTransform> _pagePool = new List<RectTransform>();
        IScrollRectLevel _listener;

        #region Inspector

        public GameObject EventListener { get { return _eventListener; } set { _eventListener = value; } }
        /// <summary>
        /// The prefab to use for each page. This is optional. If not supplied then pages will be plain empty game objects. 
        /// If you wish, you can specify a custom page prefab. It is recommended to use 
        /// GridLayoutGroup or VerticalLayoutGroup to ensure that its children are formatted correctly.
        /// </summary>
        public RectTransform PagePrefab
        {
            get { return _pagePrefab; }
            set
            {
                // Setters ignore unchanged values; a change rebuilds the layout right away only
                // outside play mode, so at runtime Rebuild must be called.
                if (_pagePrefab == value) return;

                _pagePrefab = value;

                if (!Application.isPlaying) Rebuild();
            }
        }
        /// <summary>
        /// The prefab used to create the children of each page. Or [PageTransform]-[RowTransform]-[Level].
        /// </summary>
        public RectTransform LevelPrefab
        {
            get { return _levelPrefab; }
            set
            {
                if (_levelPrefab == value) return;

                _levelPrefab = value;

                if (!Application.isPlaying) Rebuild();
            }
        }
        /// <summary>
        /// Will be clamped to the range [0, infinity)
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                // A negative value is stored as zero, e.g. PageCount = -3 leaves 0 pages.
                value = Mathf.Max(0, value);

                if (_pageCount == value) return;

                _pageCount = value;

                if (!Application.isPlaying) Rebuild();
            }
        }
        /// <summary>
        /// Will be clamped to the range [0, infinity)
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                value = Mathf.Max(0, value);

                if (_width == value) return;

                _width = value;

                if (!Application.isPlaying) Rebuild();
            }
        }
        /// <summary>
        /// Will be clamped to the range [0, infinity)
        /// </summary>
        public int Height
        {
            get { return _height; }
            set
            {
                value = Mathf.Max(0, value);

                if (_height == value) return;

                _height = value;

                if (!Application.isPlaying) Rebuild();
            }
        }
        /// <summary>
        /// Size given to each page: the page prefab's own rect size when a prefab is set, otherwise
        /// the size of this scroll view's RectTransform.
        /// </summary>
        public Vector2 PageSize { get { return PagePrefab == null ? RT.rect.size : PagePrefab.rect.size; } }
        #endregion

        #region Property-refs

        public ScrollRect SR { get { if (_sr == null) _sr = GetComponent<ScrollRect>(); return _sr; } }
        public RectTransform RT { get { if (_rt == null) _rt = GetComponent<RectTransform>(); return _rt; } }
        private APHorizontalScrollRectSnap HSRS { get { if (_hsrs == null) _hsrs = GetComponent<APHorizontalScrollRectSnap>(); return _hsrs; } }

        private IScrollRectLevel Listener
        {
            get
            {
                // The listener is looked up from EventListener and cached once found; assigning a
                // different EventListener afterwards keeps the earlier listener.
                if (_listener == null && EventListener != null) _listener = EventListener.GetComponent(typeof(IScrollRectLevel)) as IScrollRectLevel;

                return _listener;
            }
        }
        #endregion

        #region Mono
        private void OnEnable()
        {
            // The handler is registered only while this component is enabled, matching the
            // RemoveListener in OnDisable.
            HSRS.OnChangeItem.AddListener(OnChangeItem);
        }

        private void OnDisable()
        {
            HSRS.OnChangeItem.RemoveListener(OnChangeItem);
        }
        #endregion
        
        #region Callback
        void OnChangeItem(int index, RectTransform item)
        {
        }
        #endregion

        #region Method
        public void Rebuild(int pageCount, int colCount, int rowCount)
        {
            // In play mode these setters do not rebuild, so the explicit Rebuild below does the
            // work; in edit mode each changed value also rebuilds before it.
            PageCount = pageCount;
            Width = colCount;
            Height = rowCount;
            
            Rebuild();
        }

        /// <summary>
        /// This will regenerate all page and row setups and reposition all rows.
        /// </summary>
        public void Rebuild()
        {

            // Clearing runs before validation, so a missing LevelPrefab or content, or a zero
            // Width or Height, leaves an empty layout rather than the previous one.
            Invalidate();

            //validate
            if (LevelPrefab == null) return;
            if (SR.content == null) return;
            
            if (Width == 0 || Height == 0) return;
            
            //create pages
            for (var i = 0; i < PageCount; i++)
            {
                // Because Invalidate deactivated every pooled page in play mode, GetPage hands
                // them back in pool order before creating new ones.
                _pages.Add(GetPage(Width, Height));
            }

            if(Application.isPlaying)
            {
                UpdateLevels();
                // Levels are reported to the listener before the snap component refreshes over the
                // pages just built.
                HSRS.Refresh();
            }
        }

        void Invalidate()
        {
            if (Application.isPlaying)
            {
                //hide only - play mode
                for (var i = 0; i < _pagePool.Count; i++)
                {
                    _pagePool[i].gameObject.SetActive(false);
                }
            }
            else
            {
                //destroy - edit mode
                for (var i = 0; i < _pagePool.Count; i++)
                {
                    DestroyImmediate(_pagePool[i].gameObject);
                }

                // After DestroyImmediate the pool entries would refer to destroyed objects, so the
                // list is emptied.
                _pagePool.Clear();
            }

            _pages.Clear();
        }

        public void UpdateLevels()
        {
            if (Listener == null) return;

            if (!Application.isPlaying) return;

            // Inactive rows and columns left over from a larger earlier layout are skipped.
            for (int i = 0; i < _pages.Count; i++)
            {
                var cParent = _pages[i];
                var rows = GetChildren(ref cParent);
                
                // The page callback comes before that page's level callbacks, with the zero-based
                // page index.
                Listener.OnUpdatePage(i, cParent);

                for (int j = 0; j < rows.Count; j++)
                {
                    var cRow = rows[j];
                    if (!cRow.gameObject.activeSelf) continue;
                    var cols = GetChildren(ref cRow);

                    for (int k = 0; k < cols.Count; k++)
                    {
                        RectTransform cLevel = cols[k];
                        if (!cLevel.gameObject.activeSelf) continue;
                        // The level index counts across rows within the page: with Width 4, the
                        // column at row 1, index 2 gives 4 * 1 + 2 = 6. GetChild(0) is the
                        // LevelPrefab instance UpdateCol put in that column.
                        Listener.OnUpdateLevel(i, (Width * j) + k, cLevel.GetChild(0) as RectTransform);
                    }
                }
            }
        }

        RectTransform GetPage(int colCount, int rowCount)
        {
            RectTransform c = null;

            for (var i = 0; i < _pagePool.Count; i++)
            {
                //skip active rect 
                if (_pagePool[i].gameObject.activeSelf) continue;

                // The first inactive pooled page is taken; active ones already belong to the build
                // in progress.
                c = _pagePool[i];
                break;
            }

            if (c == null)
            {
                // A new page gets a VerticalLayoutGroup controlling child width and height so its
                // rows stretch to fill it; a prefab that already has one keeps its other settings.
                c = PagePrefab == null ? new GameObject().AddComponent<RectTransform>() : Instantiate(PagePrefab.gameObject).GetComponent<RectTransform>();
                var layout = c.GetComponent<VerticalLayoutGroup>();
                if (layout == null) layout = c.gameObject.AddComponent<VerticalLayoutGroup>();
                layout.childControlWidth = layout.childControlHeight = true;
                c.SetParent(SR.content);
                c.localScale = Vector3.one;
                // The number is the pool size before this page is added, so names follow creation
                // order: Page 0, Page 1, and so on.
                c.name = string.Format("Page {0}", _pagePool.Count);

                _pagePool.Add(c);
            }

            c.sizeDelta = PageSize;
            c.gameObject.SetActive(true);

            // Rows are fitted every time, since a reused page may hold a different row and column
            // count from its previous build.
            UpdateRow(ref c, rowCount, colCount);

            return c; 
        }

        void UpdateRow(ref RectTransform page, int rowCount, int colCount)
        {
            var children = GetChildren(ref page);

            //동적생성시 row 인스턴스 못 사용함
            var max = children.Count > rowCount ? children.Count : rowCount;
            for (var i = 0; i < max; i++)
            {
                RectTransform cTrans = null;
                if (i < children.Count)
                {
                    //get
                    cTrans = children[i];
                }
                else
                {
                    //static create
                    cTrans = new GameObject().AddComponent<RectTransform>();
                    var layout = cTrans.gameObject.AddComponent<HorizontalLayoutGroup>();
                    layout.childControlWidth = layout.childControlHeight = true;
                    cTrans.SetParent(page);
                    cTrans.localScale = Vector3.one;
                }

                cTrans.name = string.Format("Row {0}", i);
                cTrans.gameObject.SetActive(i < rowCount);

                // Columns are fitted in inactive rows too, so a row that becomes active later
                // already matches the current Width.
                UpdateCol(ref cTrans, colCount);
            }
        }

        void UpdateCol(ref RectTransform row, int colCount)
        {
            var children = GetChildren(ref row);

            //동적생성시 col 인스턴스 못 사용함
            var max = children.Count > colCount ? children.Count : colCount;
            for (var i = 0; i < max; i++)
            {
                RectTransform cTrans = null;
                if (i < children.Count)
                {
                    cTrans = children[i];
                }
                else
                {
                    //col static
                    cTrans = new GameObject("Col").AddComponent<RectTransform>();
                    cTrans.SetParent(row);
                    cTrans.localScale = Vector3.one;
                }

                // A column receives a level only while it is empty; an existing level instance is
                // kept, so changing LevelPrefab does not replace levels in columns that already
                // have one.
                if (cTrans.childCount == 0)
                {
                    //대충 캐싱해 놓고 없으면 생성해서 넣는 식으로
                    var level = Instantiate(LevelPrefab.gameObject).GetComponent<RectTransform>();
                    level.SetParent(cTrans);
                    level.localScale = Vector3.one;

                    // Centre pivot and anchors with zero offset place the level in the middle of
                    // its column cell.
                    level.pivot = Vector2.one * 0.5f;
                    level.anchorMin = Vector2.one * 0.5f;
                    level.anchorMax = Vector2.one * 0.5f;
                    level.anchoredPosition = Vector2.zero;
                    level.name = "Level";
                }

                cTrans.name = string.Format("Col {0}", i);
                cTrans.gameObject.SetActive(i < colCount);
            }
        }

        List<RectTransform> GetChildren(ref RectTransform parent)
        {
            List<RectTransform> children = new List<RectTransform>();
            for (int i = 0; i < parent.childCount; i++)
                children.Add(parent.GetChild(i) as RectTransform);

            return children;
        }
        #endregion
    }
}
