/*
 * Version info read from the server's JSON, plus three NonSerialized fields that
 * CheckingController fills in afterwards to describe the local situation for the update screens.
 */
using System;
using Newtonsoft.Json;

namespace Data.Models
{
    public class VersionData
    {
        [JsonProperty("version")]
        public string Version;
        
        [JsonProperty("force_update")]
        public bool ForceUpdate;

        [JsonProperty("message")]
        public string Message;

        [JsonProperty("release_notes")]
        public string ReleaseNotes;

        [NonSerialized]
        public bool FirstLaunch;

        [NonSerialized]
        public bool NewUpdateAvailable;

        [NonSerialized]
        public string CurrentVersion;
    }
}
