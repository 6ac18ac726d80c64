// Stands in for a controller (not the real thing): answers the 64-byte protocol packets (ID,
// read item, write item, the eight history header/data requests) on a pseudo-terminal, protocol
// version 2 or 3, from the item table and history entries a test fills in.
using System.Buffers.Binary;
using System.Text;
using PreferredCommunicationProtocol;
using static PreferredCommunicationProtocol.PrefComStructuresV3;
using V2 = PreferredCommunicationProtocol.PrefComStructuresV2;

namespace DeviceStandIn;

public sealed class ControllerStandIn : IDisposable
{
    private const int PacketSize = 64, DataSize = 60;
    private readonly PseudoTerminal _terminal = new();

    /// <summary>Entry size of each history, by its header request type.</summary>
    private static readonly Dictionary<tePrefComPacketTypes, int> EntrySizes = new()
    {
        [tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader] = SIZE_OF_tsAlarmHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadCalHistoryHeader] = SIZE_OF_tsCalHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadDeliveryHistoryHeader] = SIZE_OF_tsDeliveryHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadDailyConsumptionHistoryHeader] = SIZE_OF_tsDailyConsumptionHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistoryHeader] = SIZE_OF_tsWeeklyConsumptionHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadHDA2TestHistoryHeader] = SIZE_OF_tsHDA2TestHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadBlowdownHistoryHeader] = SIZE_OF_tsBlowdownHistoryEntry,
        [tePrefComPacketTypes.ePrefComReadCycleHistoryHeader] = SIZE_OF_tsCycleHistoryEntry,
    };

    /// <summary>The port the project's code opens: <c>new SerialPort(PortName, 9600)</c>.</summary>
    public string PortName => _terminal.SlavePath;
    public byte ProtocolVersion { get; set; }
    public ModelID ModelID { get; set; }
    public byte ItemMapVersion { get; set; }
    public teBinaryTypes RunningBinaryType { get; set; } = teBinaryTypes.eBinaryTypeFirmwareAppCode;

    /// <summary>Item values by class, item ID and offset; a missing one reads as 0.</summary>
    public Dictionary<(teItemClass ItemClass, ushort ItemID, ushort Offset), uint> Items { get; } = new();

    /// <summary>Items whose writes fail with the given message and leave Items unchanged.</summary>
    public Dictionary<(teItemClass ItemClass, ushort ItemID), string> RefusedItems { get; } = new();

    /// <summary>Raw entries of each history (oldest first), by its header request type.</summary>
    public Dictionary<tePrefComPacketTypes, List<byte[]>> Histories { get; } = new();

    /// <summary>Slots in every history buffer; unused slots are zero bytes.</summary>
    public int HistoryCapacity { get; set; } = 4;

    /// <summary>When true, history headers carry a wrong HeaderCRC.</summary>
    public bool CorruptHeaderCRC { get; set; }

    public ControllerStandIn(byte protocolVersion = 3)
    {
        ProtocolVersion = protocolVersion;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose() => _terminal.Dispose();

    // Collects 64-byte requests and writes each reply in one write.
    private void Serve()
    {
        var request = new byte[PacketSize];
        int count = 0;
        try
        {
            int read;
            while ((read = _terminal.Master.Read(request, count, PacketSize - count)) > 0)
            {
                count += read;
                if (count < PacketSize)
                    continue;
                count = 0;
                // A request whose CRC does not match gets no reply.
                if (BinaryPrimitives.ReadUInt16LittleEndian(request.AsSpan(62)) != CRC16.CRCrev16(request[..62]))
                    continue;
                var type = (tePrefComPacketTypes)request[0];
                byte[]? data = Answer(type, request[2..62]);
                if (data == null)
                    continue;
                var reply = new byte[PacketSize];
                // ID, read and write item replies have their own type; history replies keep the request's.
                reply[0] = (byte)(type < tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader ? type + 1 : type);
                reply[1] = ProtocolVersion;
                data.CopyTo(reply, 2);
                BinaryPrimitives.WriteUInt16LittleEndian(reply.AsSpan(62), CRC16.CRCrev16(reply[..62]));
                _terminal.Master.Write(reply, 0, reply.Length);
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
            // The terminal was closed.
        }
    }

    // The reply's data bytes for one request, or null for a request this stand-in does not answer.
    private byte[]? Answer(tePrefComPacketTypes type, byte[] data)
    {
        switch (type)
        {
            case tePrefComPacketTypes.ePrefComIDRequestPacket:
                tsPrefComIDPacketBaseV2thru_ id = ProtocolVersion == 2 ? new V2.tsPrefComIDPacket() : new tsPrefComIDPacket();
                id.RunningBinaryType = RunningBinaryType;
                id.AppModelID = ModelID;
                id.AppModelItemMapVersion = ItemMapVersion;
                return id.ToByteArray();
            case tePrefComPacketTypes.ePrefComReadItem:
                var read = tsPrefComReadItem.CreateFromByteArray(data);
                uint value = Items.GetValueOrDefault((read.ItemClass, read.ItemID, read.Offset));
                return [.. data[..8], .. BitConverter.GetBytes(value)];
            case tePrefComPacketTypes.ePrefComWriteItem:
                var write = tsPrefComWriteItem.CreateFromByteArray(data);
                var response = new tsPrefComWriteItemResponse();
                if (RefusedItems.TryGetValue((write.ItemClass, write.ItemID), out string? message))
                {
                    response.WriteFailed = 1;
                    Encoding.ASCII.GetBytes(message).Take(WRITE_ITEM_RESPONSE_MESSAGE_SIZE - 1).ToArray().CopyTo(response.Message, 0);
                }
                else
                    Items[(write.ItemClass, write.ItemID, write.Offset)] = write.Value;
                return response.ToByteArray();
        }
        if (EntrySizes.TryGetValue(type, out int entrySize))
            return Header(type, entrySize);
        if (EntrySizes.TryGetValue(type - 1, out entrySize))
        {
            // {Offset u16, NumBytes u8} -> {Offset, NumBytes, Bytes} from the whole buffer.
            byte[] buffer = HistoryBuffer(type - 1, entrySize);
            int offset = BinaryPrimitives.ReadUInt16LittleEndian(data), numBytes = data[2];
            return [.. data[..3], .. buffer.Skip(offset).Take(numBytes)];
        }
        return null;
    }

    // {HeaderVersion, HistoryVersion, TotalNumEntries, EntrySize, TotalSize, Index, Count, HeaderCRC}
    private byte[] Header(tePrefComPacketTypes type, int entrySize)
    {
        int count = Histories.GetValueOrDefault(type)?.Count ?? 0;
        var header = new byte[16];
        header[0] = 1;
        header[1] = (byte)(type == tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader ? ALARM_HISTORY_VERSION : 1);
        BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(2), (ushort)HistoryCapacity);
        BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(4), (ushort)entrySize);
        BinaryPrimitives.WriteUInt32LittleEndian(header.AsSpan(6), (uint)(HistoryCapacity * entrySize));
        // Entries fill slots 0..Count-1; Index is the slot written next.
        BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(10), (ushort)(count % HistoryCapacity));
        BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(12), (ushort)count);
        ushort crc = CRC16.CRCrev16(header[..14]);
        BinaryPrimitives.WriteUInt16LittleEndian(header.AsSpan(14), CorruptHeaderCRC ? (ushort)~crc : crc);
        return header;
    }

    // The history buffer: HistoryCapacity slots of entrySize bytes, the entries first.
    private byte[] HistoryBuffer(tePrefComPacketTypes type, int entrySize)
    {
        var buffer = new byte[HistoryCapacity * entrySize];
        var entries = Histories.GetValueOrDefault(type) ?? [];
        for (int i = 0; i < entries.Count; i++)
            entries[i].CopyTo(buffer, i * entrySize);
        return buffer;
    }
}
