/*
 * Shows a text notice that fades out. DisplayNotice sets the text and calls Reset, which restores
 * full opacity and restarts the timer. Once TimeToStartFadeOut has passed, Update smooth-damps
 * alpha toward zero.
 */
using UnityEngine;
using TMPro;

public class NoticeWidget : MonoBehaviour
{
    public float TimeToStartFadeOut;
    public float FadeOutSmoothTime;
    
    private TMP_Text _text;
    private float _timer;

    private float _currentAlpha;
    private float _alphaFadeOutVelocity;
    private bool _showing;
    
    private void Start()
    {
        _text = GetComponent<TMP_Text>();
        _currentAlpha = 0;
        SetColorAlpha();
    }

    private void Update()
    {
        if (_showing)
        {
            _timer += Time.deltaTime;
            if (_timer > TimeToStartFadeOut)
            {
                _currentAlpha = Mathf.SmoothDamp(_currentAlpha, 0, ref _alphaFadeOutVelocity, FadeOutSmoothTime);
                SetColorAlpha();
            }

            // SmoothDamp only approaches zero, so showing stops below 0.01 and alpha keeps that
            // last small value.
            if (_currentAlpha < 0.01f)
            {
                _showing = false;
            }
        }
    }

    private void Reset()
    {
        _timer = 0;
        _currentAlpha = 1f;
        SetColorAlpha();
        _showing = true;
    }

    private void SetColorAlpha()
    {
        var color = _text.color;
        color.a = _currentAlpha;
        _text.color = color;
    }

    public void DisplayNotice(string notice)
    {
        _text.text = notice;
        Reset();
    }
}
