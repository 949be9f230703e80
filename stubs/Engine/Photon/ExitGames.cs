// Stand-in for Photon's ExitGames.Client.Photon types (Hashtable, EventData, SendOptions).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(IDictionary<object, object> d) : base(d) { }

        public new object this[object key]
        {
            get { return TryGetValue(key, out var v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public class EventData
    {
        public byte Code;
        public object CustomData;
    }

    public struct SendOptions
    {
        /// <summary>
        /// An empty value in this stub; in Photon, SendReliable sets Reliability to true.
        /// </summary>
        public static readonly SendOptions SendReliable = new SendOptions();
    }
}
