/*
 * Runs a check, explain and request cycle for one Android permission named by a subclass through
 * PermissionToRequest. CheckPermissionGranted asks AndroidBuddy for the status: already granted
 * raises OnPermissionGrantedEvent, a requestable or rationale status loads a popup, and any other
 * status does nothing. When the popup unloads with a dismiss code other than 1, the permission is
 * requested or, after a never-ask-again denial, OpenSettingsEvent is raised. A denial reopens the
 * popup, so the cycle repeats until the permission is granted, the popup is dismissed with code 1,
 * or the component is destroyed.
 */
using Cars.Microphone;
using Cars.Utils;
using Cars.Loading;
using Cars.ModulePresentation.SceneModules;
using Cars.Configuration;
using UnityEngine;
using System.Collections.Generic;
using System;
using Signalphire;
using Signalphire.AndroidBuddyPermissions;
using Common;

namespace Permissions
{
	public class RequestPermissionBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Keys given to ContinueLocKey: the first once the user chose never to ask again, when
        /// continuing raises OpenSettingsEvent, the second otherwise.
        /// </summary>
        const string OPEN_SETTINGS_LOC_KEY = "connect_open_settings";
        const string OK_LOC_KEY = "gen_ok";

        [SerializeField]
        protected OnAppResumeBehaviour _backgroundedMonitor;
        [SerializeField]
        protected PopupGeneralSceneModuleFactoryBehaviour _genPopupModuleFactory;
        [SerializeField]
        private string _headerLocKey;
        [SerializeField]
        protected string _messageLocKey;

        /// <summary>
        /// Unset until a subclass calls PermissionToRequest; it must be set before any check or
        /// request.
        /// </summary>
        protected string _permission;
        /// <summary>
        /// True from loading a popup until it unloads; stops a null-permission callback from
        /// loading a second popup.
        /// </summary>
        private bool _popupLoaded;
        /// <summary>
        /// Code from the most recent dismissal, read when the popup unloads.
        /// </summary>
        private int _dismissCode;
        protected bool _neverAskAgain;

        public UnityEngine.Events.UnityEvent OnPermissionGrantedEvent;
        public UnityEngine.Events.UnityEvent OpenSettingsEvent;

        void Awake()
        {
            Debug.Log(this.gameObject.name + " | PERMISSION AWAKE");
            // Subscribed in Awake, before any subclass Start, so a subclass can remove it again
            // there.
            _backgroundedMonitor.Reported += BackgroundedMonitor_Reported;
        }

        protected void PermissionToRequest(string permission)
        {
            _permission = permission;
        }

        protected void BackgroundedMonitor_Reported(object sender, System.EventArgs e)
        {
            Debug.Log(this.gameObject.name + " | BACKGROUND MONITOR REPORTED");
            CheckPermissionGranted();
        }

        protected virtual void CheckPermissionGranted()
        {
            Debug.Log(this.gameObject.name + " | CHECK PERMISSION GRANTED");
            StatusResponse response = AndroidBuddy.Instance.GetAndroidPermissionStatus(_permission);
            switch (response)
            {
                case StatusResponse.PERMISSION_RESPONSE_ALREADY_GRANTED:
                    HandlePermissionGranted();
                    break;
                case StatusResponse.PERMISSION_RESPONSE_CAN_REQUEST:
                    ShowPermissionPopup();
                    break;
                case StatusResponse.PERMISSION_RESPONSE_PROVIDE_RATIONALE:
                    ShowPermissionPopup();
                    break;
            }
        }

        protected virtual void ShowPermissionPopup(bool cancelButtonActive = false, bool closeButtonActive = false)
        {
            Debug.Log(this.gameObject.name + " | SHOW PERMISSION POPUP");
            // The unloaded handler removes itself when it runs.
            _genPopupModuleFactory.SceneModuleUnloaded += HandleSceneModuleUnloaded;
            _genPopupModuleFactory.SceneModuleDismissed += HandleSceneModuleDismissed;
            _genPopupModuleFactory.HeaderLocKey = _headerLocKey;
            _genPopupModuleFactory.MessageLocKey = _messageLocKey;
            _genPopupModuleFactory.ContinueButtonActive = true;
            // Example: after a denial with never-ask-again set, the button gets the open-settings
            // key and continuing raises OpenSettingsEvent instead of requesting again.
            _genPopupModuleFactory.ContinueLocKey = _neverAskAgain ? OPEN_SETTINGS_LOC_KEY : OK_LOC_KEY;
            _genPopupModuleFactory.CancelButtonActive = cancelButtonActive;
            _genPopupModuleFactory.CloseButtonActive = closeButtonActive;
            _genPopupModuleFactory.Load();
            _popupLoaded = true;
        }

        private void HandleSceneModuleDismissed(object sedner, Cars.Utils.IntEventArgs e)
        {
            _dismissCode = e.Int;
        }

        private void HandleSceneModuleUnloaded(object sender, System.EventArgs e)
        {
            Debug.Log(this.gameObject.name + " | HANDLE SCENE UNLOADED");
            _genPopupModuleFactory.SceneModuleUnloaded -= HandleSceneModuleUnloaded;
            _popupLoaded = false;
            // A code of 1 ends the cycle here, with no request and no settings screen; any other
            // code continues it.
            if (_dismissCode != 1)
            {
                if (_neverAskAgain)
                {
                    OpenSettingsEvent.Invoke();
                }
                else
                {
                    GetPermission();
                }
            }
        }

        protected virtual void GetPermission()
        {
            Debug.Log(this.gameObject.name + " | GET PERMISSION");
            // Removing before adding keeps a single subscription per handler however many requests
            // are made.
            AndroidBuddy.OnAndroidPermissionCallback -= HandlePermissionsCallback;
            AndroidBuddy.OnAndroidPermissionCallback += HandlePermissionsCallback;
            AndroidBuddy.OnNullPermission -= HandleNullPermissionCallback;
            AndroidBuddy.OnNullPermission += HandleNullPermissionCallback;
            AndroidBuddy.Instance.RequestAndroidPermissions(new string[] { _permission });
        }

        void HandleNullPermissionCallback()
        {
            Debug.Log(this.gameObject.name + " | HANDLE NULL PERMISSION CALLBACK");
            if (!_popupLoaded)
            {
                ShowPermissionPopup();
            }
        }

        void HandlePermissionsCallback(List<AndroidPermissionRequestResult> requestResult)
        {
            Debug.Log(this.gameObject.name + " | HANDLE PERMISSION CALLBACK");
            if (requestResult != null)
            {
                foreach (var result in requestResult)
                {
                    // Only results for this component's permission count; 0 is treated as granted,
                    // -1 as denied, and any other status is ignored.
                    if (result.Permission == _permission && result.RawStatus == 0)
                    {
                        Debug.Log(this.gameObject.name + " | PERMISSION_GRANTED");
                        HandlePermissionGranted();
                    }
                    else if (result.Permission == _permission && result.RawStatus == -1)
                    {
                        Debug.Log(this.gameObject.name + " | PERMISSION_DENIED");
                        HandlePermissionDenied(result.NeverAskAgain);
                    }
                }
            }
            else
            {
                // A null result list is treated as a denial without never-ask-again, which reopens
                // the popup with the default continue key.
                Debug.Log(this.gameObject.name + " | HANDLE REQUESTRESULT NULL");
                HandlePermissionDenied(false);
            }
        }

        protected virtual void HandlePermissionGranted()
        {
            Debug.Log(this.gameObject.name + " | GRANTED");
            OnPermissionGrantedEvent.Invoke();
        }

        /// <summary>
        /// The flag is stored before the popup loads because the popup picks its continue key from
        /// it.
        /// </summary>
        protected virtual void HandlePermissionDenied(bool neverAskAgain)
        {
            Debug.Log(this.gameObject.name + " | DENIED");
            _neverAskAgain = neverAskAgain;
            ShowPermissionPopup();
        }

        /// <summary>
        /// Called from OnDestroy and by subclasses once granted, so later resumes and permission
        /// callbacks no longer rerun the flow.
        /// </summary>
        protected virtual void Unsubscribe()
        {
            _backgroundedMonitor.Reported -= BackgroundedMonitor_Reported;
            _genPopupModuleFactory.SceneModuleUnloaded -= HandleSceneModuleUnloaded;
            AndroidBuddy.OnAndroidPermissionCallback -= HandlePermissionsCallback;
            AndroidBuddy.OnNullPermission -= HandleNullPermissionCallback;
        }

        void OnDestroy()
        {
            Debug.Log(this.gameObject.name + " | PERMISSION ON DESTROY");
            Unsubscribe();
        }
    }
}
