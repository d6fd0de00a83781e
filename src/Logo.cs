/*
 * When _animate is set, animates a logo curve whose fill swings between empty and full in a
 * looping DOTween tween. The curve's color is re-randomized once per full cycle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Logo : MonoBehaviour
{
    [SerializeField] private Image _logo;
    [SerializeField] private Image _curve;
    [SerializeField] private Image _animatableCurve;
    [SerializeField] private bool _animate;

    private void OnDisable()
    {
        // Kills the looping tween so re-enabling doesn't start a second one on top.
        if (_animate)
            _animatableCurve.DOKill();
    }

    private void OnEnable()
    {
        if (!_animate)
            return;
        
        RandomizeColor();

        _animatableCurve.enabled = true;
        _animatableCurve.fillAmount = 0;

        // OnStepComplete fires at each half-cycle; the flag alternates so the color changes only
        // when the fill is back to empty, every second step.
        var changeStep = false;
        _animatableCurve.DOFillAmount(1, 0.5f).SetLoops(-1, LoopType.Yoyo).OnStepComplete(() =>
        {
            if (changeStep)
            {
                RandomizeColor();
                changeStep = false;
            }
            else
            {
                changeStep = true;
            }
        });
    }

    private void RandomizeColor()
    {
        // Each channel stays between 0.35 and 1, with full alpha.
        _animatableCurve.color = new Color(Random.Range(0.35f, 1), Random.Range(0.35f, 1), Random.Range(0.35f, 1));
    }
}
