using System;
using DG.Tweening;
using Data.Models;
using Helpers;
using Interfaces;
using Managers;
using Settings;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Views
{
    public class UpdateView : MonoBehaviour, IVisibilityState
    {
        public IReadOnlyReactiveProperty<bool> Visible => _visible;

        public IObservable<Unit> CancelCommand => _cancelCommand;
        public IObservable<Unit> UpdateCommand => _updateCommand;
        public IObservable<Unit> LaunchCommand => _launchCommand;
        
        [Inject] private LaunchSettings _settings;
        [Inject] private PopupsManager _popupsManager;

        [SerializeField] private CanvasGroup _cg;
        [SerializeField] private Image _progressBG;
        
        [SerializeField] private TextMeshProUGUI _subTitle;
        [SerializeField] private TextMeshProUGUI _updateSubTitle;
        [SerializeField] private TextMeshProUGUI _newUpdateSubTitle;
        [SerializeField] private TextMeshProUGUI _versionText;
        [SerializeField] private TextMeshProUGUI _updateVersionText;
        [SerializeField] private TextMeshProUGUI _downloadSizeText;
        [SerializeField] private TextMeshProUGUI _failedText;
        [SerializeField] private TextMeshProUGUI _percentText;

        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _updateButton;
        [SerializeField] private Button _launchButton;

        private ReactiveProperty<bool> _visible;
        private ReactiveCommand _cancelCommand;
        private ReactiveCommand _updateCommand;
        private ReactiveCommand _launchCommand;


        private void Awake()
        {
            _visible = new ReactiveProperty<bool>();
            _cancelCommand = new ReactiveCommand();
            _updateCommand = new ReactiveCommand();
            _launchCommand = new ReactiveCommand();


            _cancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                _popupsManager.ShowPopup(LoginPopup.Type.CANCEL_UPDATE, () =>
                {
                    Hide();
                    _cancelCommand?.Execute();
                });
            });
            _updateButton.OnClickAsObservable().Subscribe(_ => { _updateCommand?.Execute(); });
            _launchButton.OnClickAsObservable().Subscribe(_ => { _launchCommand?.Execute(); });
        }

        public void Init(VersionData data)
        {
            _versionText.text = string.Format(_settings.VersionFormat, data.CurrentClientVersion);
            _updateVersionText.text = string.Format(_settings.VersionFormat, data.CurrentClientVersion);
        }
        
        public void SetProgress(float progress)
        {
            _percentText.text = Math.Round(progress * 100) + "%";
        }
        
        public void SetAppSize(int size)
        {
            _downloadSizeText.text = string.Format(_settings.AppSizeFormat, size);
        }
        
        public void ShowSuccess()
        {
            _cancelButton.gameObject.SetActive(false);
            _updateButton.gameObject.SetActive(false);
            _launchButton.gameObject.SetActive(true);
            _progressBG.DOColor(_settings.OkColor, 0f);
            _updateSubTitle.gameObject.SetActive(false);
            _newUpdateSubTitle.gameObject.SetActive(true);
        }
        
        public void ShowFail()
        {
            _failedText.gameObject.SetActive(true);
            _progressBG.color = _settings.FailColor;
        }

        public void Show()
        {
            _visible.Value = true;
            _cg.alpha = 0f;
            _cg.blocksRaycasts = true;
            _cg.interactable = true;
            _cancelButton.gameObject.SetActive(true);
            _updateButton.gameObject.SetActive(true);
            _launchButton.gameObject.SetActive(false);
            _failedText.gameObject.SetActive(false);
            _percentText.text = "0%";
            _progressBG.color = Color.white;
	        

            _cg.DOFade(1f, .5f);
        }

        public void Hide()
        {
            _visible.Value = false;
            _cg.DOFade(0f, .5f).OnComplete(() =>
            {
                _cg.blocksRaycasts = false;
                _cg.interactable = false;
            });
        }
    }
}
