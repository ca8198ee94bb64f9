/*
 * Asks the server for launching information and turns the reply, or its absence, into an
 * OrangeResult. LoadLaunchingInfo starts a coroutine that builds a query from the settings in
 * OrangeGameInfo, sends it through a new OrangeLink, and polls once per frame until the link
 * finishes or the request timeout passes. A good reply is parsed into LaunchingInfo.
 * OnLoadLaunchingInfo then copies the reply's service domain into OrangeGameInfo and passes the
 * result to the callback stored under the caller's handle. GetLaunchingStateResult maps the stored
 * "state" value to a result code, so it depends on a reply having been stored first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CaldaNix.Internal.Protocol;
using CaldaNix.Internal.Network;

namespace CaldaNix.Internal
{
    public class LaunchingImpl
    {
        public LaunchingImpl()
        {
        }
        
        protected internal void LoadLaunchingInfo(long handle)
        {
            // The method returns at once; the outcome reaches the caller only through the callback
            // that OnLoadLaunchingInfo looks up by this handle.
            OrangeCoroutine.AddCoroutine(RequestLoadLaunchingInfo(handle));
        }
        
        IEnumerator RequestLoadLaunchingInfo(long handle)
        {
            LaunchingMessage         msg                 = new LaunchingMessage(handle);
            // Every value comes from shared game settings at the moment of the call; an empty
            // language leaves the language parameter out of the query.
            string                   query               = GetLaunchingQuery(OrangeGameInfo.GameNo, OrangeGameInfo.GameVersion, PlayerInfo.Instance.Language, OrangeGameInfo.SdkVersion, (int)OrangeGameInfo.Platform, SystemInfo.operatingSystem, OrangeGameInfo.ClientUdid);
            byte[]                   reqBytes            = msg.MakeReqLoadLaunchingInfo(query);
            // Creating the link sends the bytes at once: false makes it a normal request rather
            // than a push, and true lets it restart the shared connection if that connection was
            // valid once and has since dropped.
            OrangeLink               link                = new OrangeLink(reqBytes, false, true);
            
            float                    time                = 0;
            OrangeResult             handlerResult       = null;
            
            // Frame deltas are summed in seconds and compared with RequestTimeout, so with the
            // default of 10 the wait ends after about 10 s of frame time; a reply that lands later
            // is ignored.
            while (!link.IsDone && time < OrangeGameInfo.RequestTimeout)
            {
                time += Time.deltaTime;
                yield return null;
            }
            
            // A timeout and a transport failure land in the same else branch; Error is non-null
            // for any status other than 200, for example 404 when the connection never became
            // valid.
            if (link.IsDone && link.Error == null)
            {
                string              retJson = null;
                // If the message check fails, its result is passed on unchanged and nothing is
                // stored in LaunchingInfo.
                handlerResult = msg.CheckAnsLoadLaunchingInfo(link.Bytes, out retJson);
                if (handlerResult.IsSuccess())
                {
                    OrangeLog.Debug("Launching info received", null,null);
                    // The whole stored dictionary is replaced, so keys from any earlier reply do
                    // not survive.
                    LaunchingInfo.SetLaunchingInfos(retJson);
                    
                    // A reply can pass the message check and still carry an errorCode; the result
                    // then becomes a launching-server error holding the message and the code as an
                    // int, so an errorCode of "500" gives 500.
                    if (!string.IsNullOrEmpty(LaunchingInfo.Error))
                    {
                        handlerResult = new OrangeResult((int)ResultCode.RESULT_ERROR_LAUNCHING_SERVER, LaunchingInfo.ErrorMessage, System.Convert.ToInt32(LaunchingInfo.Error));
                    }
                }
            }
            else
            {
                handlerResult = new OrangeResult((int)ResultCode.RESULT_ERROR_SERVER_RESPONSE, null, 0);
            }
            
            // Runs on every path, so the caller hears back on success, failure and timeout alike.
            OnLoadLaunchingInfo(handle, handlerResult);
        }

        void OnLoadLaunchingInfo(long handle, OrangeResult result)
        {
            // The domain is copied only on success, so after a failure OrangeGameInfo keeps
            // whatever domain it held before.
            if (result.IsSuccess())
            {
                OrangeGameInfo.ServiceDomain = LaunchingInfo.ServiceDomain;
            }

            // If no callback is stored for the handle, or it is of another delegate type, no call
            // is made and nothing is removed.
            Talvovik.OrangeDelegate callback = CallbackHandler.GetCallback(handle) as Talvovik.OrangeDelegate;
            if (callback != null)
            {
                callback(result);
                // Removing the entry after the call means each handle is answered at most once.
                CallbackHandler.RemoveCallback(handle);
            }
        }
        
        protected internal OrangeResult GetLaunchingStateResult()
        {
            // Enum.Parse accepts either a member name or a number, so a state of "8" gives
            // STATE_LAUNCHING_GAME_INSPECTION, while "5" or "-1" parses to a value with no case
            // below and falls to the default.
            LaunchingState  state = (LaunchingState)(Enum.Parse(typeof(LaunchingState), LaunchingInfo.State));
            OrangeResult    result = null;
            
            switch (state)
            {
                case LaunchingState.STATE_LAUNCHING_OK:
                    result = new OrangeResult((int)ResultCode.RESULT_SUCCESS, null, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_GAMEINFO_FAIL:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_GAMEINFO, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_CLIENT_VERSION_FAIL:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_CLIENT_VERSION, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_CLIENT_LATEST_VERSION_EXIST:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_CLIENT_LATEST_VERSION_EXIST, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_DRAMETOR_INSPECTION:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_DRAMETOR_INSPECTION, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_GAME_INSPECTION:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_GAME_INSPECTION, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_PLATFORM_INSPECTION:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_PLATFORM_INSPECTION, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_RESOURCE_UPDATE_FAIL:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_RESOURCE_UPDATE, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_BLOCKED_DEVICE:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_BLOCKED_DEVICE, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_NOT_USABLE_DEVICE:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_NOT_USABLE_DEVICE, LaunchingInfo.StateMessage, 0);
                    break;
                    
                case LaunchingState.STATE_LAUNCHING_SERVICE_CLOSED:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_SERVICE_CLOSED, LaunchingInfo.StateMessage, 0);
                    break;

                case LaunchingState.STATE_LAUNCHING_INTERNAL_ERROR:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_INTERNAL, LaunchingInfo.StateMessage, 0);
                    break;
                    
                default:
                    result = new OrangeResult((int)ResultCode.RESULT_ERROR_LAUNCHING_UNKNOWN, "Unknown Launching Error", 0);
                    break;
            }
            
            return result;
        }
        
        /// <summary>
        /// Builds the path and query that the launching message carries; the finished string goes
        /// through Uri.EscapeUriString, so spaces, such as those in an operating system
        /// description, become %20.
        /// </summary>
        string GetLaunchingQuery(int gameNo, string gameVer, string language, string sdkVer, int osType, string osVer, string udid) 
        {
            string langStr = "";
            if (!language.Equals(""))
            {
                langStr = "&language=" + language;
            }
            
            string query = "/getLaunchingInfos.json" + "?gameNo=" + gameNo
                + "&gameClientVersion=" + gameVer
                + "&platformSdkVersion=" + sdkVer 
                + "&osType=" + osType
                + "&osVersion=" + osVer
                + langStr
                + "&udid=" + udid;
            
            return Uri.EscapeUriString(query);
        }
        
        /// <summary>
        /// The numbers match the state codes in the reply and have gaps, so a code between them,
        /// such as 5, parses but reaches the default branch.
        /// </summary>
        private enum LaunchingState 
        {
            STATE_LAUNCHING_NON_STATE                           = -1,
            STATE_LAUNCHING_OK                                  = 0,
            STATE_LAUNCHING_GAMEINFO_FAIL                       = 1,
            STATE_LAUNCHING_CLIENT_VERSION_FAIL                 = 2,
            STATE_LAUNCHING_CLIENT_LATEST_VERSION_EXIST         = 3,
            STATE_LAUNCHING_DRAMETOR_INSPECTION                  = 4,
            STATE_LAUNCHING_GAME_INSPECTION                     = 8,
            STATE_LAUNCHING_PLATFORM_INSPECTION                 = 10,
            STATE_LAUNCHING_RESOURCE_UPDATE_FAIL                = 20,
            STATE_LAUNCHING_BLOCKED_DEVICE                      = 91,
            STATE_LAUNCHING_NOT_USABLE_DEVICE                   = 92,
            STATE_LAUNCHING_SERVICE_CLOSED                      = 98,
            STATE_LAUNCHING_INTERNAL_ERROR                      = 99,            
        }
    }
}
