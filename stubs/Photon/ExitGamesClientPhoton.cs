// Stand-in for the ExitGames.Client.Photon library, which is not served here: only the members the viewer calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    /// <summary>Event content: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }

    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>
    /// The peer's type registry. Content crosses the relay as it would cross the wire: registered
    /// types travel as their serialized bytes and every receiver deserializes its own copy.
    /// </summary>
    public class PhotonPeer
    {
        private class CustomType
        {
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        /// <summary>A registered object in transit.</summary>
        private class SerializedObject
        {
            public CustomType Type;
            public byte[] Bytes;
        }

        private static readonly Dictionary<Type, CustomType> CustomTypes = new Dictionary<Type, CustomType>();

        /// <summary>False when the type or the code is taken already.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod deserializeMethod)
        {
            lock (CustomTypes)
            {
                if (CustomTypes.ContainsKey(customType) || CustomTypes.Values.Any(t => t.Code == code))
                    return false;
                CustomTypes.Add(customType, new CustomType { Code = code, Serialize = serializeMethod, Deserialize = deserializeMethod });
                return true;
            }
        }

        /// <summary>Strings, primitives, hashtables of them and registered types can be sent; anything else cannot.</summary>
        internal static object Serialize(object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive)
                return value;
            Hashtable table = value as Hashtable;
            if (table != null)
            {
                Hashtable copy = new Hashtable();
                foreach (KeyValuePair<object, object> entry in table)
                    copy.Add(Serialize(entry.Key), Serialize(entry.Value));
                return copy;
            }
            CustomType customType;
            lock (CustomTypes)
            {
                if (!CustomTypes.TryGetValue(value.GetType(), out customType))
                    throw new ArgumentException("Cannot serialize an unregistered type: " + value.GetType());
            }
            return new SerializedObject { Type = customType, Bytes = customType.Serialize(value) };
        }

        internal static object Deserialize(object value)
        {
            Hashtable table = value as Hashtable;
            if (table != null)
            {
                Hashtable copy = new Hashtable();
                foreach (KeyValuePair<object, object> entry in table)
                    copy.Add(Deserialize(entry.Key), Deserialize(entry.Value));
                return copy;
            }
            SerializedObject serialized = value as SerializedObject;
            return serialized != null ? serialized.Type.Deserialize(serialized.Bytes) : value;
        }
    }

    public class EventData
    {
        public byte Code { get; internal set; }

        /// <summary>Actor number of the player who raised the event.</summary>
        public int Sender { get; internal set; }

        public object CustomData { get; internal set; }
    }

    public enum StatusCode
    {
        Connect,
        Disconnect
    }

    /// <summary>The relay delivers everything, in order, whatever the mode.</summary>
    public enum DeliveryMode
    {
        Unreliable,
        Reliable,
        UnreliableUnsequenced
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { DeliveryMode = DeliveryMode.Reliable };

        public DeliveryMode DeliveryMode;
    }

    public class SupportClass
    {
        public static class ThreadSafeRandom
        {
            private static readonly Random Random = new Random();

            public static int Next()
            {
                lock (Random)
                {
                    return Random.Next();
                }
            }
        }

        /// <summary>"{key=value, key=value}".</summary>
        public static string DictionaryToString(IDictionary dictionary)
        {
            if (dictionary == null)
                return "null";
            List<string> entries = new List<string>();
            foreach (DictionaryEntry entry in dictionary)
                entries.Add(entry.Key + "=" + entry.Value);
            return "{" + string.Join(", ", entries) + "}";
        }
    }
}
