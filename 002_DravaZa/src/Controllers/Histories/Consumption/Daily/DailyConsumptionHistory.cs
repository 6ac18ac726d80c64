/*
 * Wraps a daily consumption entry from either the V2 or the V3 protocol struct, and both
 * constructors copy the same field names in the same way. The tank ID and the consumed value
 * become int, the tank name and units are cut at their null terminator, and the date is null when
 * the timestamp does not parse.
 */
using Extensions;
using static PreferredCommunicationProtocol.PrefComStructuresV2;
using tsDailyConsumptionHistoryEntryV3 = PreferredCommunicationProtocol.PrefComStructuresV3.tsDailyConsumptionHistoryEntry;

namespace DravaZa.Controllers.Histories.Consumption.Daily
{
    public class DailyConsumptionHistory
    {
        public int TankID { get; private set; }
        public string TankName { get; private set; }
        public DateTime? Date { get; private set; }
        public int Value { get; private set; }
        public string Units { get; private set; }

        public DailyConsumptionHistory(tsDailyConsumptionHistoryEntry dailyConsumptionHistory)
        {
            TankID = Convert.ToInt32(dailyConsumptionHistory.TankID);
            TankName = dailyConsumptionHistory.TankIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(dailyConsumptionHistory.TimeStamp);
            // If Value is floating point, Convert.ToInt32 rounds to the nearest integer with ties
            // to even, so 2.5 gives 2 and 3.5 gives 4; it throws OverflowException outside the int
            // range. The V3 constructor behaves the same.
            Value = Convert.ToInt32(dailyConsumptionHistory.Value);
            Units = dailyConsumptionHistory.TankUnitsString.ToNullTerminatedString();
        }

        public DailyConsumptionHistory(tsDailyConsumptionHistoryEntryV3 dailyConsumptionHistory)
        {
            TankID = Convert.ToInt32(dailyConsumptionHistory.TankID);
            TankName = dailyConsumptionHistory.TankIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(dailyConsumptionHistory.TimeStamp);
            Value = Convert.ToInt32(dailyConsumptionHistory.Value);
            Units = dailyConsumptionHistory.TankUnitsString.ToNullTerminatedString();
        }
    }
}
