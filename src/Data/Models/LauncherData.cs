/*
 * Locally held launcher state; an empty AppVersion makes CheckingController treat the run as a
 * first launch.
 */
namespace Data.Models
{
    public class LauncherData
    {
        public string AppVersion;
    }
}
