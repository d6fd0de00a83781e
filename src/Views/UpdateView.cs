/*
 * Update dialog driven by VersionData. It shows the version and release notes and switches between
 * offer, downloading, success and failure layouts. User choices are reported through
 * UpdateCommand, LaunchCommand and CancelCommand for other code to subscribe to, and _downloading
 * decides whether the gray button cancels or launches. Init must run before the view is shown or
 * clicked, because the button layout and the visibility handler read the stored VersionData.
 */
using Abstraction;
using Data.Models;
using DG.Tweening;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Views
{
    public class UpdateView : MonoVisibilityStateScale
    {
        [SerializeField] private RectTransform _panel;
        [SerializeField] private RectTransform _progress;
        [SerializeField] private GameObject _success;
        [SerializeField] private GameObject _fail;
        [SerializeField] private GameObject _progressBar;
        [SerializeField] private TextMeshProUGUI _version;
        [SerializeField] private TextMeshProUGUI _appSize;
        [SerializeField] private TextMeshProUGUI _description;
        [SerializeField] private TextMeshProUGUI _progressPercent;
        [SerializeField] private TextMeshProUGUI _greenButtonText;
        [SerializeField] private TextMeshProUGUI _grayButtonText;
        [SerializeField] private Button _greenButton;
        [SerializeField] private Button _grayButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _whatNewButton;
        
        /// <summary>
        /// Executed by the green button each time it starts a download.
        /// </summary>
        public ReactiveCommand UpdateCommand { get; } = new ReactiveCommand();
        
        public ReactiveCommand LaunchCommand { get; } = new ReactiveCommand();

        public ReactiveCommand CancelCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// Set by Init; read by InitViewByData, CancelDownloading and the visibility handler.
        /// </summary>
        private VersionData _versionData;
        
        /// <summary>
        /// Panel size captured in Start and used as the collapsed size when release notes are
        /// toggled.
        /// </summary>
        private Vector3 _panelSize;
        private bool _releaseNotesVisible;
        /// <summary>
        /// True from GreenButtonClicked until a success, failure or cancel.
        /// </summary>
        private bool _downloading;

        public void Init(VersionData data)
        {
            _versionData = data;

            _version.text = $"Version {data.Version}";
            _description.text = data.ReleaseNotes;
            _whatNewButton.gameObject.SetActive(true);
            _progressBar.SetActive(false);
            InitViewByData();
        }

        /// <summary>
        /// progress is a 0-to-1 fraction mapped onto a 574-unit bar over 0.05 s; e.g. 0.426 gives a
        /// width of about 244.5 and "42%", since the cast truncates.
        /// </summary>
        public void SetProgress(float progress)
        {
            _progress.DOSizeDelta(_progress.sizeDelta.SetX(574 * progress), 0.05f);
            _progressPercent.text = $"{(int)(progress * 100)}%";
        }

        /// <summary>
        /// Success layout: notes collapsed, green button relabeled Launch, gray button and progress
        /// bar hidden.
        /// </summary>
        public void ShowSuccess()
        {
            ClearStatusContainer();
            
            _success.SetActive(true);
            
            _greenButton.gameObject.SetActive(true);
            _grayButton.gameObject.SetActive(false);
            
            _progressBar.SetActive(false);
            _greenButtonText.text = "Launch";

            _downloading = false;
        }

        /// <summary>
        /// InitViewByData restores the offer buttons before the green label is overwritten, so this
        /// order matters.
        /// </summary>
        public void ShowFail()
        {
            ClearStatusContainer();
            
            _fail.SetActive(true);
            
            _progressBar.SetActive(false);
            
            InitViewByData();
            _greenButtonText.text = "Try Again";

            _downloading = false;
        }

        /// <summary>
        /// size is shown as whole megabytes, e.g. 250 becomes "250MB".
        /// </summary>
        public void SetAppSize(int size)
        {
            _appSize.enabled = true;
            _appSize.text = size.ToString() + "MB";
        }

        /// <summary>
        /// Collapses open release notes first so the panel returns to its base size before the
        /// description is hidden.
        /// </summary>
        private void ClearStatusContainer()
        {
            if (_releaseNotesVisible)
            {
                ToggleReleaseNotes();
            }
            
            _description.enabled = false;
            _whatNewButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Switches to the downloading layout with a Cancel button, then asks subscribers to start
        /// the update; also invoked automatically on a first launch.
        /// </summary>
        public void GreenButtonClicked()
        {
            _greenButton.gameObject.SetActive(false);
            _success.SetActive(false);
            _fail.SetActive(false);
            
            _grayButton.gameObject.SetActive(true);
            _grayButtonText.text = "Cancel";
            _progressBar.SetActive(true);

            ClearStatusContainer();
            
            UpdateCommand.Execute();

            // Set after Execute, so from now on the gray button cancels instead of launching.
            _downloading = true;
        }

        /// <summary>
        /// The same button reads "Cancel" during a download and "Skip, Start The App" otherwise.
        /// </summary>
        private void GrayButtonClicked()
        {
            if (_downloading)
            {
                CancelDownloading();
                return;
            }

            LaunchCommand.Execute();
        }

        /// <summary>
        /// Closing the dialog also calls this, so the guard makes it a no-op when nothing is
        /// downloading.
        /// </summary>
        private void CancelDownloading()
        {
            if (!_downloading)
                return;
            
            _greenButton.gameObject.SetActive(true);
            _grayButton.gameObject.SetActive(true);
            _whatNewButton.gameObject.SetActive(true);
            
            _progressBar.SetActive(false);
            
            CancelCommand?.Execute();
            // Reapplies the force-update rule, which may hide the gray button again.
            InitViewByData();

            // A first launch has no installed version to start, so skipping stays unavailable.
            if (_versionData.FirstLaunch)
            {
                _grayButton.gameObject.SetActive(false);
            }

            _downloading = false;
        }

        private void InitViewByData()
        {
            // A forced update offers no skip button.
            if (_versionData.ForceUpdate)
            {
                _greenButton.gameObject.SetActive(true);
                _grayButton.gameObject.SetActive(false);
                _greenButtonText.text = "Update";
            }
            else
            {
                _greenButton.gameObject.SetActive(true);
                _grayButton.gameObject.SetActive(true);
                _greenButtonText.text = "Update";
                _grayButtonText.text = "Skip, Start The App";
            }
        }

        /// <summary>
        /// Expanding waits one frame so ContentSizeFitter can size the description, then grows the
        /// panel by that height minus 30, capped at 760. Example: a base of 500 with 400 of notes
        /// gives 870, so the fitter is turned off, the notes clipped to 290 and the panel set to
        /// 760; 200 of notes gives 670.
        /// </summary>
        private void ToggleReleaseNotes()
        {
            _releaseNotesVisible = !_releaseNotesVisible;

            if (_releaseNotesVisible)
            {
                _description.GetComponent<ContentSizeFitter>().enabled = true;
                
                Observable.NextFrame().Subscribe(_ =>
                {
                    var descriptionSize = _description.rectTransform.sizeDelta.y;
                    if (_panelSize.y + descriptionSize - 30 > 760)
                    {
                        _description.GetComponent<ContentSizeFitter>().enabled = false;
                        _description.rectTransform.sizeDelta = _description.rectTransform.sizeDelta.SetY(760 - _panelSize.y + 30);
                        _panel.sizeDelta = _panelSize.SetY(760);
                    }
                    else
                    {
                        _panel.sizeDelta = _panelSize.SetY(_panelSize.y + descriptionSize - 30);
                    }
                });
            }
            else
            {
                // Collapsing restores the size captured in Start.
                _panel.sizeDelta = _panelSize;
            }

            _description.enabled = _releaseNotesVisible;
        }

        private void Start()
        {
            // Captured before any toggle, so this is the collapsed size.
            _panelSize = _panel.sizeDelta;

            // Hides first, then stops any running download.
            _closeButton.onClick.AddListener(() =>
            {
                Hide();
                CancelDownloading();
            });

            _whatNewButton.onClick.AddListener(ToggleReleaseNotes);
            _greenButton.onClick.AddListener(GreenButtonClicked);
            _grayButton.onClick.AddListener(GrayButtonClicked);

            // Skip(1) drops the first emitted value so only later changes are handled; becoming
            // visible on a first launch starts the download without a click.
            Visible.Skip(1).Subscribe(b =>
            {
                if (b)
                {
                    if (_versionData.FirstLaunch)
                    {
                        GreenButtonClicked();
                    }
                }
            });
        }
    }
}
