using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Commands.Net;
using DG.VO;
using Zenrorel.Core;

namespace DG.Authentication
{
    /// <summary>
    /// Signs the player in and out of the external platforms (Google Play Games, Facebook)
    /// and links those accounts with the player's GameSparks account.
    /// </summary>
    public class ExternalAuthentication : Singleton<ExternalAuthentication>
    {
        // Delegate fields rather than events: their users test them for null from outside
        public EventHandler<ExternalAuthenticationEventArgs> Authenticated;
        public EventHandler<ExternalAuthenticationEventArgs> AuthenticationFailed;
        public EventHandler<ExternalAuthenticationEventArgs> Disconnected;

        // Player id on each platform signed in
        private Dictionary<ExternalPlatform, string> externalIds = new Dictionary<ExternalPlatform, string>();

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Signs in to the platform; Authenticated or AuthenticationFailed tells the result.
        /// </summary>
        public void Authenticate(ExternalPlatform platform)
        {
            switch (platform)
            {
                case ExternalPlatform.GooglePlayGameServices:
                    GooglePlayConnection.Connect(signedIn => OnSignIn(platform, signedIn ? GooglePlayConnection.PlayerId : null));
                    break;

                case ExternalPlatform.Facebook:
                    FacebookLogin.Login(signedIn => OnSignIn(platform, signedIn ? FacebookLogin.UserId : null));
                    break;
            }
        }

        /// <summary>
        /// Signs out of the platform and raises Disconnected.
        /// </summary>
        public void Disconnect(ExternalPlatform platform)
        {
            switch (platform)
            {
                case ExternalPlatform.GooglePlayGameServices:
                    GooglePlayConnection.Disconnect();
                    break;

                case ExternalPlatform.Facebook:
                    FacebookLogin.Logout();
                    break;
            }

            externalIds.Remove(platform);
            Raise(Disconnected, platform);
        }

        public bool IsAuthenticated(ExternalPlatform platform)
        {
            return externalIds.ContainsKey(platform);
        }

        public List<ExternalPlatformVO> GetExternalAuthenticatedPlatforms()
        {
            List<ExternalPlatformVO> platforms = new List<ExternalPlatformVO>();

            foreach (KeyValuePair<ExternalPlatform, string> externalId in externalIds)
            {
                ExternalPlatformVO vo = new ExternalPlatformVO();
                vo.Id = externalId.Value;
                vo.Platform = externalId.Key;
                platforms.Add(vo);
            }

            return platforms;
        }

        /// <summary>
        /// Links the platform account signed in with the player's account on the server; nothing when not signed in.
        /// </summary>
        public void LinkWithGameSparks(ExternalPlatform platform, ExternalPlatformAction action)
        {
            if (!IsAuthenticated(platform))
            {
                return;
            }

            new ExternalAuthenticationCommand(platform, externalIds[platform], GetExternalData(platform), action).Execute();
        }

        public void UnlinkWithGameSparks(ExternalPlatform platform)
        {
            new DisconnectExternalAuthenticationCommand(platform).Execute();
        }

        /// <summary>
        /// Shows the platform's invite dialog and sends the invited friends to the server.
        /// </summary>
        public void ShowInviteDialog(ExternalPlatform platform)
        {
            if (platform != ExternalPlatform.Facebook || !IsAuthenticated(platform))
            {
                return;
            }

            FacebookLogin.ShowInviteDialog(friendsIds =>
            {
                if (friendsIds.Length > 0)
                {
                    new InviteFriendsCommand(platform, externalIds[platform], GetExternalData(platform), friendsIds).Execute();
                }
            });
        }

        /// <summary>
        /// Reports an achievement's progress (0 to 100) to the platform signed in.
        /// </summary>
        public void UnlockAchievement(ExternalPlatform platform, float percent, string achievementId)
        {
            if (platform != ExternalPlatform.GooglePlayGameServices || !IsAuthenticated(platform))
            {
                return;
            }

            GooglePlayConnection.ReportAchievement(achievementId, percent);
        }

        private void OnSignIn(ExternalPlatform platform, string externalId)
        {
            if (externalId == null)
            {
                externalIds.Remove(platform);
                Raise(AuthenticationFailed, platform);
            }
            else
            {
                externalIds[platform] = externalId;
                Raise(Authenticated, platform);
            }
        }

        private IDictionary<string, object> GetExternalData(ExternalPlatform platform)
        {
            IDictionary<string, object> externalData = new Dictionary<string, object>();

            if (platform == ExternalPlatform.Facebook)
            {
                externalData.Add("AccessToken", FacebookLogin.AccessToken);
            }

            return externalData;
        }

        private void Raise(EventHandler<ExternalAuthenticationEventArgs> handler, ExternalPlatform platform)
        {
            if (handler != null)
            {
                handler(this, new ExternalAuthenticationEventArgs(platform));
            }
        }
    }
}
