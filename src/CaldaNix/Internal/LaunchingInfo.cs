/*
 * Holds the key/value pairs from the latest launching reply in one lazily created instance and
 * serves fixed keys through static properties. SetLaunchingInfos swaps in a dictionary parsed from
 * JSON, and every property reads through GetLaunchingInfoByKey, which returns "" for a missing
 * key. Until a reply is stored, every property therefore returns an empty string, and IsLoginable
 * and ClientId derive their answers from those values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Json;

namespace CaldaNix.Internal
{
    internal class LaunchingInfo
    {
        private Dictionary<string, string> launchingInfoDic;
        private static LaunchingInfo instance = null;
        
        public LaunchingInfo()
        {
        }
        
        public static LaunchingInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    // The dictionary is made together with the instance, so lookups made before
                    // any reply find it empty instead of null.
                    instance = new LaunchingInfo();
                    instance.launchingInfoDic = new Dictionary<string, string>();
                }

                return instance;
            }
        }
        
        public static bool IsLoginable
        {
            get
            {
                // The comparison is made after uppercasing, so "y" and "Y" both allow login; a
                // missing key gives "" and so false.
                if (GetLaunchingInfoByKey("loginable").ToUpper() != "Y"){
                    return false;
                }
                return true;
            }
        }
        
        public static string State
        {
            get
            {
                return GetLaunchingInfoByKey("state");
            }
        }
        
        public static string StateMessage
        {
            get
            {
                return GetLaunchingInfoByKey("stateMessage");
            }
        }
        
        public static string ServiceDomain
        {
            get
            {
                // Uppercased so that comparisons here and in OrangeGameInfo can use upper-case
                // domain names; LaunchingImpl copies this uppercased value into
                // OrangeGameInfo.ServiceDomain.
                return GetLaunchingInfoByKey("serviceDomain").ToUpper();
            }
        }
        
        public static string ClientId
        {
            get
            {
                // The domain selects which client-id key is read: one domain name picks one key,
                // two other names pick a second key, and any other domain, empty included, gives
                // "".
                if (ServiceDomain.Equals("KAKAOGAME"))
                {
                    return GetLaunchingInfoByKey("kakaoClientId");
                }
                else if (ServiceDomain.Equals("GLOBALGAME_ROYAL") || ServiceDomain.Equals("TOASTGAME"))
                {
                    return GetLaunchingInfoByKey("toastClientId");
                }
                else
                {
                    return "";
                }
            }
        }

        public static string FBAppId
        {
            get
            {
                return GetLaunchingInfoByKey("fbAppId");
            }
        }

        public static string FBAppSecret
        {
            get
            {
                return GetLaunchingInfoByKey("fbAppSecret");
            }
        }
        
        public static string HGAppId
        {
            get
            {
                return GetLaunchingInfoByKey("hgAppId");
            }
        }

        public static string HGAppSecret
        {
            get
            {
                return GetLaunchingInfoByKey("hgAppSecret");
            }
        }

        public static string PhotoServerURL
        {
            get
            {
                return GetLaunchingInfoByKey("photoServerUrl");
            }
        }

        public static string ToastAuthUrl
        {
            get
            {
                return GetLaunchingInfoByKey("toastAuthUrl");
            }
        }

        public static string Error
        {
            get
            {
                return GetLaunchingInfoByKey("errorCode");
            }
        }

        public static string ErrorMessage
        {
            get
            {
                return GetLaunchingInfoByKey("errorMessage");
            }
        }

        // --------------------------------------------
        // Public methods
        public static void SetLaunchingInfos(string jsonData)
        {
            // Replaces rather than merges, so a key absent from the new reply no longer resolves.
            Instance.launchingInfoDic = JsonSerializer.DeserializeJSONLaunchingInfo(jsonData);
        }

        public static Dictionary<string, string> GetLaunchingInfos()
        {
            // Returns the live dictionary, so a caller that changes it changes what every property
            // returns.
            return Instance.launchingInfoDic;
        }

        public static string GetLaunchingInfoByKey(string key)
        {
            string ret = "";
            // A null or empty key, like an unknown one, yields "".
            if (!string.IsNullOrEmpty(key))
            {
                if (Instance.launchingInfoDic.ContainsKey(key))
                {
                    ret = Instance.launchingInfoDic[key];
                }
            }
            return ret;
        }
    }
}
