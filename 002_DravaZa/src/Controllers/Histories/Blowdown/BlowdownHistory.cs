/*
 * Copies a V3 blowdown history entry into an integer ID, a name cut from its null-terminated
 * buffer, and a timestamp that is null when HistoryTimeStamp cannot parse it.
 */
using Extensions;
using static PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Controllers.Histories.Blowdown
{
    public class BlowdownHistory
    {
        public int ID { get; private set; }
        public string BlowdownName { get; private set; }
        public DateTime? Date { get; private set; }

        public BlowdownHistory(tsBlowdownHistoryEntry blowdownHistory)
        {
            ID = Convert.ToInt32(blowdownHistory.BlowdownID);
            BlowdownName = blowdownHistory.BlowdownIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(blowdownHistory.TimeStamp);
        }
    }
}
