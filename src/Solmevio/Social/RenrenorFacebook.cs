/*
 * Wraps the Facebook implementation the game supplies, so that callers always get an answer
 * through their callback even when it is missing or not ready. SetFBImplementation has to run
 * first: until it does, IsAvailable is false, and Login, PostFeed, GetPlayerFbInfo and API report
 * a failure to their callback without reaching the implementation, while Logout does nothing. The
 * modules are built on demand, each handed this instance, and then reused. Callers learn when the
 * implementation becomes ready from the two trigger events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Trigger;
using Solmevio.Types;
using UnityEngine;

namespace Solmevio.Social
{
    /// <summary>
    /// Facebook front end of the framework: sign-in, the player's data, posts and Graph calls
    /// through the IFBImplementation set by the game, plus the friends, invite, object and request
    /// modules. Setting the implementation starts it, announcing OKTLIB_ON_FB_IMPL_SET and, once it
    /// is ready, OKTLIB_ON_FB_INIT.
    /// </summary>
    public class RenrenorFacebook
    {
        public const string EVENT_IMPLEMENTATION_SET = "OKTLIB_ON_FB_IMPL_SET";
        public const string EVENT_INITIALIZED = "OKTLIB_ON_FB_INIT";

        /// <summary>
        /// Login results passed to the login callback.
        /// </summary>
        public const int LOGIN_FAILED = 0;
        public const int LOGIN_SUCCESS = 1;

        /// <summary>
        /// Null until SetFBImplementation runs; each call that uses it goes through IsAvailable
        /// first, apart from OnInitialized, which only runs after it has been set.
        /// </summary>
        protected IFBImplementation m_pFBImpl;

        /// <summary>
        /// Each module is made by its getter on first request and kept for later calls.
        /// </summary>
        protected RenrenorFacebookFriendsModule m_pFriendsModule;
        protected RenrenorFacebookInviteModule m_pInviteModule;
        protected RenrenorFacebookObjectModule m_pObjectModule;
        protected RenrenorFacebookRequestModule m_pRequestModule;

        #region Implementation
        public void SetFBImplementation(IFBImplementation pImplementation)
        {
            m_pFBImpl = pImplementation;
            // The invite module reads the implementation when made, so it is made again.
            m_pInviteModule = null;

            // The set event fires before initialization is known, so its listeners cannot assume
            // the implementation is ready; they should wait for EVENT_INITIALIZED.
            RenrenorTriggerManager.TriggerEvent(EVENT_IMPLEMENTATION_SET);

            // An implementation that is already initialized skips Init, so EVENT_INITIALIZED fires
            // within this same call; otherwise it fires once Init calls back.
            if (m_pFBImpl.IsInitialized)
            {
                OnInitialized();
            }
            else
            {
                m_pFBImpl.Init(OnInitialized);
            }
        }

        public IFBImplementation GetFBImplementation()
        {
            return m_pFBImpl;
        }

        protected void OnInitialized()
        {
            // The app is activated before readiness is announced, so listeners of
            // EVENT_INITIALIZED see it already activated.
            m_pFBImpl.ActivateApp();
            RenrenorTriggerManager.TriggerEvent(EVENT_INITIALIZED);
        }
        #endregion

        #region Session
        public bool IsAvailable()
        {
            return m_pFBImpl != null && m_pFBImpl.IsInitialized;
        }

        public bool IsLogged()
        {
            // The IsAvailable check comes first, so IsLoggedIn is never read from a null
            // implementation.
            return IsAvailable() && m_pFBImpl.IsLoggedIn;
        }

        public string GetCurrentUserId()
        {
            // Gives an empty string instead of the implementation's id whenever no user is logged
            // in.
            return IsLogged() ? m_pFBImpl.UserId : string.Empty;
        }

        /// <summary>
        /// The callback gets LOGIN_SUCCESS when the user ends up logged in, else LOGIN_FAILED,
        /// with the error text if any.
        /// </summary>
        public void Login(List<string> lPermissions, Action<int, string> delOnLogin)
        {
            if (!IsAvailable())
            {
                if (delOnLogin != null)
                {
                    delOnLogin(LOGIN_FAILED, "Facebook is not initialized");
                }
                return;
            }

            // The result text is ignored and success is judged by reading IsLogged after the
            // callback, so a reply without an error while still logged out reports LOGIN_FAILED.
            m_pFBImpl.LoginWithReadPermissions(lPermissions, (sResult, sError) =>
            {
                if (delOnLogin != null)
                {
                    delOnLogin(IsLogged() ? LOGIN_SUCCESS : LOGIN_FAILED, sError);
                }
            });
        }

        public void Logout()
        {
            if (IsAvailable())
            {
                m_pFBImpl.Logout();
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// Reads a user's id, name and picture; the callback gets 1 and the user, or 0 and null.
        /// </summary>
        public void GetPlayerFbInfo(Action<int, FBUserData> delOnInfo, string sUserId)
        {
            // For user id 12345 the query is "12345?fields=id,name,picture"; the picture comes
            // back nested, and FBUserData.FromGraph reads it from picture.data.url.
            API(sUserId + "?fields=id,name,picture", RenrenorFBApiMethod.GET, (string sResult, string sError) =>
            {
                if (delOnInfo == null)
                {
                    return;
                }

                // Any error text, including the "Facebook is not initialized" one that API gives,
                // or a reply that does not decode to a JSON object, ends in 0 and null.
                Hashtable pUser = string.IsNullOrEmpty(sError) ? MiniJSON.JsonDecode(sResult) as Hashtable : null;
                if (pUser != null)
                {
                    delOnInfo(1, FBUserData.FromGraph(pUser));
                }
                else
                {
                    delOnInfo(0, null);
                }
            }, null);
        }

        /// <summary>
        /// Shares a link on the player's feed. The callback tells whether the player cancelled,
        /// and the error text if the post failed.
        /// </summary>
        public void PostFeed(string sLink, string sName, string sCaption, string sDescription, string sPicture, Action<bool, string> delOnPosted)
        {
            if (!IsLogged())
            {
                if (delOnPosted != null)
                {
                    delOnPosted(false, "Facebook is not logged in");
                }
                return;
            }

            m_pFBImpl.Feed(link: sLink, linkName: sName, linkCaption: sCaption, linkDescription: sDescription, picture: sPicture, callback: (sResult, sError) =>
            {
                if (delOnPosted != null)
                {
                    bool bCancelled = false;
                    if (string.IsNullOrEmpty(sError))
                    {
                        JsonObjectHelper pResult = new JsonObjectHelper(sResult);
                        // Only an error-free reply is parsed, and a missing "cancelled" key counts
                        // as not cancelled; on error bCancelled stays false and sError carries the
                        // reason.
                        bCancelled = pResult.GetBool("cancelled", false);
                    }
                    delOnPosted(bCancelled, sError);
                }
            });
        }

        /// <summary>
        /// When the implementation is unavailable, this text overload answers "ERROR" and the
        /// texture overload answers null, both with the same error text; otherwise both forward
        /// unchanged.
        /// </summary>
        public void API(string sQuery, RenrenorFBApiMethod eMethod, Action<string, string> delOnResult, WWWForm pForm)
        {
            if (!IsAvailable())
            {
                if (delOnResult != null)
                {
                    delOnResult("ERROR", "Facebook is not initialized");
                }
                return;
            }
            m_pFBImpl.API(sQuery, eMethod, delOnResult, pForm);
        }

        public void API(string sQuery, RenrenorFBApiMethod eMethod, Action<Texture2D, string> delOnResult, WWWForm pForm)
        {
            if (!IsAvailable())
            {
                if (delOnResult != null)
                {
                    delOnResult(null, "Facebook is not initialized");
                }
                return;
            }
            m_pFBImpl.API(sQuery, eMethod, delOnResult, pForm);
        }
        #endregion

        #region Modules
        public RenrenorFacebookFriendsModule GetFriendsModule()
        {
            if (m_pFriendsModule == null)
            {
                m_pFriendsModule = new RenrenorFacebookFriendsModule(this);
            }
            return m_pFriendsModule;
        }

        /// <summary>
        /// SetFBImplementation clears this field, so the next call here builds a module against the
        /// new implementation, while the other three modules keep the instance made first.
        /// </summary>
        public RenrenorFacebookInviteModule GetInviteModule()
        {
            if (m_pInviteModule == null)
            {
                m_pInviteModule = new RenrenorFacebookInviteModule(this);
            }
            return m_pInviteModule;
        }

        public RenrenorFacebookObjectModule GetObjectModule()
        {
            if (m_pObjectModule == null)
            {
                m_pObjectModule = new RenrenorFacebookObjectModule(this);
            }
            return m_pObjectModule;
        }

        public RenrenorFacebookRequestModule GetRequestModule()
        {
            if (m_pRequestModule == null)
            {
                m_pRequestModule = new RenrenorFacebookRequestModule(this);
            }
            return m_pRequestModule;
        }
        #endregion
    }
}
