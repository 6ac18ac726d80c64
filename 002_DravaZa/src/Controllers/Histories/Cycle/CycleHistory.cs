/*
 * Builds a cycle history record from a V3 entry: the zone, cycle number and cycle length in
 * seconds become int, and the numeric result code becomes text through the configuration's
 * "teZoneStatus" enumeration.
 */
using Extensions;
using DravaZa.Controllers.Configurations;
using static PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Controllers.Histories.Cycle
{
    public class CycleHistory
    {
        public int Zone { get; private set; }
        public string CycleResultMessage { get; private set; }
        public int CycleNumber { get; private set; }
        public int CycleSeconds { get; private set; }
        public DateTime? Date { get; private set; }

        public CycleHistory(Configuration configuration, tsCycleHistoryEntry cycleHistory)
        {
            Zone = Convert.ToInt32(cycleHistory.ZoneNumber);
            // The code is a zero-based position read with ElementAt, so a code at or beyond the
            // enumeration's count throws ArgumentOutOfRangeException.
            CycleResultMessage = configuration.EnumerationsByID.GetValue("teZoneStatus").ElementAt(cycleHistory.CycleResultMessageCode).Value;
            CycleNumber = Convert.ToInt32(cycleHistory.CycleNumber);
            CycleSeconds = Convert.ToInt32(cycleHistory.CycleLengthSeconds);
            Date = HistoryTimeStamp.BuildDateTime(cycleHistory.TimeStamp);
        }
    }
}
