/*
 * Holds the session-wide game settings in one lazily created instance behind static properties,
 * and maps the service zone to server addresses. Other code writes most values, for example
 * LaunchingImpl copies the service domain in after a launching reply, and the network and
 * launching code reads them. Both address properties can be overridden by environment variables.
 * The class also builds an auth ticket string from the service domain and sets market and store
 * codes from a market type.
 */
using System;
using UnityEngine;

namespace CaldaNix.Internal
{
    class OrangeGameInfo
    {
        private static OrangeGameInfo instance = null;
        
        private int gameNo = 0;
        private Talvovik.LoginType     loginType;
        private Talvovik.Platform      platform;
        /// <summary>
        /// Read-only; LaunchingImpl sends it as the platformSdkVersion query parameter.
        /// </summary>
        private readonly string     sdkVersion = "2.47.4";
        /// <summary>
        /// Empty until a launching reply is stored, so every domain check below is false and falls
        /// to its last branch until then.
        /// </summary>
        private string              serviceDomain = "";
        /// <summary>
        /// Base addresses per zone; ServerAddress picks one of these by Zone.
        /// </summary>
        const  string               DOMAIN_LH_DEV_KR     = "https://platformqa.lh.example:10193/lh";
        const  string               DOMAIN_LH_ALPHA_KR   = "https://gameqa.lh.example:10193/lh";
        const  string               DOMAIN_LH_ALPHA_JP   = "https://10.32.14.26:10193/lh";
        const  string               DOMAIN_LH_REAL_KR    = "https://lh-gb.live.example:10193/lh";
        const  string               DOMAIN_LH_REAL_US    = "https://us.lh.example:10193/lh";

        /// <summary>
        /// Ticket renewal addresses; TicketRenewalServerAddress picks one by Zone.
        /// </summary>
        const  string               DOMAIN_KIWI_ALPHA_KR = "https://alpha-kiwi.example/identifier/toast/refresh";
        const  string               DOMAIN_KIWI_REAL_KR  = "https://kiwi.example/identifier/toast/refresh";

        /// <summary>
        /// Used by Connector, which prefetches a socket policy from this port in web player builds.
        /// </summary>
        public const  int           POLICY_SERVER_PORT = 10843;

        /// <summary>
        /// The default zone until Zone is set, which decides both server addresses.
        /// </summary>
        private Talvovik.ServiceZone   zone = Talvovik.ServiceZone.ALPHA_KR;
        
        private string              gameId = "";
        private string              gameVer = "";
        private string              token = "";
        private string              authTicket = "";

        /// <summary>
        /// Used until ClientUdid is set; it is sent as the udid query parameter.
        /// </summary>
        private string              clientUdid = "abcdefghij0123456789";
        private string              marketCode = "";
        private string              storeId = "";
        /// <summary>
        /// No member sets this field, so CountryCode always returns this initial value.
        /// </summary>
        private string              countryCode = "ZZ";

        private string              localIpAddress = "";
        
        public const string VAL_STR_DRAMETOR = "drametor";
        public const string VAL_STR_TOAST = "toast";
        public const string VAL_STR_GUEST = "guest";

        /// <summary>
        /// Seconds; read through RequestTimeout both by the launching coroutine, which sums frame
        /// time against it, and by OrangeWebRequest, which multiplies it by 1000 for its connection
        /// wait.
        /// </summary>
        private int connectionTimeout = 10; // sec
        private int heartbeatInterval = 120; // sec
        private int renewalInterval = 120; // sec

        private string gameInfoString = "";
        
        public OrangeGameInfo()
        {
        }

        public static OrangeGameInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OrangeGameInfo();
                }
                
                return instance;
            }
        }
        
        public static string SdkVersion
        {
            get
            {
                return Instance.sdkVersion;
            }
        }

        /// <summary>
        /// Static auto-property, so it lives on the class rather than on the shared instance.
        /// </summary>
        public static bool IsLoggedIn { get; set; }
        
        public static string ServiceDomain
        {
            get
            {
                  return Instance.serviceDomain;
            }
            set
            {
                Instance.serviceDomain = value;
            }
        }
        
        public static Talvovik.ServiceZone Zone
        {
            get
            {
                return Instance.zone;
            }
            set
            {
                Instance.zone = value;
            }
        }
        
        public static bool IsToastGame
        {
            get
            {
                // True for two domain names, the same two that MakeAuthTicket and
                // LaunchingInfo.ClientId test; they match only because LaunchingInfo hands over
                // the domain uppercased.
                if (ServiceDomain.Equals("TOASTGAME"))
                {
                    return true;
                }
                else if (ServiceDomain.Equals("GLOBALGAME_ROYAL"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        
        public static int GameNo
        {
            get
            {
                return Instance.gameNo;
            }
            set
            {
                Instance.gameNo = value;
            }
        }
        
        public static string GameId
        {
            get
            {
                return Instance.gameId;
            }
            set
            {
                Instance.gameId = value;
            }
        }
        
        public static string GameVersion
        {
            get
            {
                return Instance.gameVer;
            }
            set
            {
                Instance.gameVer = value;
            }
        }
        
        public static string OAuthProvider
        {
            get
            {
                // Any domain other than those two, the empty one before a launching reply
                // included, yields the guest value.
                if (!IsToastGame){
                    return VAL_STR_GUEST;
                }
                return VAL_STR_TOAST;
            }
        }
        
        public static Talvovik.LoginType LoginType
        {
            get
            {
                return Instance.loginType;
            }
            set
            {
                Instance.loginType = value;
            }
        }

        /// <summary>
        /// Static auto-property like IsLoggedIn, kept outside the shared instance.
        /// </summary>
        public static string LoggedInType { get; set; }
        
        public static string Token
        {
            get
            {
                return Instance.token;
            }
            set
            {
                Instance.token = value;
            }
        }
        
        public static string AuthTicket
        {
            get
            {
                return Instance.authTicket;
            }
            set
            {
                Instance.authTicket = value;
            }
        }
        
		public static string GameInfoString
        {
            get
            {
                return Instance.gameInfoString;
            }
            set
            {
                Instance.gameInfoString = value;
            }
        }

        public static Talvovik.Platform Platform
        {
            get
            {
                return Instance.platform;
            }
            set
            {
                Instance.platform = value;
            }
        }
        
        public static string ClientUdid
        {
            get
            {
                return Instance.clientUdid;
            }
            set
            {
                Instance.clientUdid = value;
            }
        }
        
        public static string MarketCode
        {
            get
            {
                return Instance.marketCode;
            }
            set
            {
                Instance.marketCode = value;
            }
        }

        public static string StoreId
        {
			// Set-only; the value goes into the storeId field.
			set
            {
    			Instance.storeId = value;
     		}
        }
        
        public static string CountryCode
        {
            get
            {
				return Instance.countryCode;
			}
        }
        
		public static string LocalIpAddress
        {
            get
            {
				return Instance.localIpAddress;
			}
            set
            {
     			Instance.localIpAddress = value;
    		}
        }
        
        /// <summary>
        /// The environment variable ORANGE_SERVER_ADDRESS, when set, points it at another server.
        /// Unlisted zones get the alpha KR address.
        /// </summary>
        public static string ServerAddress
        {
            get
            {
                // Read on every access, so setting the variable takes effect on the next read; an
                // empty value counts as unset.
                string address = Environment.GetEnvironmentVariable("ORANGE_SERVER_ADDRESS");
                if (!string.IsNullOrEmpty(address)) return address;
                switch(Zone)
                {
                    case Talvovik.ServiceZone.DEV_KR:  return DOMAIN_LH_DEV_KR;
                    case Talvovik.ServiceZone.ALPHA_KR:    return DOMAIN_LH_ALPHA_KR;
                    case Talvovik.ServiceZone.ALPHA_JP:    return DOMAIN_LH_ALPHA_JP;
                    case Talvovik.ServiceZone.REAL_KR: return DOMAIN_LH_REAL_KR;
                    case Talvovik.ServiceZone.REAL_US: return DOMAIN_LH_REAL_US;
                    default: return DOMAIN_LH_ALPHA_KR;
                }
            }
        }

        /// <summary>
        /// Only REAL_KR maps to the real address. DEV_KR, ALPHA_JP, ALPHA_KR and every other zone,
        /// REAL_US included, get the alpha address.
        /// The environment variable ORANGE_TICKET_RENEWAL_ADDRESS, when set, points it elsewhere.
        /// </summary>
        public static string TicketRenewalServerAddress
        {
            get
            {
                string address = Environment.GetEnvironmentVariable("ORANGE_TICKET_RENEWAL_ADDRESS");
                if (!string.IsNullOrEmpty(address)) return address;
                switch (Zone)
                {
                case Talvovik.ServiceZone.DEV_KR:  return DOMAIN_KIWI_ALPHA_KR;
                case Talvovik.ServiceZone.ALPHA_KR:    return DOMAIN_KIWI_ALPHA_KR;
                case Talvovik.ServiceZone.ALPHA_JP:    return DOMAIN_KIWI_ALPHA_KR;
                case Talvovik.ServiceZone.REAL_KR: return DOMAIN_KIWI_REAL_KR;
                default: return DOMAIN_KIWI_ALPHA_KR;
                }
            }
        }

        public static int RequestTimeout
        {
            get
            {
                // No setter, so it stays at the field's initial value of 10 seconds.
                return Instance.connectionTimeout;
            }
        }

        public static int HeartbeatInterval
        {
            get
            {
                return Instance.heartbeatInterval;
            }
        }
        
        public static int RenewalInterval
        {
            get
            {
                return Instance.renewalInterval;
            }
            set
            {
                Instance.renewalInterval = value;
            }
        }
        
        /// <summary>
        /// Builds "identifier^clientId^token": with a domain other than the two checked names,
        /// token "t1" and clientId "c1" give "neo^c1^t1"; if either is an empty string the result
        /// is null.
        /// </summary>
        public static string MakeAuthTicket(string token, string clientId)
        {
            string identifier = null;
            string ticketString = null;

            // Compared against the uppercased domain that LaunchingImpl copies in after a
            // launching reply.
            if (ServiceDomain.Equals("GLOBALGAME_ROYAL") || ServiceDomain.Equals("TOASTGAME"))
            {
                identifier = VAL_STR_TOAST;
            }
            else
            {
                identifier = "neo";
            }

            if (token != "" && clientId != "") 
            {
                ticketString = string.Format("{0}^{1}^{2}", identifier, clientId, token);
            }

            return ticketString;
        }

        /// <summary>
        /// set market code and store id
        /// </summary>
        /// <param name="type"> MarketType </param>
        public static void SetMarketCode(Talvovik.MarketType type)
        {
            // Unlisted types change nothing, so earlier values stay. DRAMETOR sets only
            // MarketCode, so a StoreId set earlier remains.
            switch (type)
            {
                // The default case comes first, but case order in a switch does not change which
                // case matches.
                default:
                    break;
                    
                case Talvovik.MarketType.FACEBOOK:
                    // Each listed market type sets fixed two-letter codes, replacing any codes set
                    // before.
                    MarketCode = "GF";
                    StoreId = "FB";
                    break;
                    
                case Talvovik.MarketType.GOOGLE:
                    MarketCode = "KG";
                    StoreId = "GG";
                    break;
                    
                case Talvovik.MarketType.APPLE:
                    MarketCode = "KA";
                    StoreId = "AS";
                    break;
                    
                case Talvovik.MarketType.DRAMETOR:
                    MarketCode = "KH";
                    break;
            }
        }
    }
}
