// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events) and TextMesh Pro (TMPro): the
// components the views use. With no renderer to lay text out, a label is forty units high a line.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public bool interactable { get; set; } = true;
    }

    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1);

        public float fillAmount { get; set; } = 1;
    }

    /// <summary>
    /// Sizes the label beside it to its text's height once it is enabled.
    /// </summary>
    public class ContentSizeFitter : MonoBehaviour
    {
        private void OnEnable()
        {
            PlayerLoop.Post(() =>
            {
                if (!enabled) return;
                var label = GetComponent<TextMeshProUGUI>();
                label.rectTransform.sizeDelta = new Vector2(label.rectTransform.sizeDelta.x, label.preferredHeight);
            });
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }

        public RectTransform rectTransform => (RectTransform)transform;

        public float preferredHeight => (text ?? "").Split('\n').Length * 40;
    }
}
