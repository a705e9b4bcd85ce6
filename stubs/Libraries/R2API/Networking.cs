// Stand-in for R2API.Networking (NetworkingAPI, messages, Send): messages go through NetworkWriter/NetworkReader and are delivered on this one machine. Not R2API's code.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;

namespace R2API.Networking
{
    public enum NetworkDestination
    {
        Clients = 1,
        Server = 2
    }

    public static partial class NetworkingAPI
    {
        private static readonly List<Type> messageTypes = new List<Type>();

        /// <summary>Makes the message type sendable; its code on the wire is its registration index.</summary>
        public static void RegisterMessageType<TMessage>() where TMessage : INetMessage, new()
        {
            if (!messageTypes.Contains(typeof(TMessage))) messageTypes.Add(typeof(TMessage));
        }

        internal static int CodeOf(Type type) => messageTypes.IndexOf(type);

        internal static Type TypeOf(int code) => code >= 0 && code < messageTypes.Count ? messageTypes[code] : null;
    }
}

namespace R2API.Networking.Interfaces
{
    public partial interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public partial interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }

    public static partial class NetMessageExtensions
    {
        /// <summary>
        /// Writes the type code and the message, reads them back into a new message of that type and
        /// runs its OnReceived. This machine is server and client at once, so either destination
        /// delivers here once; a message to the Server is received as the server even when the
        /// host plays a client (NetworkServer.active false) to send it. Unregistered types are dropped with an error line.
        /// </summary>
        public static void Send(this INetMessage message, NetworkDestination destination)
        {
            int code = NetworkingAPI.CodeOf(message.GetType());
            if (code < 0)
            {
                Console.WriteLine("[Error: NetworkingAPI] message type not registered: " + message.GetType().FullName);
                return;
            }
            var writer = new NetworkWriter();
            writer.Write(code);
            message.Serialize(writer);

            var reader = new NetworkReader(writer.ToArray());
            Type type = NetworkingAPI.TypeOf(reader.ReadInt32());
            var received = (INetMessage)Activator.CreateInstance(type);
            received.Deserialize(reader);
            // A client's message to the server is received on the host's side.
            bool wasServer = NetworkServer.active;
            if (destination == NetworkDestination.Server) NetworkServer.active = true;
            try { received.OnReceived(); }
            finally { NetworkServer.active = wasServer; }
        }
    }
}
