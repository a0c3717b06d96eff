using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DarkTonic.MasterAudio {
    public interface ICustomEventReceiver {
        void CheckForIllegalCustomEvents();
        /// <summary>
        /// params are passed in to MasterAudio.FireCustomEvent
        /// </summary>
        /// <param name="customEventName">Custom event name.</param>
        /// <param name="originPoint">Origin point.</param>
        void ReceiveEvent(string customEventName, Vector3 originPoint);
        bool SubscribesToEvent(string customEventName);
        void RegisterReceiver();
        void UnregisterReceiver();
        IList<AudioEventGroup> GetAllEvents();
    }
}
