/*
 * Converts the V2 and V3 protocol alarm-time and timestamp structs to DateTime by formatting their
 * fields as "MM/dd/20yy HH:mm:ss.fff" text and parsing that text with the invariant culture. All
 * four public overloads feed the private parser, which returns null instead of throwing when the
 * fields do not form a real date.
 */
using System.Globalization;

namespace DravaZa.Controllers.Histories
{
    public static class HistoryTimeStamp
    {
        public static DateTime? BuildDateTime(PreferredCommunicationProtocol.PrefComStructuresV2.tsAlarmTime alarmDateTime)
        {
            // Month 3, Day 7, Year 24, Hour 9, Minute 5, Second 2 and Hundredths 45 give
            // "03/07/2024 09:05:02.450", or 450 ms. The "20" prefix places every year in 2000 to
            // 2099, and a Year of 100 or more gives a five-digit year that fails to parse.
            string formatDateTimeString = $"{alarmDateTime.Month:D2}/{alarmDateTime.Day:D2}/20{alarmDateTime.Year:D2} {alarmDateTime.Hour:D2}:{alarmDateTime.Minute:D2}:{alarmDateTime.Second:D2}.{alarmDateTime.Hundredths * 10:D3}";
            return BuildDateTime(formatDateTimeString);
        }
        public static DateTime? BuildDateTime(PreferredCommunicationProtocol.PrefComStructuresV3.tsAlarmTime alarmDateTime)
        {
            string formatDateTimeString = $"{alarmDateTime.Month:D2}/{alarmDateTime.Day:D2}/20{alarmDateTime.Year:D2} {alarmDateTime.Hour:D2}:{alarmDateTime.Minute:D2}:{alarmDateTime.Second:D2}.{alarmDateTime.Hundredths * 10:D3}";
            return BuildDateTime(formatDateTimeString);
        }

        public static DateTime? BuildDateTime(PreferredCommunicationProtocol.PrefComStructuresV2.tsTimestamp dateTime)
        {
            string formatDateTimeString = $"{dateTime.Month:D2}/{dateTime.Day:D2}/20{dateTime.Year:D2} {dateTime.Hour:D2}:{dateTime.Minute:D2}:{dateTime.Second:D2}.{dateTime.Hundredths * 10:D3}";
            return BuildDateTime(formatDateTimeString);
        }

        public static DateTime? BuildDateTime(PreferredCommunicationProtocol.PrefComStructuresV3.tsTimestamp dateTime)
        {
            string formatDateTimeString = $"{dateTime.Month:D2}/{dateTime.Day:D2}/20{dateTime.Year:D2} {dateTime.Hour:D2}:{dateTime.Minute:D2}:{dateTime.Second:D2}.{dateTime.Hundredths * 10:D3}";
            return BuildDateTime(formatDateTimeString);
        }

        private static DateTime? BuildDateTime(string formatedDateTime)
        {
            // The invariant culture reads the month first, so a Month of 13 or a 30 February fails
            // and yields null; with DateTimeStyles.None and no zone in the text, the result's Kind
            // is Unspecified.
            if (DateTime.TryParse(formatedDateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                return date;
            }

            return null;
        }
    }
}
