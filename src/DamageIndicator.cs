/*
 * Drives one floating damage number. OnEnable resets the timer, full alpha, rise and a random
 * sideways offset, so a reused object starts fresh. After TimeToStartFadeOut, Update fades the
 * alpha and raises the text, and it raises OnDisappearDelegate once alpha is nearly zero. The
 * owner sets the text with SetDamage and moves the number each frame with UpdateTargetPosition.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class DamageIndicator : MonoBehaviour
{
    public float TimeToStartFadeOut;
    public float FadeOutSmoothTime;
    public float FloatAwaySpeed;
    public Vector2 PositionRandomOffsetRange;
    private TMP_Text _text;
    private float _timer;
    private Vector3 _randomOffset;
    private float _fadeOutOffset;
    private float _currentAlpha;
    private float _alphaFadeOutVelocity;

    public delegate void EventGameObjectHandler(GameObject gameObject);
    public event EventGameObjectHandler OnDisappearDelegate;

    void OnEnable()
    {
        _timer = 0.0f;
        _currentAlpha = 1.0f;
        SetColorAlpha();

        _fadeOutOffset = 0.0f;

        // The offset is drawn once per enable, so a number keeps the same position relative to its
        // target for its whole life.
        _randomOffset = new Vector3(Random.Range(-PositionRandomOffsetRange.x, PositionRandomOffsetRange.x),
                                    Random.Range(-PositionRandomOffsetRange.y, PositionRandomOffsetRange.y),
                                    0.0f);
    }


    void Awake()
    {
        _text = GetComponent<TMP_Text>();
    }

    void Update()
    {
        _timer += Time.deltaTime;

        // Text fading and floating away
        if(_timer > TimeToStartFadeOut) {
            // SmoothDamp keeps its velocity in _alphaFadeOutVelocity between frames, so the fade
            // eases toward zero over about FadeOutSmoothTime.
            _currentAlpha = Mathf.SmoothDamp(_currentAlpha, 0.0f, ref _alphaFadeOutVelocity, FadeOutSmoothTime);
            SetColorAlpha();

            // The rise grows each frame by the time elapsed past the threshold, so it speeds up:
            // with a threshold of 1, a timer of 1.5 and a speed of 2, this frame adds 1.
            _fadeOutOffset += (_timer - TimeToStartFadeOut) * FloatAwaySpeed;
        }
        
        // SmoothDamp only nears zero, so a cutoff of 0.01 is needed to end the fade.
        if(_currentAlpha < 0.01f) {
            Disappear();
        }
    }

    private void SetColorAlpha() {
        Color newColor = _text.color;
        newColor.a = _currentAlpha;
        _text.color = newColor;
    }

    private void Disappear() {
        OnDisappearDelegate(gameObject);
    }

    public void SetDamage(float damage) {
        _text.text = Mathf.RoundToInt(damage).ToString();
    }

    public void UpdateTargetPosition(Vector3 targetPosition) {
        // The rise is applied here, not in Update, so the number only moves when the owner passes
        // in a target position.
        transform.position = targetPosition + _fadeOutOffset * Vector3.up + _randomOffset;
    }
}
