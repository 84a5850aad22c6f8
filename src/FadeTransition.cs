/*
 * Page transition that fades a colored image anchored to the canvas corners. TransitionIn fades it
 * from opaque to clear and TransitionOut from clear to opaque, each over half of Duration. The
 * overlay canvas and image are created lazily on first use and then reused. Each transition
 * activates the canvas, lerps alpha once per frame and deactivates the canvas at the end. The page
 * argument is not used.
 */
using Alpha;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeTransition : IPageTransition {

    private Image _fadeImage;
    private Canvas _fadeCanvas;
    private Color _fadeColor = Color.black;
    private Color _fadeInColor  = new Color(0, 0, 0, 0);
    private Color _fadeOutColor  = new Color(0, 0, 0, 1);

    public FadeTransition(float duration = 1f) {
        Duration = duration;
    }
    private float Duration { get; set; }
    private Image FadeImage {
        get {
            if(_fadeImage == null) {
                _fadeCanvas = new GameObject().AddComponent<Canvas>();
                _fadeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                // Sorting order 1000 draws the fade above overlay canvases with lower orders.
                _fadeCanvas.sortingOrder = 1000;
               _fadeCanvas.name = "[FadeTransition]";

                _fadeImage = new GameObject().AddComponent<Image>();
                _fadeImage.transform.SetParent(_fadeCanvas.transform);
                _fadeImage.transform.localScale = Vector3.one;
                _fadeImage.transform.localPosition = Vector3.zero;
                _fadeImage.rectTransform.anchorMin = Vector2.zero;
                _fadeImage.rectTransform.anchorMax = Vector2.one;
                _fadeImage.name = "Image";
            }

            return _fadeImage;
        }
    }

    public Color FadeColor {
        get { return _fadeColor; }
        // Keeps the image's current alpha and rebuilds both endpoint colors from the new color, so
        // the next fade uses it; setting it also creates the overlay.
        set {
            _fadeColor = value;

            Color color = _fadeColor;
            color.a = FadeImage.color.a;
            FadeImage.color = color;

            _fadeInColor = FadeColor;
            _fadeInColor.a = 0;

            _fadeOutColor = FadeColor;
            _fadeOutColor.a = 1;
        }
    }

    public IEnumerator TransitionIn(APPageHandler page) {
        float startTime = Time.time;
        // Example: Duration 1 gives 0.5 s, and 0.25 s in, alpha is 0.5. Lerp clamps its factor, so
        // alpha reaches exactly 0 and ends the loop.
        float fadeTime = Duration * 0.5f;

        FadeImage.color = _fadeOutColor;
        _fadeCanvas.gameObject.SetActive(true);

        while(FadeImage.color.a > 0) {
            Color color = FadeImage.color;
            color.a = Mathf.Lerp(1f, 0f, (Time.time - startTime)/fadeTime);
            FadeImage.color = color;
            yield return null;
        }
        _fadeCanvas.gameObject.SetActive(false);
    }
    

    public IEnumerator TransitionOut(APPageHandler page) {
        float startTime = Time.time;
        float fadeTime = Duration * 0.5f;

        FadeImage.color = _fadeInColor;
        _fadeCanvas.gameObject.SetActive(true);

        while(FadeImage.color.a < 1) {
            Color color = FadeImage.color;
            color.a = Mathf.Lerp(0f, 1f, (Time.time - startTime)/fadeTime);
            FadeImage.color = color;
            yield return null;
        }
        _fadeCanvas.gameObject.SetActive(false);
    }
}
