/*
 * Drives an update flow: it builds a per-version archive URL, shows the download size, downloads
 * the archive on request, unpacks it and then launches the app. Init must run first, because it
 * sets _versionData and _downloadURL, which the size request and Download read. The update view's
 * commands call Update, which starts the Download coroutine. Download passes the response bytes to
 * ProcessData, which unzips on a worker thread and sets _updated on success. After that, both the
 * update command and the main view's command launch the app instead of downloading again.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using BestHTTP;
using Data.Models;
using UniRx;
using UnityEngine;
using Views;
using Zenject;

namespace Controllers
{
    public class UpdateController : IDisposable
    {
        [Inject] private Repository _repository;
        [Inject] private LaunchController _launchController;
        /// <summary>
        /// Passed to the main view in Init. Firing it launches an already updated app or opens the
        /// update view.
        /// </summary>
        private ReactiveCommand _showUpdateViewCommand;
        private readonly MainView _mainView;
        private readonly UpdateView _updateView;
        private HTTPRequest _request;
        private HTTPRequest _sizeRequest;

        private string _downloadURL;
        private string _path;
        private VersionData _versionData;
        /// <summary>
        /// Set only after a successful unzip. From then on, update and show requests launch instead
        /// of downloading.
        /// </summary>
        private bool _updated;

        private int[] progress = new int[1];
        private ulong[] progress2 = new ulong[1];

        public UpdateController(MainView mainView, UpdateView updateView)
        {
            _mainView = mainView;
            _updateView = updateView;
            _showUpdateViewCommand = new ReactiveCommand();
            _showUpdateViewCommand.Subscribe(_ =>
            {
                if (_updated)
                {
                    _launchController.Launch();
                    return;
                }

                _updateView.Show();
            });
            // Skip(1) drops the first emitted value, so only later visibility changes toggle the
            // main view. The main view stays non-interactive while the update view is shown.
            _updateView.Visible.Skip(1).Subscribe((b) => { _mainView.SetInteractable(!b); });
            _updateView.UpdateCommand.Subscribe(_ => { Update(); });
            // Aborting puts the request in the Aborted state, so Download skips the failure view
            // and only logs.
            _updateView.CancelCommand.Subscribe(_ => { _request?.Abort(); });
            _updateView.LaunchCommand.Subscribe(_ => { _launchController.Launch(); });
        }

        public void Init(VersionData data)
        {
            _versionData = data;
            // Must run before GetDownloadableSize, which reads the _downloadURL built here from
            // _versionData.Version.
            InitPaths();
            _mainView.Initialize(data, _showUpdateViewCommand);
            _updateView.Init(data);
            // The update view opens by itself on a first launch or when a new version exists.
            // Otherwise the user opens it through the main view's command.
            if (data.FirstLaunch || data.NewUpdateAvailable)
            {
                _updateView.Show();
            }

            GetDownloadableSize();
        }

        private void Update()
        {
            if (_updated)
            {
                _launchController.Launch();
                return;
            }
            
            // Download is a coroutine, so it runs on the main thread through the dispatcher and
            // polls the request instead of blocking.
            MainThreadDispatcher.StartCoroutine(Download());
        }

        private void DeleteDirectoryWithFiles(string path)
        {
            Helpers.DeleteFilesFromFolder(path);
            if (Directory.Exists(path))
            {
                Directory.Delete(path);
            }
        }

        private void InitPaths()
        {
            _downloadURL =
                "https://downloads.example/static/app_files/versions/" + _versionData.Version +
                "/StandaloneWindows64/DalmeVanWindows.zip";
            _path = Helpers.PersistentDataPath + "/DalmeVan_APP/";
            
            // A missing folder is simply created. An existing one is emptied, removed and
            // recreated, so the install folder starts empty.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
                return;
            }
            
            Helpers.DeleteFilesFromFolder(_path);
            Directory.Delete(_path);
            Directory.CreateDirectory(_path);
        }

        private void ProcessData(byte[] data)
        {
            _mainView.SetLoadingActive(true);
            Log.Info("data processing");

            Helpers.DeleteFilesFromFolder(_path);
            string tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/"), "DalmeVan");
            Helpers.DeleteFilesFromFolder(tempPath);
            
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath);
            }
            
            // After the delete above, the folder normally no longer exists and is created here.
            // The else branch handles a folder that is still present by clearing and recreating
            // it.
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            else
            {
                Helpers.DeleteFilesFromFolder(tempPath);
                Directory.Delete(tempPath);
                Directory.CreateDirectory(tempPath);
            }

            var zipPath = Path.Combine(tempPath, "DalmeVan.zip");
            File.WriteAllBytes(zipPath, data);
           
            // Observable.Start runs decompression on a worker thread, and ObserveOnMainThread
            // brings the result back before views and the repository are touched. A result of 1
            // counts as success; any other value shows the failure view.
            Observable.Start(() => lzip.decompress_File(zipPath, tempPath, progress))
                .ObserveOnMainThread()
                .Subscribe(result =>
                {
                    if (result != 1)
                    {
                        _mainView.SetLoadingActive(false);
                        _updateView.ShowFail();
                        return;
                    }

                    Log.Info("Unzip finished - " + _path);
                    _repository.LauncherData.AppVersion = _versionData.Version;
                    _repository.Save();
                    _mainView.SetLoadingActive(false);
                    _updateView.ShowSuccess();
                    _updated = true;
                });
        }

        /// <summary>
        /// Each folder under the persistent data path goes through DeleteDirectoryWithFiles, which
        /// skips the final delete for folders that don't exist.
        /// </summary>
        private void ClearOldVersionCaches()
        {
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/DalmeVan_APP");
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/HTTPCache");
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/Cookies");
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/RepoFiles");
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/com.unity.addressables");
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/Vuplex.WebView");
            DeleteDirectoryWithFiles(Helpers.PersistentDataPath + "/Unity");
        }

        private IEnumerator Download()
        {
            // The 12-hour timeout leaves room for large archives. Caching is off, so each attempt
            // fetches the archive anew.
            _request = new HTTPRequest(new Uri(_downloadURL));
            _request.Timeout = TimeSpan.FromHours(12);
            _request.OnDownloadProgress += OnDownloadProgress;
            _request.DisableCache = true;
            _request.Send();
            Log.Info("download starting - " + _downloadURL);
            
            // This runs after Send, so the caches are cleared while the download is already under
            // way.
            ClearOldVersionCaches();
            
            // In BestHTTP's state order, Finished and every later state are final, so the loop
            // checks every 0.1 s until one is reached.
            while (_request.State < HTTPRequestStates.Finished)
            {
                yield return new WaitForSeconds(.1f);
            }

            // Any outcome other than a successful Finished shows the failure view, except a user
            // abort. The switch below only logs the specific cause.
            if (_request.State != HTTPRequestStates.Finished || !_request.Response.IsSuccess)
            {
                if (_request.State != HTTPRequestStates.Aborted)
                {
                    _updateView.ShowFail();
                }
            }

            switch (_request.State)
            {
                case HTTPRequestStates.Finished:
                    if (_request.Response.IsSuccess)
                    {
                        ProcessData(_request.Response.Data);
                    }
                    else
                    {
                        Log.InfoColor(
                            string.Format(
                                "Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                _request.Response.StatusCode,
                                _request.Response.Message,
                                _request.Response.DataAsText),
                            nameof(UpdateController), Color.red);
                    }

                    break;

                case HTTPRequestStates.Error:
                    Log.InfoColor("Request Finished with Error! " +
                                  (_request.Exception != null
                                      ? (_request.Exception.Message + "\n" + _request.Exception.StackTrace)
                                      : "No Exception"), nameof(UpdateController), Color.red);
                    break;

                case HTTPRequestStates.Aborted:
                    Log.InfoColor("Request Aborted!", nameof(UpdateController), Color.red);
                    break;

                case HTTPRequestStates.ConnectionTimedOut:
                    Log.InfoColor("Connection Timed Out!", nameof(UpdateController), Color.red);
                    break;

                case HTTPRequestStates.TimedOut:
                    Log.InfoColor("Processing the request Timed Out!", nameof(UpdateController), Color.red);
                    break;
            }
        }

        private void OnDownloadProgress(HTTPRequest originalrequest, long downloaded, long downloadlength)
        {
            // Fraction of the body received: for example, 50 MB of 200 MB gives 0.25 for the
            // progress display.
            float progress = (float) downloaded / (float) downloadlength;
            _updateView.SetProgress(progress);
        }
        
        private void GetDownloadableSize()
        {
            // A separate request to the same URL, used only to read headers. It is aborted once
            // they arrive, so the body is not downloaded.
            var request = new HTTPRequest(new Uri(_downloadURL));
            _sizeRequest = request;
            request.OnHeadersReceived += (HTTPRequest httpRequest, HTTPResponse response) =>
            {
                HTTPRange range = response.GetRange();
                
                long result = 0;
                // A range's content length is preferred. Otherwise content-length is parsed, and a
                // missing or unparsable value leaves the size at 0.
                if (range is not null)
                {
                    result = range.ContentLength;
                }
                else
                {
                    string lenStr = response.GetFirstHeaderValue("content-length");
                    if (lenStr is not null)
                    {
                        long len = 0;
                        if (long.TryParse(lenStr, out len))
                            result = len;
                    }
                }
                // Integer division truncates to whole megabytes: 157,286,400 bytes / 1024 / 1024 =
                // 150.
                _updateView.SetAppSize((int)(result / 1024 / 1024));
                request.Abort();
            };
            request.Send();
        }
        
        /// <summary>
        /// Applies the permission change to the path itself and, for a directory, to qualifying
        /// files beneath it.
        /// </summary>
        private void FixMacOSApp(string path)
        {
            ProcessApp(path);
            Log.Info("FixMacOSApp");
            if (File.Exists(path))
            {
                ProcessApp(path);
            }
            else if (Directory.Exists(path))
            {
                ProcessDirectory(path);
            }
            else
            {
                Log.Info("is not a valid file or directory." + path);
            }
        }
        
        private void ProcessDirectory(string targetDirectory)
        {
            // Process the list of files found in the directory.
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries)
            {
                string containFolder = fileName.Substring(0, fileName.LastIndexOf(Path.GetFileName(fileName)));
                // Characters from the last "MacOS" to the end of the folder path. This is 6 when
                // the file sits directly in a MacOS folder, as in ".../Contents/MacOS/".
                int strCount = containFolder.Length - containFolder.LastIndexOf("MacOS");
                // Three kinds of files get the permission change: files without an extension,
                // files ending in .app, and files directly inside a MacOS folder.
                if (string.IsNullOrEmpty(Path.GetExtension(fileName)) || Path.GetExtension(fileName).Equals(".app") ||
                    strCount == 6)
                {
                    ProcessApp(fileName);
                }
            }


            // Recurse into subdirectories of this directory.
            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
            foreach (string subdirectory in subdirectoryEntries)
            {
                ProcessDirectory(subdirectory);
            }
        }


        private void ProcessApp(string path)
        {
            // Runs chmod -R a+xr on the quoted path, with embedded double quotes escaped; a null
            // path becomes an empty quoted argument. The process is started without waiting for it
            // to finish.
            var info = new ProcessStartInfo
            {
                FileName = "chmod",
                Arguments = @"-R a+xr " + "\"" + (path ?? string.Empty).Replace("\"", "\\\"") + "\"",
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = false
            };
            new Process() {StartInfo = info}.Start();
        }

        public void Dispose()
        {
            _request?.Abort();
            _sizeRequest?.Abort();
            _request?.Dispose();
            _sizeRequest?.Dispose();
        }
    }
}
