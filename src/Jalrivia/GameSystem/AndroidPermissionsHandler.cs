/*
 * Requests Android's external storage write permission and reports the result through an
 * Action<bool>. InitializeRequest answers true at once when the permission is already held.
 * Otherwise it wraps the action in a PermisssionRequestCallback, whose grant and deny overrides
 * later pass true or false to it.
 */
using System;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class AndroidPermissionsHandler
    {
        public const string STORAGE_PERMISSION = "android.permission.WRITE_EXTERNAL_STORAGE";

        public AndroidPermissionsHandler()
        {
        }

        public static void InitializeRequest(Action<bool> OnSuccess)
        {
            // On this path OnSuccess runs synchronously and no request is made.
            if (IsPermissionGranted)
            {
                OnSuccess(true);
                return;
            }

            // The wrapper holds the caller's action until the request resolves.
            PermisssionRequestCallback callback = new PermisssionRequestCallback(OnSuccess);

            string[] permissions = new string[] { STORAGE_PERMISSION };
            AndroidPermissionsManager.RequestPermission(permissions, callback);
        }

        public static bool IsPermissionGranted
        {
            get
            {
                return AndroidPermissionsManager.IsPermissionGranted(STORAGE_PERMISSION);
            }
        }
    }

    public class PermisssionRequestCallback : AndroidPermissionCallback
    {
        public Action<bool> Callback;

        public PermisssionRequestCallback(Action<bool> callback)
        {
            this.Callback = callback;
        }

        /// <summary>
        /// The action runs before the base implementation.
        /// </summary>
        public override void OnPermissionGranted(string permissionName)
        {
            D.Log("AndroidPermissionsHandler, Permission {0} granted: ", permissionName);
            Callback(true);
            base.OnPermissionGranted(permissionName);
        }

        /// <summary>
        /// A denial is logged as an error and reported as false.
        /// </summary>
        public override void OnPermissionDenied(string permissionName)
        {
            D.Error("AndroidPermissionsHandler, Permission {0} Denied: ", permissionName);
            Callback(false);
            base.OnPermissionDenied(permissionName);
        }
    }
}
