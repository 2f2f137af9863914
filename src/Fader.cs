using UnityEngine;

public class Fader : Singleton<Fader> {

    public enum FadeType
    {
        IN,
        OUT
    }

    [SerializeField] UISprite _blackoutUISprite;

    void Start()
    {
        // Starts fully black until a FadeIn runs.
        ResetFade(FadeType.IN);
    }

    /// <summary>
    /// Fades In for time using LeanTween.
    /// </summary>
    /// <param name="time"></param>
    public void FadeIn(float time = 1.0f)
    {
        ResetFade(FadeType.IN);

        // Stops any running fade on this object, so two tweens never fight over the alpha.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, Fade, 1.0f, 0.0f, time).setEase(LeanTweenType.easeInCubic);
    }

    /// <summary>
    /// Fades Out for time using LeanTween.
    /// </summary>
    /// <param name="time"></param>
    public void FadeOut(float time = 1.0f)
    {
        ResetFade(FadeType.OUT);            

        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, Fade, 0.0f, 1.0f, time).setEase(LeanTweenType.easeOutCubic);
    }


    /// <summary>
    /// Sets the blackoutSprite alpha.
    /// </summary>
    /// <param name="alpha"></param>
    private void Fade(float alpha)
    {
        _blackoutUISprite.alpha = alpha;
    }


    /// <summary>
    /// Sets up the fader to be ready for fading in or fading out.
    /// </summary>
    /// <param name="fade"> The type of fade you are doing next. (IN/OUT)</param>
    public void ResetFade(FadeType fade)
    {
        _blackoutUISprite.enabled = true;
        // IN starts opaque (alpha 1), OUT starts clear (alpha 0); the sprite stays enabled even at
        // alpha 0.
        _blackoutUISprite.alpha = fade == FadeType.IN ? 1.0f : 0.0f;
    }
}
