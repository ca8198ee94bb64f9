/*
 * Front object of the SDK. Init validates the game settings, creates a Unity GameObject carrying
 * OrangeObject, builds the four components, stores the settings in the static OrangeGameInfo and
 * calls OrangeLink.Init with OrangeGameInfo.ServerAddress. The properties only read OrangeGameInfo
 * and PlayerInfo, so they reflect shared static state rather than anything held by this instance.
 * GetComponent returns the components built in Init, so it yields null for them before a
 * successful Init.
 */
using UnityEngine;

using CaldaNix.Internal;
using CaldaNix.Internal.Network;
using Talvovik;
using Talvovik.Component;

using OrangeSignature = System.Collections.Generic.Dictionary<string, object>;

namespace CaldaNix
{
    public class OrangeImpl
    {
        /// <summary>
        /// This flag belongs to the instance, while everything Init configures is static.
        /// </summary>
        private bool isInitialized = false;
        private ILaunching launching = null;
        private IAuth auth = null;
        private IPlayer player = null;
        private IProfile profile = null;

        public OrangeImpl()
        { }

        #region Account Properties

        /// <summary>
        /// Get Login Status
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return OrangeGameInfo.IsLoggedIn;
            }
        }

        /// <summary>
        /// Get Login Type
        /// </summary>
        public string LoggedInType
        {
            get
            {
                return OrangeGameInfo.LoggedInType;
            }
        }

        /// <summary>
        /// Get HSP Member Number(Have to Login)
        /// </summary>
        public long MemberNo
        {
            get
            {
                // Read from PlayerInfo rather than OrangeGameInfo.
                return PlayerInfo.MemberNo;
            }
        }

        /// <summary>
        /// Get HSP Ticket
        /// </summary>
        public string Ticket
        {
            get
            {
                return OrangeGameInfo.AuthTicket;
            }
        }

        #endregion

        #region GameInfo Properties

        /// <summary>
        /// Get HSP Game Info String
        /// </summary>
        public string GameInfoString
        {
            get
            {
                return OrangeGameInfo.GameInfoString;
            }
        }

        /// <summary>
        /// Get game number
        /// </summary>
        public int GameNo
        {
            get
            {
                return OrangeGameInfo.GameNo;
            }
        }

        /// <summary>
        /// Get game id
        /// </summary>
        public string GameId
        {
            get
            {
                return OrangeGameInfo.GameId;
            }
        }

        /// <summary>
        /// Get game version
        /// </summary>
        public string GameVersion
        {
            get
            {
                return OrangeGameInfo.GameVersion;
            }
        }

        /// <summary>
        /// Get HSP Service Zone String
        /// </summary>
        public string ServiceZone
        {
            get
            {
                // Gives the ServiceZone member name as text.
                return OrangeGameInfo.Zone.ToString();
            }
        }

        #endregion

        #region HSP Basic
        /// <summary>
        /// Init OrangeImpl
        /// </summary>
        public bool Init(int gameNo, string gameId, string gameVer, MarketType market, ServiceZone zone, Platform platform)
        {
            // A repeat call logs a warning and reports success without touching any state.
            if (isInitialized)
            {
                OrangeLog.Warn("Init() has already been called.");
                return true;
            }

            // Invalid input returns false before anything is created, leaving isInitialized false
            // so Init can be called again.
            if (gameNo <= 0 || string.IsNullOrEmpty(gameId) || string.IsNullOrEmpty(gameVer))
            {
                OrangeLog.Error("Invalid parameter");
                return false;
            }

            // 1. create dummy object
            CreateObject();

            // 2. load components
            LoadComponent();

            // 4. Set Configuration
            SetConfiguration(gameNo, gameId, gameVer, market, zone, platform);

            // Set after configuration, so lines logged earlier in Init use whatever ComponentName
            // held before.
            OrangeLog.ComponentName = "HSPUnitySDK";

            // 5. init link
            OrangeLink.Init(OrangeGameInfo.ServerAddress);

            // Set only after every step above has returned.
            isInitialized = true;
            return true;
        }

        /// <summary>
        /// Get HSP Component(ILaunching, IAuth, IProfile, IPlayer)
        /// </summary>
        public T GetComponent<T>()
        {
            System.Type component = typeof(T);

            // Matches the exact type only. Any other type argument falls through to default(T).
            if (component == typeof(ILaunching))
                return (T)launching;
            else if (component == typeof(IAuth))
                return (T)auth;
            else if (component == typeof(IPlayer))
                return (T)player;
            else if (component == typeof(IProfile))
                return (T)profile;

            // Logged at Debug level only, so the caller gets default(T) silently at other levels.
            OrangeLog.Debug("Invalid generic type");
            return default(T);
        }
        #endregion

        #region private method

        private void CreateObject()
        {
            GameObject hspObj = new GameObject(OrangeObject.OBJECT_NAME);
            hspObj.AddComponent(typeof(OrangeObject));
        }

        private void LoadComponent()
        {
            launching = new Launching();
            auth = new Auth();
            profile = new Profile();
            player = new Player();
        }

        private void SetConfiguration(int gameNo, string gameId, string gameVer, MarketType market, ServiceZone zone, Platform platform)
        {
            // NONE only logs an error. Configuration still proceeds and Init still returns true.
            if (platform == Platform.NONE)
            {
                OrangeLog.Error("Not supported platform at HSP.");
            }

            OrangeGameInfo.GameNo = gameNo;
            OrangeGameInfo.GameId = gameId;
            OrangeGameInfo.GameVersion = gameVer;
            OrangeGameInfo.Platform = platform;
            OrangeGameInfo.Zone = zone;
            OrangeGameInfo.SetMarketCode(market);
            // A new ClientUdid is made each time configuration runs, which is once per initialized
            // instance.
            OrangeGameInfo.ClientUdid = TalvovikUtil.CreateClientUdid();
        }

        #endregion
    } // end of OrangeImpl
} // end of namespace
