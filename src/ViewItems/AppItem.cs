/*
 * UI row that shows the app's version and message and has a button bound to a launch command.
 * Rebinding on each Init and disposing on destroy keep at most one binding alive.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Data.Models;

namespace ViewItems
{
    public class AppItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _versionText;
        [SerializeField] private TextMeshProUGUI _description;
        [SerializeField] private TextMeshProUGUI _buttonText;
        [SerializeField] private Button _button;

        private IDisposable _launchCommandDisposable;

        /// <summary>
        /// The old binding is disposed first so repeated Init calls don't leave the button wired to
        /// a previous command.
        /// </summary>
        public void Init(VersionData versionData, ReactiveCommand launchCommand)
        {
            DisposeCommands();

            // Prefers the installed version set by CheckingController and falls back to the server
            // version.
            _versionText.text = "Version " + (versionData.CurrentVersion ?? versionData.Version);
            _description.text = versionData.Message;
            
            // UniRx BindTo wires button clicks to the command and the button's interactable state
            // to the command's CanExecute.
            _launchCommandDisposable = launchCommand.BindTo(_button);
        }

        public void SetButtonInteractable(bool interactable)
        {
            _button.interactable = interactable;
        }

        private void DisposeCommands()
        {
            _launchCommandDisposable?.Dispose();
        }

        private void OnDestroy()
        {
            DisposeCommands();
        }
    }
}
