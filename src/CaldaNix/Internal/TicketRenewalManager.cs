/*
 * Periodically posts the current login tokens to a renewal server and writes the returned tokens
 * back into the shared OrangeGameInfo state. StartRenewTicket zeroes the interval and queues
 * RenewTicket on OrangeCoroutine, so the coroutine advances only as OrangeCoroutine.StartCoroutine
 * is stepped. RenewTicket parses the '&'-separated name=value GameInfoString once, then loops
 * through a wait, a POST and, on success, a rebuild of GameInfoString with new P4 and P8 values,
 * refreshing Token and AuthTicket.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Json;

namespace CaldaNix.Internal
{
    internal class TicketRenewalManager
    {
        public static void StartRenewTicket()
        {
            // With zero, the first wait loop ends at once, so the first request goes out on the
            // first step. The coroutine raises the interval to 120 afterwards.
            OrangeGameInfo.RenewalInterval = 0;
            OrangeCoroutine.AddCoroutine(RenewTicket());
        }

        public static IEnumerator RenewTicket()
        {
            String memberNo = null, gameId = null, authToken = null, webIdentifier = null;

            // make post data. 
            string[] gameInfoStrings = OrangeGameInfo.GameInfoString.Split('&');
            Dictionary<string, string> gameInfos = new Dictionary<string, string>();
            foreach (string info in gameInfoStrings)
            {
                // Splits at the first '=', so a value may itself contain '='. For example,
                // 'P0=12=3' gives the name P0 and the value '12=3'.
                int pos = info.IndexOf('=');
                string name = info.Substring(0, pos);
                string value = info.Substring(pos + 1);
                if (name.Equals("P0")) memberNo = value;
                else if (name.Equals("P1")) gameId = value;
                else if (name.Equals("P4")) authToken = value;
                else if (name.Equals("P8")) webIdentifier = value;

                // Keeps every pair, not just the four read above, so the rebuilt string preserves
                // the other names. A repeated name makes Add throw.
                gameInfos.Add(name, value);
            }

            while (true)
            {
                // Rechecked every round, so a successful response that returns an empty
                // accessToken or webTicket ends the coroutine on the next round.
                if (string.IsNullOrEmpty(memberNo) || string.IsNullOrEmpty(gameId) || string.IsNullOrEmpty(authToken) || string.IsNullOrEmpty(webIdentifier))
                {
                    OrangeLog.Error("Failed to renew game infos. invalid parameter.");
                    yield break;
                }

                float elapsedTime = 0f;
                // Sums Time.deltaTime once per step, so the wait is in seconds of game time when
                // the coroutine is stepped once per frame. Logout is checked only here, during the
                // wait.
                while (elapsedTime < OrangeGameInfo.RenewalInterval)
                {
                    if (!OrangeGameInfo.IsLoggedIn) // break the coroutine when user log out.
                        yield break;

                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                // after the first time, set time as 2 mins.
                if (OrangeGameInfo.RenewalInterval != 120)
                    OrangeGameInfo.RenewalInterval = 120;

                WWWForm post = new WWWForm();
                post.AddField("memberno", memberNo);
                post.AddField("gameid", gameId);
                post.AddField("accesstoken", authToken);
                post.AddField("webidentifier", webIdentifier);
                StringBuilder strParam = new StringBuilder("========== update ticket ==========");
                strParam.Append("\n memberno:" + memberNo);
                strParam.Append("\n gameid:" + gameId);
                strParam.Append("\n accesstoken:" + "****");
                strParam.Append("\n webidentifier:" + "****");
                strParam.Append("\n ==============================");
                OrangeLog.Debug(strParam.ToString());

                // Polled with one yield per step until the request is done.
                WWW httpClient = new WWW(OrangeGameInfo.TicketRenewalServerAddress, post);
                while (!httpClient.isDone) yield return null;

                if (string.IsNullOrEmpty(httpClient.error) && !string.IsNullOrEmpty(httpClient.text))
                {
                    OrangeLog.Debug("ticket renewal success.");
                    // If the response lacks the accessToken or webTicket key, the dictionary
                    // lookups below throw.
                    Dictionary<String, String> result = JsonSerializer.DeserializeTicketRenewalData(httpClient.text);
                    authToken = result["accessToken"];
                    webIdentifier = result["webTicket"];

                    // Replaces the two entries in place, so the other pairs carry over into the
                    // new string.
                    gameInfos["P4"] = authToken;
                    gameInfos["P8"] = webIdentifier;

                    StringBuilder newInfos = new StringBuilder();
                    foreach (KeyValuePair<string, string> e in gameInfos)
                    {
                        if (newInfos.Length != 0) newInfos.Append("&");
                        newInfos.Append(string.Format("{0}={1}", e.Key, e.Value));
                    }

                    OrangeGameInfo.GameInfoString = newInfos.ToString();
                    OrangeGameInfo.Token = authToken;
                    // AuthTicket is rebuilt from the new token and LaunchingInfo.ClientId.
                    OrangeGameInfo.AuthTicket = OrangeGameInfo.MakeAuthTicket(authToken, LaunchingInfo.ClientId);
                    OrangeLog.Debug("game info string renewed.");
                }
                else
                {
                    // A failed round keeps the old tokens and tries again after the next
                    // 120-second wait.
                    if (!string.IsNullOrEmpty(httpClient.error))
                        OrangeLog.Info("Failed to get response of renewing game infos. error:" + httpClient.error);
                    OrangeLog.Error("Failed to renew game infos.");
                }
                // Disposed every round, whether the request succeeded or failed.
                httpClient.Dispose();
            }
        }
    }
}
