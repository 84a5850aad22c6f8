/*
 * Shows one child page at a time and runs the handoff between pages. Awake collects every
 * APPageHandler among its direct children, hides them and indexes them by GameObject name. Change
 * starts a coroutine on the singleton that leaves the current page (input off, OnWillLeave,
 * optional TransitionOut, OnDidLeave, Hide) and then enters the named one (Show, OnWillEnter,
 * optional TransitionIn, OnDidEnter, input on). The param object is passed unchanged to both enter
 * callbacks, and IsPlayingTransition is true only while a transition is being awaited.
 */
using System.Collections;
using System.Collections.Generic;

namespace Alpha
{
    public class APPageManager : Singleton<APPageManager>
    {
        //*************************************************************************************************************************
        // Members
        //*************************************************************************************************************************
        IPageTransition _transition;

        bool _isPlayingTransition = false;
        APPageHandler _currentPage = null;
        Dictionary<string, APPageHandler> _pages = new Dictionary<string, APPageHandler>();

        //*************************************************************************************************************************
        // Properties
        //*************************************************************************************************************************
        public static IPageTransition Transition
        {
            get
            {
                // Resolved lazily from any component on the manager that implements
                // IPageTransition; while none exists this stays null, the lookup repeats on every
                // read and page changes run without animation.
                if (Instance._transition == null) Instance._transition = Instance.GetComponent(typeof(IPageTransition)) as IPageTransition;
                return Instance._transition;
            }
            set { Instance._transition = value; }
        }
        public static bool IsPlayingTransition { get { return Instance._isPlayingTransition; } }
        public static APPageHandler CurrentPage { get { return Instance._currentPage; } }

        //*************************************************************************************************************************
        // Mono
        //*************************************************************************************************************************
        void Awake()
        {
            //페이지 초기 설정
            for (int i = 0; i < transform.childCount; i++)
            {
                var page = transform.GetChild(i).GetComponent<APPageHandler>();
                if (page != null)
                {
                    page.Hide();
                    // Keys are GameObject names, so Change must be given a child's name; two
                    // children sharing a name make Add throw.
                    _pages.Add(page.name, page);
                }
            }
        }

        //*************************************************************************************************************************
        // Functions
        //*************************************************************************************************************************
        public static void Change(string name, object param = null)
        {
            Instance._Change(name, param);
        }

        void _Change(string name, object param)
        {
            // Runs as a coroutine on this component, so the change completes over later frames and
            // Change returns before the new page is shown.
            StartCoroutine(CoChange(name, param));
        }

        IEnumerator CoChange(string name, object param)
        {
            if (_currentPage != null)
            {
                _currentPage.InputEnabled = false;
                _currentPage.OnWillLeave();

                if (Transition != null)
                {
                    _isPlayingTransition = true;
                    yield return Transition.TransitionOut(_currentPage);
                    _isPlayingTransition = false;
                }

                _currentPage.OnDidLeave();
                _currentPage.Hide();

            }

            // An unknown name throws KeyNotFoundException here, after the previous page has
            // already been hidden.
            _currentPage = _pages[name];
            _currentPage.Show();
            // Input stays off through OnWillEnter and the entry transition and is turned on only
            // after OnDidEnter.
            _currentPage.InputEnabled = false;

            _currentPage.OnWillEnter(param);

            if (Transition != null)
            {
                _isPlayingTransition = true;
                yield return Transition.TransitionIn(_currentPage);
                _isPlayingTransition = false;
            }

            _currentPage.OnDidEnter(param);
            _currentPage.InputEnabled = true;

        }

        void _Clear()
        {
            _pages.Clear();
        }
    }

}
