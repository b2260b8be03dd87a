/*
 * Holds a stream id, a length and a data string in one dictionary keyed by the property names.
 * ToDictionary returns that live dictionary, so later property changes show in it.
 */
using System.Collections.Generic;

namespace Zenrorel.Commands
{
    public class CommandStreamPacket
    {
        IDictionary<string, object> packet;


        public CommandStreamPacket()
        {
            // Setting all three defaults here puts each key in place before any getter reads it.
            packet = new Dictionary<string, object>();
            this.StreamId = string.Empty;
            this.StreamLength = 0;
            this.Data = string.Empty;

        }

        public string StreamId
        {
            get { return packet["StreamId"] as string; }
            set 
            {
                if (packet.ContainsKey("StreamId"))
                    packet["StreamId"] = value;
                else
                    packet.Add("StreamId", value);
            }
        }

        public int StreamLength
        {
            // Unboxes directly, so a value of any other type placed under this key through
            // ToDictionary makes the getter throw.
            get { return (int)packet["StreamLength"]; }
            set
            {
                if (packet.ContainsKey("StreamLength"))
                    packet["StreamLength"] = value;
                else
                    packet.Add("StreamLength", value);
            }
        }

        public string Data
        {
            get { return packet["Data"] as string; }
            set
            {
                if (packet.ContainsKey("Data"))
                    packet["Data"] = value;
                else
                    packet.Add("Data", value);
            }
        }

        public IDictionary<string, object> ToDictionary()
        {
            return packet;
        }
    }
}
