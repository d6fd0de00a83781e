/*
 * Main screen that fills its AppItem with version data and the launch command, then hides the
 * loading view. It forwards interactivity changes to the item's button.
 */
using UnityEngine;
using ViewItems;
using UniRx;
using Data.Models;

namespace Views
{
    public class MainView : MonoBehaviour
    {
        [SerializeField] private AppItem _appItem;
        [SerializeField] private GameObject _loadingView;
        
        /// <summary>
        /// The loading view stays visible until this runs.
        /// </summary>
        public void Initialize(VersionData versionData, ReactiveCommand reactiveCommand)
        {
            _appItem.Init(versionData, reactiveCommand);

            SetLoadingActive(false);
        }

        public void SetLoadingActive(bool active)
        {
            _loadingView.SetActive(active);
        }

        public void SetInteractable(bool interactable)
        {
            _appItem.SetButtonInteractable(interactable);
        }
    }
}
