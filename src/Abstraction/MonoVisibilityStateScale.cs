using DG.Tweening;
using Interfaces;
using UniRx;
using UnityEngine;

namespace Abstraction
{
    /// <summary>
    /// Shows and hides the object by scaling it in and out. Visible is made with the object, so a
    /// subscriber may come before Awake.
    /// </summary>
    public class MonoVisibilityStateScale : MonoBehaviour, IVisibilityState
    {
        public IReadOnlyReactiveProperty<bool> Visible => _visible;

        private readonly ReactiveProperty<bool> _visible = new ReactiveProperty<bool>();

        private void Awake()
        {
            transform.localScale = Vector3.zero;
        }

        public void Show()
        {
            _visible.Value = true;
            transform.DOScale(1f, .5f);
        }

        public void Hide()
        {
            _visible.Value = false;
            transform.DOScale(0f, .5f);
        }
    }
}
