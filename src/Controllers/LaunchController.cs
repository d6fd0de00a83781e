/*
 * Starts the installed application from a fixed executable path under the user's Documents folder
 * and then quits the launcher.
 */
using System.IO;
using UnityEngine;

namespace Controllers
{
    public class LaunchController
    {
        public void Launch()
        {
            // Backslashes in the Documents path become forward slashes, matching the "/"
            // separators appended after it.
            var folderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments).Replace("\\", "/"), "DalmeVan") + "/DalmeVanWindows/DalmeVan.exe";
            
            Log.InfoColor($"path - {folderPath}", "LaunchController", Color.green);

            // Process.Start throws if the executable is missing, and then QuitLauncher is not
            // reached.
            System.Diagnostics.Process.Start(folderPath);

            QuitLauncher();
        }

        public void QuitLauncher()
        {
            Application.Quit();
        }
    }
}
