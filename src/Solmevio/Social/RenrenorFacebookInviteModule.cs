using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Types;


namespace Solmevio.Social{
    /// <summary>
    /// Module responsible for Invites.
    /// </summary>
    public class RenrenorFacebookInviteModule
    {

        #region STRUCT
        /// <summary>
        /// Both flags start false in the constructor until Setup is called.
        /// </summary>
        public struct ModuleConfig{
            public bool RewardableInvitesEnabled;
            public bool UseLocalSave;

            public ModuleConfig(bool bRewardEnabled, bool bUseLocalSave){
                this.RewardableInvitesEnabled = bRewardEnabled;
                this.UseLocalSave = bUseLocalSave;
            }
        }
        #endregion

        #region MEMBERS
        protected IFBImplementation m_pFBImpl;
        protected RenrenorFacebook m_pRenrenorFacebook;
        protected ModuleConfig m_Config;

        /// <summary>
        /// Only one pending caller callback is held; a second Invite before the first result
        /// replaces it.
        /// </summary>
        private Action<string, string[]> m_delOnSendObject;
        #endregion




        #region CALLBACK
        /// <summary>
        /// Raises the invite event.
        /// </summary>
        /// <param name="sRequestId">S request identifier.</param>
        /// <param name="vFbIds">V facebook identifiers.</param>
        public void OnInvite(string sRequestId, string[] vFbIds){
            // The callback runs once and is then cleared, so a later result with no new callback
            // reports to nobody.
            if(m_delOnSendObject != null){
                m_delOnSendObject(sRequestId, vFbIds);
                m_delOnSendObject = null;
            }

            if(m_Config.RewardableInvitesEnabled){
            }
        }
        #endregion

        #region BEHAVIOUR
        /// <summary>
        /// Invite the specified sMessage, sObjectId, vFacebookIds and delOnSendObject.
        /// </summary>
        /// <param name="sMessage">S message.</param>
        /// <param name="sObjectId">S object identifier.</param>
        /// <param name="vFacebookIds">V facebook identifiers.</param>
        /// <param name="delOnSendObject">Del on send object.</param>
        public void Invite(string sMessage, string sObjectId, string[] vFacebookIds, Action<string, string[]> delOnSendObject = null){
            // Passing null keeps any callback still pending from an earlier Invite rather than
            // clearing it.
            if(delOnSendObject != null){
                this.m_delOnSendObject = delOnSendObject;
            }
            // The result comes back through OnInvite, which forwards it to the stored callback.
            this.m_pRenrenorFacebook.GetRequestModule().SendRequest(RenrenorFBRequestType.Invite, sMessage, sObjectId, vFacebookIds, this.OnInvite);
        }

        /// <summary>
        /// Invite the specified lFilters, sMessage, sObjectId and delOnSendObject.
        /// </summary>
        /// <param name="lFilters">L filters.</param>
        /// <param name="sMessage">S message.</param>
        /// <param name="sObjectId">S object identifier.</param>
        /// <param name="delOnSendObject">Del on send object.</param>
        public void Invite(string sMessage, string sObjectId, List<object> lFilters, Action<string, string[]> delOnSendObject = null){
            // Same as the id-list overload, but the recipients come from friend-list filters
            // instead of chosen ids.
            if(delOnSendObject != null){
                this.m_delOnSendObject = delOnSendObject;
            }
            this.m_pRenrenorFacebook.GetRequestModule().SendRequest(RenrenorFBRequestType.Invite, sMessage, sObjectId, lFilters, this.OnInvite);
        }
        #endregion    





        #region INITIALIZATION
        /// <summary>
        /// Initializes a new instance of the <see cref="RenrenorFacebookInviteModule"/> class.
        /// </summary>
        /// <param name="pRenrenorFacebook">P facebook wrapper.</param>
        public RenrenorFacebookInviteModule(RenrenorFacebook pRenrenorFacebook){
            this.m_pRenrenorFacebook = pRenrenorFacebook;
            // The implementation is read once here, so it must be ready when the module is built.
            this.m_pFBImpl = pRenrenorFacebook.GetFBImplementation();

            this.m_Config = new ModuleConfig(false, false);
        }

        /// <summary>
        /// Setup the specified bRewardableInvitesEnabled and bUseLocalSave.
        /// </summary>
        /// <param name="bRewardableInvitesEnabled">If set to <c>true</c> b rewardable invites enabled.</param>
        /// <param name="bUseLocalSave">If set to <c>true</c> b use local save.</param>
        public void Setup(bool bRewardableInvitesEnabled, bool bUseLocalSave){
            this.m_Config.RewardableInvitesEnabled = bRewardableInvitesEnabled;
            this.m_Config.UseLocalSave = bUseLocalSave;
        }
        #endregion
    }
}
