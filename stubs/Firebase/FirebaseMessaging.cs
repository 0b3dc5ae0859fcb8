// Stand-in of Firebase Cloud Messaging (a push service): the token is made here and messages are handed in by Deliver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    public class FirebaseNotification { }

    public class FirebaseMessage
    {
        public string From = "";
        public IDictionary<string, string> Data = new Dictionary<string, string>();
        public FirebaseNotification Notification;
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; internal set; }
    }

    public static class FirebaseMessaging
    {
        private static EventHandler<TokenReceivedEventArgs> tokenHandlers;
        private static bool tokenSent;

        static FirebaseMessaging()
        {
            Engine.Resetting += () => { tokenHandlers = null; MessageReceived = null; tokenSent = false; };
        }

        /// <summary>The first subscriber gets a newly made token on the next frame.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenHandlers += value;
                if (tokenSent) return;
                tokenSent = true;
                Engine.later.Add(() => tokenHandlers?.Invoke(null, new TokenReceivedEventArgs { Token = Guid.NewGuid().ToString("N") }));
            }
            remove { tokenHandlers -= value; }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Stand-in API: a message arrives from the messaging service.</summary>
        public static void Deliver(FirebaseMessage message)
        {
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = message });
        }
    }
}
