/*
 * Converts a V3 HDA2 test history entry into a timestamp plus one HDA2TestHistoryChannel per
 * element of its ChannelData array. Each channel keeps its ID and its enum tank selection and
 * result as they are, with only the name decoded from a null-terminated buffer.
 */
using Extensions;
using PreferredCommunicationProtocol;
using static PreferredCommunicationProtocol.PrefComStructuresV3;

namespace DravaZa.Controllers.Histories.HDA2Test
{
    public class HDA2TestHistory
    {
        public DateTime? Date { get; private set; }
        public List<HDA2TestHistoryChannel> ChannelData { get; private set; }

        public HDA2TestHistory(tsHDA2TestHistoryEntry HDA2History)
        {
            Date = HistoryTimeStamp.BuildDateTime(HDA2History.TimeStamp);
            // ToList runs the projection once at construction, giving one channel object per array
            // element in the same order.
            ChannelData = HDA2History.ChannelData.Select(channelData => new HDA2TestHistoryChannel(channelData)).ToList();
        }
    }

    public class HDA2TestHistoryChannel
    {
        public int ChannelID { get; private set; }
        public string ChannelName { get; private set; }
        public teChannelTankSel ChannelTankSelect { get; private set; }
        public teHDA2TestResults Result { get; private set; }

        public HDA2TestHistoryChannel(tsHDA2TestHistoryChannelEntry HDA2HistoryChannel)
        {
            ChannelID = HDA2HistoryChannel.ChannelID;
            ChannelName = HDA2HistoryChannel.ChannelNameString.ToNullTerminatedString();
            // Unlike the cycle and calibration codes, these enum values are stored directly and
            // are not turned into text through the configuration.
            ChannelTankSelect = HDA2HistoryChannel.ChannelTankSelect;
            Result = HDA2HistoryChannel.Result;
        }
    }
}
