/*
 * Holds per-environment server settings in a Unity asset. The serialized _type picks which URL and
 * version token the properties return.
 */
using System;
using UnityEngine;

namespace SyneLix
{
    [CreateAssetMenu(menuName = "DalmeVan/Configs/ServerConfig")]
    public class ServerConfig : ScriptableObject
    {
        [SerializeField]
        private string _localUrl;
        [SerializeField] 
        private string _stageUrl;
        [SerializeField]
        private string _productionUrl;
    
        [SerializeField]
        private string _localVersionToken;
        [SerializeField] 
        private string _stageVersionToken;
        [SerializeField]
        private string _productionVersionToken;
    
        /// <summary>
        /// Selects the environment that ServerUrl, VersionToken and ApiUrl all read.
        /// </summary>
        [SerializeField] 
        private Type _type;

        public string ServerUrl
        {
            get
            {
                // Values not listed fall through the default label to the local settings.
                switch (_type)
                {
                    default:
                    case Type.Local: return _localUrl;
                    case Type.Stage: return _stageUrl;
                    case Type.Production: return _productionUrl;
                }
            }
        }
        
        public string VersionToken
        {
            get
            {
                switch (_type)
                {
                    default:
                    case Type.Local: return _localVersionToken;
                    case Type.Stage: return _stageVersionToken;
                    case Type.Production: return _productionVersionToken;
                }
            }
        }

        public Type ApiType => _type;
        /// <summary>
        /// The path is appended without a separator. For a base URL ending in "/", Stage yields
        /// base + "api", and Local or Production yield base + "api/v1.0".
        /// </summary>
        public string ApiUrl => ServerUrl + (_type == Type.Stage ? "api" : "api/v1.0");
        public enum Type
        {
            Local,
            Stage,
            Production
        }
    }
}
