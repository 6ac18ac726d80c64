/*
 * Builds a readable calibration record from a V3 calibration history entry, using the
 * configuration's enumeration tables to turn the entry's numeric result codes into message text.
 * Opacity and stack current readings are copied as floats, and the source step, gain and fan start
 * counts are converted to int. The date comes from HistoryTimeStamp and is null when the stamp
 * does not parse.
 */
using Extensions;
using DravaZa.Controllers.Configurations;
using static PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Controllers.Histories.Calibration
{
    public class CalibrationHistory
    {
        public string UnitName { get; private set; }
        public DateTime? Date { get; private set; }
        public string AutoRangeMessage { get; private set; }
        public string CalibrationMessage { get; private set; }
        public float OpacityBefore { get; private set; }
        public float OpacityAfter { get; private set; }
        public bool NewSourceDetected { get; private set; }
        public int NewSourceStep { get; private set; }
        public int NewSourceGain { get; private set; }
        public float ClearStackMilliamps { get; private set; }
        public float OpaqueStackMilliamps { get; private set; }
        public int FanStartsSinceLastCalibration { get; private set; }

        public CalibrationHistory(Configuration configuration, tsCalHistoryEntry calibrationHistory)
        {
            UnitName = calibrationHistory.UnitIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(calibrationHistory.TimeStamp);
            // The result code is used as a zero-based position in the enumeration's sequence
            // through ElementAt, not as a key, so code 3 picks the fourth entry; a code at or
            // beyond the count throws ArgumentOutOfRangeException.
            AutoRangeMessage = configuration.EnumerationsByID.GetValue("te30AutoRangeMessageCodes").ElementAt(calibrationHistory.AutoRangeResultMessageCode).Value;
            CalibrationMessage = configuration.EnumerationsByID.GetValue("te30CalMessageCodes").ElementAt(calibrationHistory.CalResultMessageCode).Value;
            OpacityBefore = calibrationHistory.OpacityBeforeCal;
            OpacityAfter = calibrationHistory.OpacityAfterCal;
            // Any nonzero flag value counts as true, not only 1.
            NewSourceDetected = calibrationHistory.NewSourceDetected != 0;
            NewSourceStep = Convert.ToInt32(calibrationHistory.NewSourceStep);
            NewSourceGain = Convert.ToInt32(calibrationHistory.NewSourceGain);
            ClearStackMilliamps = calibrationHistory.CalClearStackmA;
            OpaqueStackMilliamps = calibrationHistory.CalOpaqueStackmA;
            FanStartsSinceLastCalibration = Convert.ToInt32(calibrationHistory.FanStartsSinceLastCal);
        }
    }
}
