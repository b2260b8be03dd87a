/*
 * Keeps server-reported environment details and cycle records, plus a UTC clock that keeps running
 * locally between server updates by using Unity's real time since startup.
 */
using UnityEngine;
using DG.VO;

namespace DG.Model
{
    public class ServerModel : BaseModel
    {
        private int utcTime;
        private double realTimeFromUTCSet;

        public ServerModel()
        {
        }

        public string Type { get; set; }
        public string Environment { get; set; }
        public int UTCTime
        {
            // Adds the whole seconds elapsed since the last set, truncated by the cast: set to
            // 1000 at realtime 5.0 and read at 12.7, it returns 1007.
            get { return utcTime + (int)(Time.realtimeSinceStartup - realTimeFromUTCSet); }
            set
            {
                realTimeFromUTCSet = Time.realtimeSinceStartup;
                utcTime = value;
            }
        }
        public bool IsCycle { get; set; }
        public bool IsCycleInitialized { get; set; }
        public ServerCycleVO Cycle { get; set; }
        public ServerCycleVO LastCycle { get; set; }
        public override void InitModel()
        {
        }
        public override void ResetModel()
        {
        }
    }
}
