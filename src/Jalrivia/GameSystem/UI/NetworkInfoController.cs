/*
 * Shows a network-activity indicator while requests run, by counting start and end notifications
 * received through Messenger. Awake creates the model and finds the view before Initialize runs,
 * because Initialize creates the nonblockable set, gives the model to the view and subscribes.
 * OnDestroy unsubscribes. Messages registered as nonblockable are counted separately, but either
 * count keeps the indicator visible, and the object hides again only when both counts reach zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Jalrivia.GameSystem.Definitions;

using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Definitions;
using Jalrivia.Shared.Extensions;

using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.EventSystem;

namespace Jalrivia.GameSystem.UI
{
    using Model;

    public class NetworkInfoController : BaseController
    {
        public NetworkInfoController()
        {
        }

        // Properties
        //--------------------------------------------------
        public NetworkInfoView View { get; private set; }
        public NetworkInfoModel Model { get; private set; }

        // MonoBehaviour
        //--------------------------------------------------
        void Awake()
        {
            Model = new NetworkInfoModel();
            View = GetComponent<NetworkInfoView>();
            Initialize();
            // Starts hidden; the next request-start notification reactivates it.
            gameObject.SetActiveSafe(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener<string>(NotificationService.RequestStartString, NetworkCommunicationStarted);
            Messenger.RemoveListener<string>(NotificationService.RequestEndString, NetworkCommunicationComplete);
        }

        // BaseController
        //--------------------------------------------------
        public override void Initialize()
        {
            base.Initialize();

            // Setup Model
            Model.NonblockableRequests = new HashSet<string>();

            View.Initialize(Model);

            Messenger.AddListener<string>(NotificationService.RequestStartString, NetworkCommunicationStarted);
            Messenger.AddListener<string>(NotificationService.RequestEndString, NetworkCommunicationComplete);
        }

        /// <summary>
        /// Matching is by the exact message string carried by the start and end notifications.
        /// </summary>
        public void RegisterNonblockableRequest(string message)
        {
            if (Model.NonblockableRequests.Contains(message) == false)
            {
                Model.NonblockableRequests.Add(message);
            }
        }

        bool IsNonBlockable(string message)
        {
            return Model.NonblockableRequests.Contains(message);
        }

        void NetworkCommunicationStarted(string message)
        {
            gameObject.SetActiveSafe(true);

            if (IsNonBlockable(message))
            {
                Model.NumNonblockableRequests++;
            }
            else
            {
                Model.NumActiveRequests++;
            }

            // The latest started message is shown and replaces any earlier one.
            View.NetworkMessage.text = message;
            View.CommunicationStatusChanged(true);
        }

        void NetworkCommunicationComplete(string message)
        {
            if (IsNonBlockable(message))
            {
                Model.NumNonblockableRequests--;
            }
            else
            {
                Model.NumActiveRequests--;
            }

            // Hack to get around requests sent before the controller even calls 'NetworkCommunicationStarted'
            if (Model.NumActiveRequests <= 0)
            {
                // An end without a matching start would leave -1. The next real start would then
                // only bring the count to 0, and any completion could hide the indicator while
                // that request still runs.
                Model.NumActiveRequests = 0;
            }
            // Hack to get around requests sent before the controller even calls 'NetworkCommunicationStarted'
            if (Model.NumNonblockableRequests <= 0)
            {
                Model.NumNonblockableRequests = 0;
            }

            // Both counts must be zero; a running nonblockable request on its own keeps the
            // indicator up.
            if ((Model.NumActiveRequests <= 0) && (Model.NumNonblockableRequests <= 0))
            {
                View.CommunicationStatusChanged(false);
                gameObject.SetActiveSafe(false);
            }
        }
    }
}
