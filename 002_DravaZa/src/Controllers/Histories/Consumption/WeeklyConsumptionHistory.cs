/*
 * Wraps a weekly consumption entry from either the V2 or the V3 protocol struct, with both
 * constructors doing identical copies. The tank ID becomes int, names and units are cut at their
 * null terminator, and the consumed value is kept as a float.
 */
using Extensions;
using static PreferredCommunicationProtocol.PrefComStructuresV2;
using tsWeeklyConsumptionHistoryV3 = PreferredCommunicationProtocol.PrefComStructuresV3.tsWeeklyConsumptionHistoryEntry;

namespace DravaZa.Controllers.Histories.Consumption
{
    public class WeeklyConsumptionHistory
    {
        public int TankID { get; private set; }
        public string TankName { get; private set; }
        public DateTime? Date { get; private set; }
        public float Value { get; private set; }
        public string Units { get; private set; }

        public WeeklyConsumptionHistory(tsWeeklyConsumptionHistoryEntry weeklyConsumptionHistory)
        {
            TankID = Convert.ToInt32(weeklyConsumptionHistory.TankID);
            TankName = weeklyConsumptionHistory.TankIDString.ToNullTerminatedString();
            // The date is read from StartTime rather than from a TimeStamp field as the other
            // histories do, and it is null when those fields do not form a valid date.
            Date = HistoryTimeStamp.BuildDateTime(weeklyConsumptionHistory.StartTime);
            // The value stays a float, which keeps fractions; daily entries are converted to int
            // instead.
            Value = weeklyConsumptionHistory.Value;
            Units = weeklyConsumptionHistory.TankUnitsString.ToNullTerminatedString();
        }

        public WeeklyConsumptionHistory(tsWeeklyConsumptionHistoryV3 weeklyConsumptionHistory)
        {
            // Same mapping as the V2 constructor; the V3 struct exposes the same field names.
            TankID = Convert.ToInt32(weeklyConsumptionHistory.TankID);
            TankName = weeklyConsumptionHistory.TankIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(weeklyConsumptionHistory.StartTime);
            Value = weeklyConsumptionHistory.Value;
            Units = weeklyConsumptionHistory.TankUnitsString.ToNullTerminatedString();
        }
    }
}
