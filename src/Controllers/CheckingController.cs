/*
 * Runs the startup version check. Zenject initializes it, and it then fetches the server version
 * through AppService and compares that with the version kept in the repository. It either hands
 * the data to UpdateController (first launch or a newer server version) or starts the app through
 * LaunchController. The flags it sets on VersionData tell the update screen which case applies.
 */
using System.Linq;
using Data.Responses;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class CheckingController : IInitializable
    {
        [Inject] private AppService _appService;
        [Inject] private Repository _repository;
        [Inject] private UpdateController _updateController;
        [Inject] private LaunchController _launchController;

        /// <summary>
        /// Called by Zenject after injection because the installer binds this class together with
        /// its IInitializable interface.
        /// </summary>
        public void Initialize()
        {
            CheckAppVersion();
        }

        private void CheckAppVersion()
        {
            _appService.GetServerVersion(response =>
            {
                // A server version that is empty or has fewer than two dots is ignored: neither
                // the update flow nor the launch runs.
                if (!string.IsNullOrEmpty(response.Data.Version) && response.Data.Version.Count(x => x.Equals('.')) >= 2)
                {
                    if (string.IsNullOrEmpty(_repository.LauncherData.AppVersion)) // First app launch
                    {
                        // UpdateView reads FirstLaunch to start the download as soon as it becomes
                        // visible and to keep the skip button hidden after a cancel.
                        response.Data.FirstLaunch = true;
                        
                        _updateController.Init(response.Data);
                        
                        Log.InfoColor("Fresh install!", "CheckingController", Color.cyan);
                    }
                    else
                    {
                        // CurrentVersion lets AppItem show the installed version instead of the
                        // server one.
                        response.Data.CurrentVersion = _repository.LauncherData.AppVersion;
                        GetNumbersFromVersion(response.Data.Version, out var num1, out var num2, out var num3);
                        GetNumbersFromVersion(_repository.LauncherData.AppVersion, out var currentNum1, out var currentNum2, out var currentNum3);
                        
                        if (currentNum1 < num1) // 1.2.3 -> 2.2.3
                        {
                            OnNewUpdateAvailable(response);
                            return;
                        }

                        if (currentNum2 < num2 && currentNum1 == num1) // 1.1.3 -> 1.2.3
                        {
                            OnNewUpdateAvailable(response);
                            return;
                        }
                                
                        if (currentNum3 < num3 && currentNum2 == num2 && currentNum1 == num1) // 1.1.1 -> 1.1.3
                        {
                            OnNewUpdateAvailable(response);
                            return;
                        }
                                
                        // Reached when no part of the server version is higher, e.g. equal
                        // versions or installed 2.0.0 against server 1.9.9, since each later check
                        // requires the higher parts to be equal.
                        _launchController.Launch();
                        
                        Log.InfoColor("Everything up to date!", "CheckingController", Color.cyan);
                    }
                }
            });
        }

        private void GetNumbersFromVersion(string version, out int number1, out int number2, out int number3)
        {
            var s = version.Split('.');
            int.TryParse(s[0], out number1);
            int.TryParse(s[1], out number2);
            int.TryParse(s[2], out number3);
        }

        /// <summary>
        /// Marks the data so the update screen knows an update exists, then passes it to
        /// UpdateController.
        /// </summary>
        private void OnNewUpdateAvailable(AppVersionResponse response)
        {
            response.Data.NewUpdateAvailable = true;
            _updateController.Init(response.Data);
            Log.InfoColor("New update available!", "CheckingController", Color.cyan);
        }
    }
}
