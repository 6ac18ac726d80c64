/*
 * Wraps a tank delivery entry from either the V2 or the V3 protocol struct, with both constructors
 * performing identical copies. The tank ID and the delivered value become int, the tank name and
 * units are cut at their null terminator, and the date is null when the timestamp does not parse.
 */
using Extensions;
using static PreferredCommunicationProtocol.PrefComStructuresV2;
using tsDeliveryHistoryEntryV3 = PreferredCommunicationProtocol.PrefComStructuresV3.tsDeliveryHistoryEntry;

namespace DravaZa.Controllers.Histories.Delivery
{
    public class DeliveryHistory
    {
        public int TankID { get; private set; }
        public string TankName { get; private set; }
        public DateTime? Date { get; private set; }
        public int Value { get; private set; }
        public string Units { get; private set; }

        public DeliveryHistory(tsDeliveryHistoryEntry deliveryHistory)
        {
            TankID = Convert.ToInt32(deliveryHistory.TankID);
            TankName = deliveryHistory.TankIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(deliveryHistory.TimeStamp);
            // If Value is floating point, Convert.ToInt32 rounds half to even, so 10.5 gives 10,
            // and it throws OverflowException outside the int range.
            Value = Convert.ToInt32(deliveryHistory.Value);
            Units = deliveryHistory.TankUnitsString.ToNullTerminatedString();
        }

        public DeliveryHistory(tsDeliveryHistoryEntryV3 deliveryHistory)
        {
            TankID = Convert.ToInt32(deliveryHistory.TankID);
            TankName = deliveryHistory.TankIDString.ToNullTerminatedString();
            Date = HistoryTimeStamp.BuildDateTime(deliveryHistory.TimeStamp);
            Value = Convert.ToInt32(deliveryHistory.Value);
            Units = deliveryHistory.TankUnitsString.ToNullTerminatedString();
        }
    }
}
