/*
 * Turns a raw alarm history entry, in either the V2 or the V3 protocol struct, into display-ready
 * properties. Both constructors take the same steps: the timestamp goes through
 * HistoryTimeStamp.BuildDateTime, which yields null when the fields do not form a valid date,
 * character buffers are cut at their null terminator, and the value is formatted as text.
 */
using Extensions;
using static PreferredCommunicationProtocol.PrefComStructuresV2;
using tsAlarmHistoryEntryV3 = PreferredCommunicationProtocol.PrefComStructuresV3.tsAlarmHistoryEntry;

namespace DravaZa.Controllers.Histories.Alarm
{
    public class AlarmHistory
    {
        public DateTime? Date { get; private set; }
        public string UnitName { get; private set; }
        public AlarmType AlarmType { get; private set; }
        public string StateMessage { get; private set; }
        public string Message { get; private set; }
        public string Value { get; private set; }
        public string Units { get; private set; }

        public AlarmHistory(tsAlarmHistoryEntry alarmHistory)
        {
            Date = HistoryTimeStamp.BuildDateTime(alarmHistory.TimeStamp);
            UnitName = alarmHistory.UnitIDString.ToNullTerminatedString();
            // A nonzero IsAlarm maps to AlarmType value 0 and zero maps to value 1, so the flag is
            // inverted relative to the enum's numbering.
            AlarmType = (AlarmType)(alarmHistory.IsAlarm != 0 ? 0 : 1);
            StateMessage = alarmHistory.StateMessage.ToNullTerminatedString();
            Message = alarmHistory.Message.ToNullTerminatedString();
            // ValueDP sets the number of decimal places, e.g. 2 gives "#,##0.00"
            Value = alarmHistory.ValueExists != 0 ? alarmHistory.Value.ToString("#,##0" + (alarmHistory.ValueDP > 0 ? "." : "") + "".PadRight(alarmHistory.ValueDP, '0')) + " " + alarmHistory.ValueUnitsString.ToNullTerminatedString() : "";
            Units = alarmHistory.ValueUnitsString.ToNullTerminatedString();
        }

        public AlarmHistory(tsAlarmHistoryEntryV3 alarmHistory)
        {
            Date = HistoryTimeStamp.BuildDateTime(alarmHistory.TimeStamp);
            // V3 reads the unit name from UnitNameString where V2 uses UnitIDString.
            UnitName = alarmHistory.UnitNameString.ToNullTerminatedString();
            AlarmType = (AlarmType)(alarmHistory.IsAlarm != 0 ? 0 : 1);
            StateMessage = alarmHistory.StateMessage.ToNullTerminatedString();
            Message = alarmHistory.Message.ToNullTerminatedString();
            Value = alarmHistory.ValueExists != 0 ? alarmHistory.Value.ToString("#,##0" + (alarmHistory.ValueDP > 0 ? "." : "") + "".PadRight(alarmHistory.ValueDP, '0')) + " " + alarmHistory.ValueUnitsString.ToNullTerminatedString() : "";
            Units = alarmHistory.ValueUnitsString.ToNullTerminatedString();
        }
    }
}
