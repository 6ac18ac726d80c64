/*
 * Talks to a connected controller over a serial link. It reads and writes configuration items one
 * value at a time, and it downloads eight kinds of history log through paged requests. Every
 * exchange builds a request for protocol version 2 or 3, as reported by
 * Connection.ProtocolVersion. It stamps a CRC on the request, sends it through
 * Connection.Port.SendReceive and parses the reply, mostly inside Serial.RunIO. The configuration
 * methods walk the group tree, collapse items that sit under several groups, and pass each item to
 * ReadItemValue or WriteItemValue. GetItemsToDisable works out from one item's value which other
 * items, at which group index, the write methods must skip. InitializeAsync has to run first,
 * because every other method reads the Connection it sets.
 */
using Extensions;
using DravaZa.Common;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;
using DravaZa.Controllers.Connections;
using DravaZa.Controllers.Histories.Alarm;
using DravaZa.Controllers.Histories.Blowdown;
using DravaZa.Controllers.Histories.Calibration;
using DravaZa.Controllers.Histories.Consumption;
using DravaZa.Controllers.Histories.Consumption.Daily;
using DravaZa.Controllers.Histories.Cycle;
using DravaZa.Controllers.Histories.HDA2Test;
using DravaZa.Controllers.Histories.Delivery;
using LinqExtensions;
using PreferredCommunicationProtocol;
using static PreferredCommunicationProtocol.PrefComStructuresV3;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using USBSerial;
using V2 = PreferredCommunicationProtocol.PrefComStructuresV2;

namespace DravaZa.Controllers
{
    /// <summary>
    /// Holds a single Connection and sends every device request through it. No other state is kept
    /// between calls, so two calls on one instance share only that connection and its port.
    /// </summary>
    public class Controller
    {
        #region Properties

        /// <summary>
        /// Every read and write reads ProtocolVersion, Port, DeviceIDPacket, FirmwareModelID or
        /// ItemMapVersion from here, so it must be non-null before any other member runs.
        /// InitializeAsync sets it, and because the setter is public a caller can also assign one
        /// directly.
        /// </summary>
        public Connection Connection { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Leaves Connection null, so the object cannot exchange anything with a device until
        /// InitializeAsync has completed.
        /// </summary>
        public Controller()
        { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Gets a connection from the static Connection.CreateAsync and stores it. A second call
        /// overwrites the stored reference with the new connection.
        /// </summary>
        public async Task InitializeAsync()
        {
            Connection = await Connection.CreateAsync();
        }

        /// <summary>
        /// Fills ActualValue on the items of the given configuration from the device and returns
        /// that same configuration object, so the argument is changed in place. Each distinct item
        /// ID is read once, even when the tree lists it under several groups. When a reporter is
        /// given, its Total becomes the number of distinct items and one report is made before each
        /// read.
        /// </summary>
        public async Task<Configuration> ReadConfiguration(Configuration configuration, ProgressReporter progressReporter = null)
        {
            // Counts items already finished. Each report therefore shows readItems + 1, so the
            // first message reads "Reading Item 1 of N" while the progress value is still 0.
            double readItems = 0;
            // itemByGroupList will have items appear multiple times as the item appears multiple times in the configuration tree, this will condense all those items
            var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string> { root.Name })).ToList();
            // Keeps only the first group an item appears under, so each item is read once.
            var condensedItems = itemByGroupList.GroupBy(itemByGroup => itemByGroup.Value.ID).Select(itemByGroupGrouped => itemByGroupGrouped.First()).ToList();
            // Without a reporter, Total is never set and each later Report call is skipped by the
            // null-conditional operator.
            if (progressReporter != null)
            {
                progressReporter.Total = condensedItems.Count;
            }

            // Each entry pairs the first group the item was found under with the item itself. That
            // group's GetGroups result decides below whether every value slot or only the
            // per-group slots are overwritten.
            foreach (var groupByItem in condensedItems)
            {
                var group = groupByItem.Key;
                var item = groupByItem.Value;

                // The null-conditional call skips evaluating its arguments too, so
                // progressReporter.Total inside the message is never read when the reporter is
                // null.
                progressReporter?.Report( $"Reading Item {readItems + 1} of {progressReporter.Total}", readItems);

                // ReadItemValue returns a one-element list for a STRING item and one string per
                // offset, up to item.Count, for any other item. For a protocol version other than
                // 2 or 3 it returns an empty list.
                var actualValue = await ReadItemValue(item, configuration);
                if (item.ValueType == "STRING")
                {
                    // A STRING result has a single element, so joining with an empty separator
                    // gives that element back unchanged. Only slot 0 is written, whatever group
                    // the item sits under.
                    item.ActualValue[0] = string.Join(string.Empty, actualValue);
                }
                else
                {
                    // With zero or one group holding this item ID, every slot from 0 to Count - 1
                    // is overwritten. ActualValue and the returned list must both have at least
                    // Count entries for the loop to stay in range.
                    if (group.GetGroups(item.ID).Count <= 1)
                    {
                        for (int i = 0; i < item.Count; i++)
                        {
                            item.ActualValue[i] = actualValue[i];
                        }
                    }
                    else
                    {
                        // An item shared by several groups copies the slot of each group it
                        // sits under.
                        foreach (var itemGroup in configuration.GroupsTree.GetGroups(item))
                        {
                            // Only the slots named by a group's Index change, and any other slot
                            // keeps its previous value. For example, an item under groups with
                            // Index 0 and 2 gets slots 0 and 2 from the device, while slot 1 is
                            // left as it was.
                            item.ActualValue[itemGroup.Index] = actualValue[itemGroup.Index];
                        }
                    }
                }
                // Advances only after the item's values are stored, so the next report's number
                // matches the count of finished items.
                readItems++;

            }

            // The same object that was passed in, now holding the values read from the device.
            return configuration;
        }

        /// <summary>
        /// Writes every writable item of a configuration to the device and returns the error
        /// messages the device reports, rather than throwing on a rejected value. The configuration
        /// is first converted to the device's item map version when the two differ. Items that
        /// GetItemsToDisable turns off are then left out or written only in part, and items marked
        /// ReadOnlyPC are never sent.
        /// </summary>
        public async Task<List<string>> WriteConfiguration(Configuration configuration, ProgressReporter progressReporter = null)
        {
            // Gathers messages from every item's writes. An empty list means no write came back
            // with WriteFailed set.
            var errorMessages = new List<string>();
            double writtenItems = 0;
            // Points at the caller's configuration unless the item map versions differ, so in the
            // matching case the caller's own item values are what get written.
            Configuration chosenConfiguration = configuration;
            // A configuration built for one item map version is not written as it is to a device
            // reporting another version; it is first mapped onto a template for the device's
            // version.
            if (Connection.ItemMapVersion != configuration.ItemMapVersion)
            {
                // Looks up the template in FileHandler, first by the device's firmware model ID
                // and then by its item map version, and calls Clone on it. ConvertVersion receives
                // that clone rather than the stored entry.
                Configuration newConfiguration = FileHandler.ConfigurationsByModelID.GetValue(Connection.FirmwareModelID).ConfigurationsByItemMapVersion.GetValue(Connection.ItemMapVersion).Clone();
                // All later steps use chosenConfiguration only, so after a conversion the
                // converted values are written and the caller's object is not reassigned.
                chosenConfiguration = configuration.ConvertVersion(newConfiguration);
            }
            // Lists every (group, item) pair reachable from each root of the tree. An item under
            // several groups appears once per group, which the disable rules rely on because each
            // pair is judged at its own group index.
            var itemByGroupList = chosenConfiguration.GroupsTree.Roots.SelectMany(root => chosenConfiguration.GroupsTree.BuildItemMapRoot(new List<string> { root.Name })).ToList();

            // For each pair, GetItemsToDisable yields (index, target ID) pairs. The Where lambda
            // ignores its element and instead tests the controlling item, so a target is kept only
            // when that item sits under exactly one group. Those target IDs are dropped from the
            // write entirely, at every index. For example, apD4B_TANK1Type under one group
            // resolving to LINVERT puts apD4B_TANK1Diameter on this list, so Diameter is not
            // written at all.
            var fullyDisabledItemIDs = itemByGroupList.SelectMany(itemByGroup => GetItemsToDisable(itemByGroup, chosenConfiguration)
                                                                          .Where(_ => chosenConfiguration.GroupsTree.GetGroups(itemByGroup.Value).Count == 1).Select(item => item.Value)).ToList(); //NOTE: only make check items at the root level here
            // When the controlling item sits under more than one group, its targets are grouped by
            // target ID and their indices are collected, giving one entry per target with the
            // slots to leave unwritten. For example, TANK1Type under groups with Index 0 and 1,
            // resolving to LINVERT at slot 0 and to a code with no rule at slot 1, yields Diameter
            // with [0], so slot 1 of Diameter is still written.
            var partiallyDisabledItems = itemByGroupList.SelectMany(itemByGroup => GetItemsToDisable(itemByGroup, chosenConfiguration)
                                                                         .Where(_ => chosenConfiguration.GroupsTree.GetGroups(itemByGroup.Value).Count > 1)).GroupBy(kv => kv.Value)
                                                                         .Select(group => new KeyValuePair<string, List<int>>(group.Key, group.Select(kv => kv.Key).ToList())).ToList();

            // itemByGroupList will have items appear multiple times as the item appears multiple times in the configuration tree, this will condense all those items
            var condensedItems = itemByGroupList.GroupBy(itemByGroup => itemByGroup.Value.ID).Select(itemByGroupGrouped => itemByGroupGrouped.First()).ToList();

            // Keeps one entry per item ID, minus the fully disabled IDs and the ReadOnlyPC items.
            // Only the Item is carried forward, because WriteItemValue works from the item's own
            // slots plus an ignore list and never from a group.
            var itemsToWrite = condensedItems.Where(item => !fullyDisabledItemIDs.Contains(item.Value.ID) && !item.Value.SecurityFlags.ReadOnlyPC).Select(item => item.Value).ToList();
            if (progressReporter != null)
            {
                // Total counts only the items that will actually be sent, so skipped items never
                // appear in the progress figures.
                progressReporter.Total = itemsToWrite.Count;
            }
            // Items go out strictly one after another, and each awaits all of its own
            // request/reply exchanges before the next starts.
            foreach (var item in itemsToWrite)
            {
                var errors = new List<string>();
                progressReporter?.Report($"Writing Item {writtenItems + 1} of {progressReporter.Total}", writtenItems);
                // An item with no partial entry is written in every slot that exists in its
                // ActualValue.
                if (partiallyDisabledItems.Any(kv => kv.Key == item.ID))
                {
                    // GroupBy gave each target ID exactly one entry, so at most one entry matches
                    // here and First returns its index list.
                    var indicesToIgnore = partiallyDisabledItems.Where(kv => kv.Key == item.ID).Select(kv => kv.Value).First();
                    errors = await WriteItemValue(item, chosenConfiguration, indicesToIgnore);
                }
                else
                {
                    errors = await WriteItemValue(item, chosenConfiguration);
                }
                // WriteItemValue prefixes each message with the item's Description, so the
                // combined list stays readable across items and keeps write order.
                errorMessages.AddRange(errors);
                writtenItems++;
            }
            return errorMessages;
        }

        /// <summary>
        /// Writes only the given (group, item) pairs, in list order, with the same per-slot ignore
        /// lists as WriteConfiguration but none of its other filters. There is no item-map
        /// conversion, no removal of fully disabled items and no ReadOnlyPC check. An item listed
        /// twice is written twice, and the group half of each pair is used only to reach the item.
        /// </summary>
        public async Task<List<string>> WritePartialConfiguration(List<KeyValuePair<Group, Item>> items, Configuration configuration, ProgressReporter progressReporter = null)
        {
            var errorMessages = new List<string>();
            double writtenItems = 0;
            // The disable rules are evaluated over the whole configuration, not just the given
            // pairs. A controlling item outside the list can therefore still limit which slots of
            // a listed item get written.
            var itemByGroupList = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string> { root.Name })).ToList();

            // Same construction as in WriteConfiguration, mapping each target ID to the indices to
            // skip for controlling items under more than one group. Targets of single-group
            // controllers are not filtered here, so such items are written in full when passed in.
            var partiallyDisabledItems = itemByGroupList.SelectMany(itemByGroup => GetItemsToDisable(itemByGroup, configuration)
                                                                         .Where(_ => configuration.GroupsTree.GetGroups(itemByGroup.Value).Count > 1)).GroupBy(kv => kv.Value)
                                                                         .Select(group => new KeyValuePair<string, List<int>>(group.Key, group.Select(kv => kv.Key).ToList())).ToList();
            if (progressReporter != null)
            {
                // Total is the length of the given list, duplicates included.
                progressReporter.Total = items.Count;
            }
            foreach (var itemByGroup in items)
            {
                var errors = new List<string>();
                progressReporter?.Report($"Writing Item {writtenItems + 1} of {progressReporter.Total}", writtenItems);
                // Only the partial ignore lists apply here, so the lookup works the same way as in
                // WriteConfiguration.
                if (partiallyDisabledItems.Any(kv => kv.Key == itemByGroup.Value.ID))
                {
                    var indicesToIgnore = partiallyDisabledItems.Where(kv => kv.Key == itemByGroup.Value.ID).Select(kv => kv.Value).First();
                    errors = await WriteItemValue(itemByGroup.Value, configuration, indicesToIgnore);
                }
                else
                {
                    errors = await WriteItemValue(itemByGroup.Value, configuration);
                }
                // Messages from each pair accumulate in list order.
                errorMessages.AddRange(errors);
                writtenItems++;
            }
            return errorMessages;
        }

        /// <summary>
        /// Downloads the alarm log. It sends one header request, checks the header, then issues a
        /// run of offset-based reads whose bytes are joined and cut into fixed-size entries.
        /// Protocols 2 and 3 take the same steps with different structures and constants, and any
        /// other version returns an empty list.
        /// </summary>
        public async Task<List<AlarmHistory>> ReadAlarmHistory(ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () =>
            {
                var alarmHistories = new List<AlarmHistory>();

                // Protocol 2 uses the V2 structures and compares the header against literal values
                // instead of named constants.
                if (Connection.ProtocolVersion == 2)
                {
                    // Holds the bytes kept from each reply in offset order. Entries are later cut
                    // from this buffer, so the order of appends decides which bytes form which
                    // entry.
                    List<byte> totalBytesRead = new List<byte>();
                    // The header request carries no Data. The packet type and protocol version
                    // alone select what the device returns.
                    var readAlarmHistoryHeaderPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // The CRC is computed over the first 62 bytes of the serialized packet after
                    // the other fields are set, so it has to be assigned last before sending.
                    readAlarmHistoryHeaderPacket.CRC = CRC16.CRCrev16(readAlarmHistoryHeaderPacket.ToByteArray().Take(62).ToArray());
                    // SendReceive returns the raw reply bytes. They are parsed as a packet, and
                    // its Data is parsed as the alarm history header.
                    byte[] readBuffer = await Connection.Port.SendReceive(readAlarmHistoryHeaderPacket.ToByteArray());

                    var readAlarmHistoryHeaderResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                    var alarmHistoryHeaderResponse = V2.tsAlarmHistoryHeader.CreateFromByteArray(readAlarmHistoryHeaderResponsePacket.Data);
                    // Four checks guard the rest of the read. Any failure throws out of the I/O
                    // delegate before a single history page is requested.
                    if (alarmHistoryHeaderResponse.HistoryVersion != 2)
                    {
                        throw new Exception("Alarm history version incorrect");
                    }
                    // The header carries its own CRC, compared against CRCrev16 of the header's
                    // first 14 serialized bytes.
                    if (alarmHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(alarmHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Alarm history header CRC invalid");
                    }
                    // The byte total must equal entry count × entry size, so the paging size
                    // agrees with the number of entries Segment will produce. For example, 10
                    // entries of 137 bytes must report 1370 bytes.
                    if (alarmHistoryHeaderResponse.HistoryTotalSizeBytes != (alarmHistoryHeaderResponse.HistoryTotalNumEntries * alarmHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Alarm history total size does not match reported totaled entry size for the number entries");
                    }
                    // Only one fixed entry size is accepted for protocol 2. Any other size stops
                    // the read here, so the parsing of each entry never sees a length it was not
                    // built for.
                    if (alarmHistoryHeaderResponse.HistoryEntrySizeBytes != 137)
                    {
                        throw new Exception("Alarm history total size does not match expected size");
                    }

                    // The request packet and request body are created once and reused. Each loop
                    // pass changes Offset, possibly NumBytes, then Data and CRC.
                    var readAlarmHistoryPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadAlarmHistory,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // NumBytes starts at the page maximum and shrinks only for the final page.
                    var readAlarmHistoryRequest = new V2.tsPrefComReadAlarmHistory
                    {
                        Offset = 0,
                        NumBytes = V2.READ_ALARM_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(alarmHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Under protocol 2 the byte count that is paged is one entry short of the
                    // header's total. For example, 1370 bytes with 137-byte entries pages 1233
                    // bytes, which later yields 9 entries.
                    var alarmsToRead = totalBytesToRead - Convert.ToInt32(alarmHistoryHeaderResponse.HistoryEntrySizeBytes);
                    // Ceiling division gives the full pages plus one short page for any remainder.
                    // With a page maximum of 100 and 1233 bytes, that would be 12 full pages and a
                    // 33-byte 13th.
                    var totalPacketsToSend = alarmsToRead / V2.READ_ALARM_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = alarmsToRead % V2.READ_ALARM_HISTORY_DATA_MAX_SIZE;
                    // When the header reports one entry or none, the count here is zero or
                    // negative, the loop never runs and the result is an empty list.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Progress counts pages, not entries.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    // Pages are numbered from 1, so page n starts at maximum × (n - 1).
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        // The final page asks for the remainder only when there is one. If the
                        // total is an exact multiple of the maximum, every page asks for the full
                        // amount.
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // The remainder is below the page maximum. Convert.ToByte throws
                            // OverflowException for any value above 255.
                            readAlarmHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // The offset is carried as a ushort, so the bytes reachable by paging are
                        // bounded by that type's range.
                        readAlarmHistoryRequest.Offset = (ushort)(V2.READ_ALARM_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // The serialized request becomes the packet Data, brought to the packet
                        // data size by ExtendTo with 0 as its fill argument.
                        readAlarmHistoryPacket.Data = readAlarmHistoryRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                        // The Data has just changed, so the CRC is recomputed for every page
                        // before sending.
                        readAlarmHistoryPacket.CRC = CRC16.CRCrev16(readAlarmHistoryPacket.ToByteArray().Take(62).ToArray());

                        // Reports the page about to be requested, so the final report equals
                        // Total.
                        progressReporter?.Report("Reading Alarm History", Convert.ToDouble(packetNumber));
                        readBuffer = await Connection.Port.SendReceive(readAlarmHistoryPacket.ToByteArray());
                        var prefComReadAlarmHistoryResponse = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readAlarmHistoryResponse = V2.tsPrefComReadAlarmHistory.CreateFromByteArray(prefComReadAlarmHistoryResponse.Data);

                        // Keeps only the first NumBytes bytes of the reply, using the count that
                        // was requested rather than anything in the reply. The short final page
                        // therefore adds only the remainder, and the buffer ends up exactly as
                        // long as the paged byte count.
                        totalBytesRead.AddRange(readAlarmHistoryResponse.Bytes.Take(readAlarmHistoryRequest.NumBytes));
                    }
                    // Segment is given the entry size, and each resulting piece is parsed as one
                    // entry below.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(alarmHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // Take(AlarmCount) keeps at most that many entries from the start of the
                    // buffer. Entries beyond it were read over the wire but are dropped, and each
                    // remaining entry is wrapped in an AlarmHistory.
                    alarmHistories = historyByteEntries.Take(alarmHistoryHeaderResponse.AlarmCount).Select(V2.tsAlarmHistoryEntry.CreateFromByteArray).Select(alarmHistoryEntry => new AlarmHistory(alarmHistoryEntry)).ToList();

                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Protocol 3 follows the same sequence with the V3 structures brought in by
                    // the static using.
                    List<byte> totalBytesRead = new List<byte>();
                    var readAlarmHistoryHeaderPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadAlarmHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC over the first 62 serialized bytes, assigned after every other field of
                    // the header request.
                    readAlarmHistoryHeaderPacket.CRC = CRC16.CRCrev16(readAlarmHistoryHeaderPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readAlarmHistoryHeaderPacket.ToByteArray());

                    var readAlarmHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    var alarmHistoryHeaderResponse = tsAlarmHistoryHeader.CreateFromByteArray(readAlarmHistoryHeaderResponsePacket.Data);
                    // The expected version and entry size come from named V3 constants rather than
                    // literals.
                    if (alarmHistoryHeaderResponse.HistoryVersion != ALARM_HISTORY_VERSION)
                    {
                        throw new Exception("Alarm history version incorrect");
                    }
                    // The same self-check on the header's first 14 bytes as under protocol 2.
                    if (alarmHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(alarmHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Alarm history header CRC invalid");
                    }
                    if (alarmHistoryHeaderResponse.HistoryTotalSizeBytes != (alarmHistoryHeaderResponse.HistoryTotalNumEntries * alarmHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Alarm history total size does not match reported totaled entry size for the number entries");
                    }
                    // An entry size other than SIZE_OF_tsAlarmHistoryEntry stops the read, since
                    // each piece is later parsed with that layout.
                    if (alarmHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsAlarmHistoryEntry)
                    {
                        throw new Exception("Alarm history total size does not match expected size");
                    }

                    var readAlarmHistoryPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadAlarmHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readAlarmHistoryRequest = new tsPrefComReadAlarmHistory
                    {
                        Offset = 0,
                        NumBytes = READ_ALARM_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(alarmHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Unlike protocol 2, paging covers the header's full byte total. With a page
                    // maximum of 128, 1370 bytes would give 10 full pages and a 90-byte 11th, at
                    // offsets 0, 128, …, 1280.
                    var totalPacketsToSend = totalBytesToRead / READ_ALARM_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_ALARM_HISTORY_DATA_MAX_SIZE;
                    // A zero total gives zero pages, so nothing beyond the header is requested and
                    // the list stays empty.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        // NumBytes is lowered only on the final page, and it stays lowered because
                        // the request object is not reused after the loop.
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            readAlarmHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // The offset is recomputed from the page number on each pass rather than
                        // accumulated, so a changed NumBytes never shifts later offsets.
                        readAlarmHistoryRequest.Offset = (ushort)(READ_ALARM_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Zero-fill argument to ExtendTo, matching the V3 packet data size.
                        readAlarmHistoryPacket.Data = readAlarmHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        readAlarmHistoryPacket.CRC = CRC16.CRCrev16(readAlarmHistoryPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Alarm History", Convert.ToDouble(packetNumber));
                        readBuffer = await Connection.Port.SendReceive(readAlarmHistoryPacket.ToByteArray());
                        var prefComReadAlarmHistoryResponse = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readAlarmHistoryResponse = tsPrefComReadAlarmHistory.CreateFromByteArray(prefComReadAlarmHistoryResponse.Data);

                        // Appends exactly the requested count from each reply, keeping the buffer
                        // aligned to entry boundaries for Segment.
                        totalBytesRead.AddRange(readAlarmHistoryResponse.Bytes.Take(readAlarmHistoryRequest.NumBytes));
                    }
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(alarmHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // AlarmCount limits how many parsed entries are turned into AlarmHistory
                    // objects.
                    alarmHistories = historyByteEntries.Take(alarmHistoryHeaderResponse.AlarmCount).Select(tsAlarmHistoryEntry.CreateFromByteArray).Select(alarmHistoryEntry => new AlarmHistory(alarmHistoryEntry)).ToList();
                }
                // Also reached for protocol versions other than 2 and 3, in which case the list is
                // empty.
                return alarmHistories;
            }, false);
        }

        /// <summary>
        /// Downloads the calibration log, which is read only under protocol 3. Each entry becomes a
        /// CalibrationHistory built from the passed configuration together with the raw entry.
        /// </summary>
        public async Task<List<CalibrationHistory>> ReadCalibrationHistory(Configuration configuration, ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () =>
            {
                var calibrationHistories = new List<CalibrationHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Protocol 2 throws NotImplementedException from inside the I/O delegate
                    // instead of returning an empty list.
                    throw new NotImplementedException("Reading calibration histories for connections using protocol version 2 has not been implemented");
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Bytes kept from each page, in the order the pages were requested.
                    List<byte> totalBytesRead = new List<byte>();
                    var readCalHistoryHeaderPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadCalHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // The CRC is assigned last, over the first 62 serialized bytes.
                    readCalHistoryHeaderPacket.CRC = CRC16.CRCrev16(readCalHistoryHeaderPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readCalHistoryHeaderPacket.ToByteArray());

                    var readCalHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // The reply's Data is parsed with the calibration header layout.
                    var calHistoryHeaderResponse = tsCalHistoryHeader.CreateFromByteArray(readCalHistoryHeaderResponsePacket.Data);
                    // A version other than CAL_HISTORY_VERSION stops the read before any page is
                    // requested.
                    if (calHistoryHeaderResponse.HistoryVersion != CAL_HISTORY_VERSION)
                    {
                        throw new Exception("Calibration history version incorrect");
                    }
                    // Header self-check over its first 14 serialized bytes.
                    if (calHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(calHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Calibration history header CRC invalid");
                    }
                    // Entry count × entry size must equal the byte total, or the paging below
                    // would not line up with whole entries.
                    if (calHistoryHeaderResponse.HistoryTotalSizeBytes != (calHistoryHeaderResponse.HistoryTotalNumEntries * calHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Calibration history total size does not match reported totaled entry size for the number entries");
                    }
                    // Only SIZE_OF_tsCalHistoryEntry is accepted, matching the layout used to
                    // parse each piece.
                    if (calHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsCalHistoryEntry)
                    {
                        throw new Exception("Calibration history total size does not match expected size");
                    }

                    var readCalHistoryPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadCalHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // The reused request body; Offset and NumBytes are overwritten per page.
                    var readCalHistoryRequest = new tsPrefComReadCalHistory
                    {
                        Offset = 0,
                        NumBytes = READ_CAL_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(calHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Whole pages of READ_CAL_HISTORY_DATA_MAX_SIZE bytes, plus one more when a
                    // remainder is left.
                    var totalPacketsToSend = totalBytesToRead / READ_CAL_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_CAL_HISTORY_DATA_MAX_SIZE;
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Total is the page count, so the reporter's value climbs from 1 to Total.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Final page only; it asks for the leftover byte count.
                            readCalHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Page n starts at READ_CAL_HISTORY_DATA_MAX_SIZE × (n - 1).
                        readCalHistoryRequest.Offset = (ushort)(READ_CAL_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        readCalHistoryPacket.Data = readCalHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // Data changed this pass, so the CRC is recomputed.
                        readCalHistoryPacket.CRC = CRC16.CRCrev16(readCalHistoryPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Calibration History", Convert.ToDouble(packetNumber));
                        // One request and one reply per page, awaited before the next page is
                        // built.
                        readBuffer = await Connection.Port.SendReceive(readCalHistoryPacket.ToByteArray());
                        var prefComReadCalHistoryResponse = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readCalHistoryResponse = tsPrefComReadCalHistory.CreateFromByteArray(prefComReadCalHistoryResponse.Data);

                        // Exactly NumBytes bytes are kept per page, so the short last page does
                        // not add padding.
                        totalBytesRead.AddRange(readCalHistoryResponse.Bytes.Take(readCalHistoryRequest.NumBytes));
                    }
                    // Pieces of HistoryEntrySizeBytes each, which the earlier check pinned to
                    // SIZE_OF_tsCalHistoryEntry.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(calHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // CalCount caps the number of entries kept, and each entry's constructor also
                    // receives the configuration passed to this method.
                    calibrationHistories = historyByteEntries.Take(calHistoryHeaderResponse.CalCount).Select(tsCalHistoryEntry.CreateFromByteArray).Select(calibrationHistoryEntry => new CalibrationHistory(configuration, calibrationHistoryEntry)).ToList();
                }
                // Empty for protocol versions other than 2 and 3.
                return calibrationHistories;
            }, false);
        }

        /// <summary>
        /// Downloads the delivery log under protocol 2 or 3 using the same header-then-pages
        /// sequence as the alarm log, with delivery packet types and structures.
        /// </summary>
        public async Task<List<DeliveryHistory>> ReadDeliveryHistory(ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () =>
            {
                var deliveryHistories = new List<DeliveryHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Byte buffer for the V2 pages, filled in offset order.
                    List<byte> totalBytesRead = new List<byte>();
                    var readDeliveryHistoryHeaderRequestPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDeliveryHistoryHeader,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // CRC over the first 62 serialized bytes, set after PacketType and
                    // ProtocolVersion.
                    readDeliveryHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readDeliveryHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readDeliveryHistoryHeaderRequestPacket.ToByteArray());

                    var readDeliveryHistoryHeaderResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parses the reply Data with the V2 delivery header layout.
                    var deliveryHistoryHeaderResponse = V2.tsDeliveryHistoryHeader.CreateFromByteArray(readDeliveryHistoryHeaderResponsePacket.Data);
                    // Protocol 2 expects a literal history version here.
                    if (deliveryHistoryHeaderResponse.HistoryVersion != 1)
                    {
                        throw new Exception("Delivery history version incorrect");
                    }
                    // Header self-check on its first 14 serialized bytes.
                    if (deliveryHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(deliveryHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Delivery history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (deliveryHistoryHeaderResponse.HistoryTotalSizeBytes != (deliveryHistoryHeaderResponse.HistoryTotalNumEntries * deliveryHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Delivery history total size does not match reported totaled entry size for the number entries");
                    }
                    // A fixed literal entry size is required under protocol 2.
                    if (deliveryHistoryHeaderResponse.HistoryEntrySizeBytes != 38)
                    {
                        throw new Exception("Delivery history total size does not match expected size");
                    }

                    var readDeliveryHistoryRequestPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDeliveryHistory,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // Created once; only Offset and, for the last page, NumBytes change.
                    var readDeliveryHistoryRequest = new V2.tsPrefComReadDeliveryHistory
                    {
                        Offset = 0,
                        NumBytes = V2.READ_DELIVERY_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(deliveryHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // As in the V2 alarm path, one entry's worth of bytes less than the header
                    // total is paged. For example, 380 bytes of 38-byte entries pages 342 bytes,
                    // which becomes 9 entries.
                    var deliveriesToRead = totalBytesToRead - Convert.ToInt32(deliveryHistoryHeaderResponse.HistoryEntrySizeBytes);
                    // Full pages first; the remainder check below adds one short page.
                    var totalPacketsToSend = deliveriesToRead / V2.READ_DELIVERY_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = deliveriesToRead % V2.READ_DELIVERY_HISTORY_DATA_MAX_SIZE;
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // The last page requests only the remainder.
                            readDeliveryHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // The offset is derived from the page number and held as a ushort.
                        readDeliveryHistoryRequest.Offset = (ushort)(V2.READ_DELIVERY_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // The request body is serialized into the packet Data and brought to
                        // V2.PREFCOM_PACKET_DATA_SIZE.
                        readDeliveryHistoryRequestPacket.Data = readDeliveryHistoryRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                        // Recomputed for each page because Data has changed.
                        readDeliveryHistoryRequestPacket.CRC = CRC16.CRCrev16(readDeliveryHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Delivery History", Convert.ToDouble(packetNumber));
                        // Awaits the reply for this page before the next page is built.
                        readBuffer = await Connection.Port.SendReceive(readDeliveryHistoryRequestPacket.ToByteArray());
                        var readDeliveryHistoryResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readDeliveryHistoryResponse = V2.tsPrefComReadDeliveryHistory.CreateFromByteArray(readDeliveryHistoryResponsePacket.Data);

                        // Keeps the requested count from each reply's Bytes.
                        totalBytesRead.AddRange(readDeliveryHistoryResponse.Bytes.Take(readDeliveryHistoryRequest.NumBytes));
                    }
                    // Splits the joined bytes at the entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(deliveryHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // The header's CalCount field is used as the number of entries to keep, and
                    // each kept entry becomes a DeliveryHistory.
                    deliveryHistories = historyByteEntries.Take(deliveryHistoryHeaderResponse.CalCount).Select(V2.tsDeliveryHistoryEntry.CreateFromByteArray).Select(deliveryHistoryEntry => new DeliveryHistory(deliveryHistoryEntry)).ToList();
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Protocol 3 path, using the V3 delivery structures and named constants.
                    List<byte> totalBytesRead = new List<byte>();
                    var readDeliveryHistoryHeaderRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDeliveryHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC assigned last, over the first 62 bytes.
                    readDeliveryHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readDeliveryHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readDeliveryHistoryHeaderRequestPacket.ToByteArray());

                    var readDeliveryHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    var deliveryHistoryHeaderResponse = tsDeliveryHistoryHeader.CreateFromByteArray(readDeliveryHistoryHeaderResponsePacket.Data);
                    // Compared against DELIVERY_HISTORY_VERSION.
                    if (deliveryHistoryHeaderResponse.HistoryVersion != DELIVERY_HISTORY_VERSION)
                    {
                        throw new Exception("Delivery history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (deliveryHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(deliveryHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Delivery history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size before paging starts.
                    if (deliveryHistoryHeaderResponse.HistoryTotalSizeBytes != (deliveryHistoryHeaderResponse.HistoryTotalNumEntries * deliveryHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Delivery history total size does not match reported totaled entry size for the number entries");
                    }
                    // Entry size must match SIZE_OF_tsDeliveryHistoryEntry.
                    if (deliveryHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsDeliveryHistoryEntry)
                    {
                        throw new Exception("Delivery history total size does not match expected size");
                    }

                    var readDeliveryHistoryRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDeliveryHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readDeliveryHistoryRequest = new tsPrefComReadDeliveryHistory
                    {
                        Offset = 0,
                        NumBytes = READ_DELIVERY_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(deliveryHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Here the full byte total is paged, with no entry subtracted as in the
                    // protocol 2 branch.
                    var totalPacketsToSend = totalBytesToRead / READ_DELIVERY_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_DELIVERY_HISTORY_DATA_MAX_SIZE;
                    // A zero total leaves zero pages and an empty result.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Remainder-sized final request.
                            readDeliveryHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Page offset derived from the page number.
                        readDeliveryHistoryRequest.Offset = (ushort)(READ_DELIVERY_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Serialized request placed into Data at the V3 packet data size.
                        readDeliveryHistoryRequestPacket.Data = readDeliveryHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // New CRC because Data changed.
                        readDeliveryHistoryRequestPacket.CRC = CRC16.CRCrev16(readDeliveryHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Delivery History", Convert.ToDouble(packetNumber));
                        readBuffer = await Connection.Port.SendReceive(readDeliveryHistoryRequestPacket.ToByteArray());
                        var readDeliveryHistoryResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readDeliveryHistoryResponse = tsPrefComReadDeliveryHistory.CreateFromByteArray(readDeliveryHistoryResponsePacket.Data);

                        // Appends exactly the requested count from each reply.
                        totalBytesRead.AddRange(readDeliveryHistoryResponse.Bytes.Take(readDeliveryHistoryRequest.NumBytes));
                    }
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(deliveryHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // Takes up to the header's CalCount entries and wraps each one in a
                    // DeliveryHistory.
                    deliveryHistories = historyByteEntries.Take(deliveryHistoryHeaderResponse.CalCount).Select(tsDeliveryHistoryEntry.CreateFromByteArray).Select(deliveryHistoryEntry => new DeliveryHistory(deliveryHistoryEntry)).ToList();
                }
                return deliveryHistories;
            }, false);
        }

        /// <summary>
        /// Downloads the daily consumption log under protocol 2 or 3 with the shared header check
        /// and paged read. Each entry becomes a DailyConsumptionHistory.
        /// </summary>
        public async Task<List<DailyConsumptionHistory>> ReadDailyConsumptionHistory(ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () => {
                var consumptionHistories = new List<DailyConsumptionHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Buffer for the V2 pages, in offset order.
                    List<byte> totalBytesRead = new List<byte>();
                    var readConsumptionHistoryHeaderRequestPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDailyConsumptionHistoryHeader,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // CRC over the first 62 bytes of the header request.
                    readConsumptionHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryHeaderRequestPacket.ToByteArray());

                    var readConsumptionHistoryHeaderResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // The reply Data is parsed as the V2 daily consumption header.
                    var consumptionHistoryHeaderResponse = V2.tsDailyConsumptionHistoryHeader.CreateFromByteArray(readConsumptionHistoryHeaderResponsePacket.Data);
                    // Literal version expected under protocol 2.
                    if (consumptionHistoryHeaderResponse.HistoryVersion != 1)
                    {
                        throw new Exception("Daily Consumption history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (consumptionHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(consumptionHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Daily Consumption history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (consumptionHistoryHeaderResponse.HistoryTotalSizeBytes != (consumptionHistoryHeaderResponse.HistoryTotalNumEntries * consumptionHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Daily Consumption history total size does not match reported totaled entry size for the number entries");
                    }
                    // A literal entry size is required, the same literal as the V2 delivery entry.
                    if (consumptionHistoryHeaderResponse.HistoryEntrySizeBytes != 38)
                    {
                        throw new Exception("Daily Consumption history total size does not match expected size");
                    }

                    var readConsumptionHistoryRequestPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDailyConsumptionHistory,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // Reused for every page of this read.
                    var readConsumptionHistoryRequest = new V2.tsPrefComReadDailyConsumptionHistory
                    {
                        Offset = 0,
                        NumBytes = V2.READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // One entry fewer than the header total is paged, as in the other V2 branches.
                    // If the header reports a single entry, nothing is requested.
                    var consumptionsToRead = totalBytesToRead - Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryEntrySizeBytes);
                    // Page count before the remainder is accounted for.
                    var totalPacketsToSend = consumptionsToRead / V2.READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = consumptionsToRead % V2.READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    // A non-zero remainder adds a final, shorter page.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Progress is measured in pages.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Remainder-sized last request.
                            readConsumptionHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset of page n is maximum × (n - 1), held as a ushort.
                        readConsumptionHistoryRequest.Offset = (ushort)(V2.READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Serialized request placed into Data at the V2 packet data size.
                        readConsumptionHistoryRequestPacket.Data = readConsumptionHistoryRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                        // Recomputed for each page.
                        readConsumptionHistoryRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Daily Consumption History", Convert.ToDouble(packetNumber));
                        // One awaited exchange per page.
                        readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryRequestPacket.ToByteArray());
                        var readConsumptionHistoryResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readConsumptionHistoryResponse = V2.tsPrefComReadDailyConsumptionHistory.CreateFromByteArray(readConsumptionHistoryResponsePacket.Data);

                        // Exactly the requested count of bytes is appended.
                        totalBytesRead.AddRange(readConsumptionHistoryResponse.Bytes.Take(readConsumptionHistoryRequest.NumBytes));
                    }
                    // Cut into entries of the checked size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // CalCount from the header caps the number of entries returned.
                    consumptionHistories = historyByteEntries.Take(consumptionHistoryHeaderResponse.CalCount).Select(V2.tsDailyConsumptionHistoryEntry.CreateFromByteArray).Select(consumptionHistoryEntry => new DailyConsumptionHistory(consumptionHistoryEntry)).ToList();
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Protocol 3 daily consumption path.
                    List<byte> totalBytesRead = new List<byte>();
                    var readConsumptionHistoryHeaderRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDailyConsumptionHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC assigned last over the first 62 bytes.
                    readConsumptionHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryHeaderRequestPacket.ToByteArray());

                    var readConsumptionHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parsed with the V3 daily consumption header layout.
                    var consumptionHistoryHeaderResponse = tsDailyConsumptionHistoryHeader.CreateFromByteArray(readConsumptionHistoryHeaderResponsePacket.Data);
                    // Compared against DAILY_CONSUMPTION_HISTORY_VERSION.
                    if (consumptionHistoryHeaderResponse.HistoryVersion != DAILY_CONSUMPTION_HISTORY_VERSION)
                    {
                        throw new Exception("Daily Consumption history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (consumptionHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(consumptionHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Daily Consumption history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (consumptionHistoryHeaderResponse.HistoryTotalSizeBytes != (consumptionHistoryHeaderResponse.HistoryTotalNumEntries * consumptionHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Daily Consumption history total size does not match reported totaled entry size for the number entries");
                    }
                    // Entry size must equal SIZE_OF_tsDailyConsumptionHistoryEntry.
                    if (consumptionHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsDailyConsumptionHistoryEntry)
                    {
                        throw new Exception("Daily Consumption history total size does not match expected size");
                    }

                    var readConsumptionHistoryRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadDailyConsumptionHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readConsumptionHistoryRequest = new tsPrefComReadDailyConsumptionHistory
                    {
                        Offset = 0,
                        NumBytes = READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // The whole byte total is paged under protocol 3.
                    var totalPacketsToSend = totalBytesToRead / READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    // Adds the short final page when the total is not a whole number of pages.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Only the final page shrinks.
                            readConsumptionHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset derived from the page number.
                        readConsumptionHistoryRequest.Offset = (ushort)(READ_DAILY_CONSUMPTION_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Request bytes become the packet Data.
                        readConsumptionHistoryRequestPacket.Data = readConsumptionHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // Fresh CRC for each page.
                        readConsumptionHistoryRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Daily Consumption History", Convert.ToDouble(packetNumber));
                        // Awaited request/reply for this page.
                        readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryRequestPacket.ToByteArray());
                        var readConsumptionHistoryResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readConsumptionHistoryResponse = tsPrefComReadDailyConsumptionHistory.CreateFromByteArray(readConsumptionHistoryResponsePacket.Data);

                        // Keeps the requested count, so the buffer length equals the byte total.
                        totalBytesRead.AddRange(readConsumptionHistoryResponse.Bytes.Take(readConsumptionHistoryRequest.NumBytes));
                    }
                    // Split at the entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // Up to CalCount entries are turned into DailyConsumptionHistory objects.
                    consumptionHistories = historyByteEntries.Take(consumptionHistoryHeaderResponse.CalCount).Select(tsDailyConsumptionHistoryEntry.CreateFromByteArray).Select(consumptionHistoryEntry => new DailyConsumptionHistory(consumptionHistoryEntry)).ToList();
                }
                return consumptionHistories;
            }, false);
        }

        /// <summary>
        /// Downloads the weekly consumption log under protocol 2 or 3 with the shared header check
        /// and paged read. Each entry becomes a WeeklyConsumptionHistory.
        /// </summary>
        public async Task<List<WeeklyConsumptionHistory>> ReadWeeklyConsumptionHistory(ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () => {
                var consumptionHistories = new List<WeeklyConsumptionHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Buffer for the V2 pages.
                    List<byte> totalBytesRead = new List<byte>();
                    var readConsumptionHistoryHeaderRequestPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistoryHeader,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // CRC over the first 62 bytes of the header request.
                    readConsumptionHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryHeaderRequestPacket.ToByteArray());

                    var readConsumptionHistoryHeaderResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parsed as the V2 weekly consumption header.
                    var consumptionHistoryHeaderResponse = V2.tsWeeklyConsumptionHistoryHeader.CreateFromByteArray(readConsumptionHistoryHeaderResponsePacket.Data);
                    // Literal version expected under protocol 2.
                    if (consumptionHistoryHeaderResponse.HistoryVersion != 1)
                    {
                        throw new Exception("Weekly Consumption history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (consumptionHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(consumptionHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Weekly Consumption history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (consumptionHistoryHeaderResponse.HistoryTotalSizeBytes != (consumptionHistoryHeaderResponse.HistoryTotalNumEntries * consumptionHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Weekly Consumption history total size does not match reported totaled entry size for the number entries");
                    }
                    // The weekly entry has its own literal size, different from the daily and
                    // delivery ones.
                    if (consumptionHistoryHeaderResponse.HistoryEntrySizeBytes != 45)
                    {
                        throw new Exception("Weekly Consumption history total size does not match expected size");
                    }

                    var readConsumptionHistoryRequestPacket = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistory,
                        ProtocolVersion = 2,
                        CRC = 0
                    };
                    // Reused request body for all pages.
                    var readConsumptionHistoryRequest = new V2.tsPrefComReadWeeklyConsumptionHistory
                    {
                        Offset = 0,
                        NumBytes = V2.READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // One entry short of the header total, as in the other V2 branches. For
                    // example, 450 bytes of 45-byte entries pages 405 bytes, giving 9 entries.
                    var consumptionsToRead = totalBytesToRead - Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryEntrySizeBytes);
                    // Full pages before the remainder.
                    var totalPacketsToSend = consumptionsToRead / V2.READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = consumptionsToRead % V2.READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    // Adds the remainder page when needed.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Page count as the progress Total.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Remainder-sized last request.
                            readConsumptionHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset derived from the page number.
                        readConsumptionHistoryRequest.Offset = (ushort)(V2.READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Request serialized into Data.
                        readConsumptionHistoryRequestPacket.Data = readConsumptionHistoryRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                        // Recomputed CRC for each page.
                        readConsumptionHistoryRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Weekly Consumption History", Convert.ToDouble(packetNumber));
                        // Awaited exchange for this page.
                        readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryRequestPacket.ToByteArray());
                        var readConsumptionHistoryResponsePacket = V2.tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readConsumptionHistoryResponse = V2.tsPrefComReadWeeklyConsumptionHistory.CreateFromByteArray(readConsumptionHistoryResponsePacket.Data);

                        // Appends exactly the requested count.
                        totalBytesRead.AddRange(readConsumptionHistoryResponse.Bytes.Take(readConsumptionHistoryRequest.NumBytes));
                    }
                    // Split at the entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // Up to CalCount entries become WeeklyConsumptionHistory objects.
                    consumptionHistories = historyByteEntries.Take(consumptionHistoryHeaderResponse.CalCount).Select(V2.tsWeeklyConsumptionHistoryEntry.CreateFromByteArray).Select(consumptionHistoryEntry => new WeeklyConsumptionHistory(consumptionHistoryEntry)).ToList();
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Protocol 3 weekly consumption path.
                    List<byte> totalBytesRead = new List<byte>();
                    var readConsumptionHistoryHeaderRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC assigned last over the first 62 bytes.
                    readConsumptionHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryHeaderRequestPacket.ToByteArray());

                    var readConsumptionHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parsed as the V3 weekly consumption header.
                    var consumptionHistoryHeaderResponse = tsWeeklyConsumptionHistoryHeader.CreateFromByteArray(readConsumptionHistoryHeaderResponsePacket.Data);
                    // Compared against WEEKLY_CONSUMPTION_HISTORY_VERSION.
                    if (consumptionHistoryHeaderResponse.HistoryVersion != WEEKLY_CONSUMPTION_HISTORY_VERSION)
                    {
                        throw new Exception("Weekly Consumption history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (consumptionHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(consumptionHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Weekly Consumption history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (consumptionHistoryHeaderResponse.HistoryTotalSizeBytes != (consumptionHistoryHeaderResponse.HistoryTotalNumEntries * consumptionHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Weekly Consumption history total size does not match reported totaled entry size for the number entries");
                    }
                    // Entry size must equal SIZE_OF_tsWeeklyConsumptionHistoryEntry.
                    if (consumptionHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsWeeklyConsumptionHistoryEntry)
                    {
                        throw new Exception("Weekly Consumption history total size does not match expected size");
                    }

                    var readConsumptionHistoryRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadWeeklyConsumptionHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readConsumptionHistoryRequest = new tsPrefComReadWeeklyConsumptionHistory
                    {
                        Offset = 0,
                        NumBytes = READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // The full byte total is paged.
                    var totalPacketsToSend = totalBytesToRead / READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE;
                    // Extra page for any remainder.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Only the final page shrinks.
                            readConsumptionHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset derived from the page number.
                        readConsumptionHistoryRequest.Offset = (ushort)(READ_WEEKLY_CONSUMPTION_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Request bytes become the packet Data.
                        readConsumptionHistoryRequestPacket.Data = readConsumptionHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // Fresh CRC for each page.
                        readConsumptionHistoryRequestPacket.CRC = CRC16.CRCrev16(readConsumptionHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Weekly Consumption History", Convert.ToDouble(packetNumber));
                        // Awaited exchange for this page.
                        readBuffer = await Connection.Port.SendReceive(readConsumptionHistoryRequestPacket.ToByteArray());
                        var readConsumptionHistoryResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readConsumptionHistoryResponse = tsPrefComReadWeeklyConsumptionHistory.CreateFromByteArray(readConsumptionHistoryResponsePacket.Data);

                        // Appends exactly the requested count.
                        totalBytesRead.AddRange(readConsumptionHistoryResponse.Bytes.Take(readConsumptionHistoryRequest.NumBytes));
                    }
                    // Split at the checked entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(consumptionHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // Up to CalCount entries become WeeklyConsumptionHistory objects.
                    consumptionHistories = historyByteEntries.Take(consumptionHistoryHeaderResponse.CalCount).Select(tsWeeklyConsumptionHistoryEntry.CreateFromByteArray).Select(consumptionHistoryEntry => new WeeklyConsumptionHistory(consumptionHistoryEntry)).ToList();
                }

                // Empty for protocol versions other than 2 and 3.
                return consumptionHistories;
            }, false);
        }

        /// <summary>
        /// Downloads the HD-A2 test log, which is read only under protocol 3, with the shared
        /// header check and paged read. Each entry becomes an HDA2TestHistory.
        /// </summary>
        public async Task<List<HDA2TestHistory>> ReadHDA2TestHistory(ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () => {
                var HDA2Histories = new List<HDA2TestHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Protocol 2 throws NotImplementedException inside the I/O delegate.
                    throw new NotImplementedException("Reading HD-A2 test histories for connections using protocol version 2 has not been implemented");
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Buffer for the pages, in offset order.
                    List<byte> totalBytesRead = new List<byte>();
                    var readHDA2HistoryHeaderRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadHDA2TestHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC over the first 62 bytes, set last.
                    readHDA2HistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readHDA2HistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readHDA2HistoryHeaderRequestPacket.ToByteArray());

                    var readHDA2HistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parsed as the HD-A2 test history header.
                    var HDA2HistoryHeaderResponse = tsHDA2TestHistoryHeader.CreateFromByteArray(readHDA2HistoryHeaderResponsePacket.Data);
                    // Compared against HDA2_TEST_HISTORY_VERSION.
                    if (HDA2HistoryHeaderResponse.HistoryVersion != HDA2_TEST_HISTORY_VERSION)
                    {
                        throw new Exception("HDA2 history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (HDA2HistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(HDA2HistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("HDA2 history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (HDA2HistoryHeaderResponse.HistoryTotalSizeBytes != (HDA2HistoryHeaderResponse.HistoryTotalNumEntries * HDA2HistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("HDA2 history total size does not match reported totaled entry size for the number entries");
                    }
                    // Entry size must equal SIZE_OF_tsHDA2TestHistoryEntry.
                    if (HDA2HistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsHDA2TestHistoryEntry)
                    {
                        throw new Exception("HDA2 history total size does not match expected size");
                    }

                    var readHDA2HistoryRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadHDA2TestHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readHDA2HistoryRequest = new tsPrefComReadHDA2TestHistory
                    {
                        Offset = 0,
                        NumBytes = READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(HDA2HistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Whole pages of READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE bytes.
                    var totalPacketsToSend = totalBytesToRead / READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE;
                    // One more page when a remainder is left.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Total is the number of pages.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Final page asks only for the remainder.
                            readHDA2HistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset derived from the page number.
                        readHDA2HistoryRequest.Offset = (ushort)(READ_HDA2_TEST_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Serialized request placed into Data.
                        readHDA2HistoryRequestPacket.Data = readHDA2HistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // CRC recomputed after Data changes.
                        readHDA2HistoryRequestPacket.CRC = CRC16.CRCrev16(readHDA2HistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading HD-A2 Test History", Convert.ToDouble(packetNumber));
                        // Awaited exchange for this page.
                        readBuffer = await Connection.Port.SendReceive(readHDA2HistoryRequestPacket.ToByteArray());
                        var readHDA2HistoryResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readHDA2HistoryResponse = tsPrefComReadHDA2TestHistory.CreateFromByteArray(readHDA2HistoryResponsePacket.Data);

                        // Appends exactly the requested count from each reply.
                        totalBytesRead.AddRange(readHDA2HistoryResponse.Bytes.Take(readHDA2HistoryRequest.NumBytes));
                    }
                    // Split at the entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(HDA2HistoryHeaderResponse.HistoryEntrySizeBytes));
                    // HDA2TestHistoryCount caps the number of entries returned.
                    HDA2Histories = historyByteEntries.Take(HDA2HistoryHeaderResponse.HDA2TestHistoryCount).Select(tsHDA2TestHistoryEntry.CreateFromByteArray).Select(HDA2HistoryEntry => new HDA2TestHistory(HDA2HistoryEntry)).ToList();
                }

                // Empty for protocol versions other than 2 and 3.
                return HDA2Histories;
            }, false);
        }

        /// <summary>
        /// Downloads the blowdown log, which is read only under protocol 3, with the shared header
        /// check and paged read. Each entry becomes a BlowdownHistory.
        /// </summary>
        public async Task<List<BlowdownHistory>> ReadBlowdownHistory(ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () => {
                var blowdownHistories = new List<BlowdownHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Protocol 2 throws NotImplementedException inside the I/O delegate.
                    throw new NotImplementedException("Reading blowdown histories for connections using protocol version 2 has not been implemented");
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Buffer for the pages.
                    List<byte> totalBytesRead = new List<byte>();
                    var readBlowdownHistoryHeaderRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadBlowdownHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC over the first 62 bytes, set last.
                    readBlowdownHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readBlowdownHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readBlowdownHistoryHeaderRequestPacket.ToByteArray());

                    var readBlowdownHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parsed as the blowdown history header.
                    var blowdownHistoryHeaderResponse = tsBlowdownHistoryHeader.CreateFromByteArray(readBlowdownHistoryHeaderResponsePacket.Data);
                    // Compared against BLOWDOWN_HISTORY_VERSION.
                    if (blowdownHistoryHeaderResponse.HistoryVersion != BLOWDOWN_HISTORY_VERSION)
                    {
                        throw new Exception("Blowdown history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (blowdownHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(blowdownHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Blowdown history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (blowdownHistoryHeaderResponse.HistoryTotalSizeBytes != (blowdownHistoryHeaderResponse.HistoryTotalNumEntries * blowdownHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Blowdown history total size does not match reported totaled entry size for the number entries");
                    }
                    // Entry size must equal SIZE_OF_tsBlowdownHistoryEntry.
                    if (blowdownHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsBlowdownHistoryEntry)
                    {
                        throw new Exception("Blowdown history total size does not match expected size");
                    }

                    var readBlowdownHistoryRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadBlowdownHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readBlowdownHistoryRequest = new tsPrefComReadBlowdownHistory
                    {
                        Offset = 0,
                        NumBytes = READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(blowdownHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Whole pages of READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE bytes.
                    var totalPacketsToSend = totalBytesToRead / READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE;
                    // One more page when a remainder is left.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Page count as the progress Total.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Remainder-sized last request.
                            readBlowdownHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset derived from the page number.
                        readBlowdownHistoryRequest.Offset = (ushort)(READ_BLOWDOWN_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Request bytes become the packet Data.
                        readBlowdownHistoryRequestPacket.Data = readBlowdownHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // Recomputed CRC for each page.
                        readBlowdownHistoryRequestPacket.CRC = CRC16.CRCrev16(readBlowdownHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Blowdown History", Convert.ToDouble(packetNumber));
                        // Awaited exchange for this page.
                        readBuffer = await Connection.Port.SendReceive(readBlowdownHistoryRequestPacket.ToByteArray());
                        var readBlowdownHistoryResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readBlowdownHistoryResponse = tsPrefComReadHDA2TestHistory.CreateFromByteArray(readBlowdownHistoryResponsePacket.Data);

                        // Keeps the requested count from each reply.
                        totalBytesRead.AddRange(readBlowdownHistoryResponse.Bytes.Take(readBlowdownHistoryRequest.NumBytes));
                    }
                    // Split at the entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(blowdownHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // BlowdownCount caps the number of entries returned.
                    blowdownHistories = historyByteEntries.Take(blowdownHistoryHeaderResponse.BlowdownCount).Select(tsBlowdownHistoryEntry.CreateFromByteArray).Select(blowdownHistoryEntry => new BlowdownHistory(blowdownHistoryEntry)).ToList();
                }
                // Empty for protocol versions other than 2 and 3.
                return blowdownHistories;
            }, false);
        }

        /// <summary>
        /// Downloads the cycle log, which is read only under protocol 3. Each entry becomes a
        /// CycleHistory built with the passed configuration.
        /// </summary>
        public async Task<List<CycleHistory>> ReadCycleHistory(Configuration configuration, ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () => {
                var cycleHistories = new List<CycleHistory>();

                if (Connection.ProtocolVersion == 2)
                {
                    // Protocol 2 throws NotImplementedException inside the I/O delegate.
                    throw new NotImplementedException("Reading cycle histories for connections using protocol version 2 has not been implemented");
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // Buffer for the pages.
                    List<byte> totalBytesRead = new List<byte>();
                    var readCycleHistoryHeaderRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadCycleHistoryHeader,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    // CRC over the first 62 bytes, set last.
                    readCycleHistoryHeaderRequestPacket.CRC = CRC16.CRCrev16(readCycleHistoryHeaderRequestPacket.ToByteArray().Take(62).ToArray());
                    byte[] readBuffer = await Connection.Port.SendReceive(readCycleHistoryHeaderRequestPacket.ToByteArray());

                    var readCycleHistoryHeaderResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                    // Parsed as the cycle history header.
                    var cycleHistoryHeaderResponse = tsCycleHistoryHeader.CreateFromByteArray(readCycleHistoryHeaderResponsePacket.Data);
                    // Compared against CYCLE_HISTORY_VERSION.
                    if (cycleHistoryHeaderResponse.HistoryVersion != CYCLE_HISTORY_VERSION)
                    {
                        throw new Exception("Cycle history version incorrect");
                    }
                    // Header self-check on its first 14 bytes.
                    if (cycleHistoryHeaderResponse.HeaderCRC != CRC16.CRCrev16(cycleHistoryHeaderResponse.ToByteArray().Take(14).ToArray()))
                    {
                        throw new Exception("Cycle history header CRC invalid");
                    }
                    // Byte total must equal entry count × entry size.
                    if (cycleHistoryHeaderResponse.HistoryTotalSizeBytes != (cycleHistoryHeaderResponse.HistoryTotalNumEntries * cycleHistoryHeaderResponse.HistoryEntrySizeBytes))
                    {
                        throw new Exception("Cycle history total size does not match reported totaled entry size for the number entries");
                    }
                    // Entry size must equal SIZE_OF_tsCycleHistoryEntry.
                    if (cycleHistoryHeaderResponse.HistoryEntrySizeBytes != SIZE_OF_tsCycleHistoryEntry)
                    {
                        throw new Exception("Cycle history total size does not match expected size");
                    }

                    var readCycleHistoryRequestPacket = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadCycleHistory,
                        ProtocolVersion = 3,
                        CRC = 0
                    };
                    var readCycleHistoryRequest = new tsPrefComReadCycleHistory
                    {
                        Offset = 0,
                        NumBytes = READ_CYCLE_HISTORY_DATA_MAX_SIZE
                    };
                    var totalBytesToRead = Convert.ToInt32(cycleHistoryHeaderResponse.HistoryTotalSizeBytes);
                    // Whole pages of READ_CYCLE_HISTORY_DATA_MAX_SIZE bytes.
                    var totalPacketsToSend = totalBytesToRead / READ_CYCLE_HISTORY_DATA_MAX_SIZE;
                    var lastPacketSize = totalBytesToRead % READ_CYCLE_HISTORY_DATA_MAX_SIZE;
                    // One more page when a remainder is left.
                    if (lastPacketSize > 0)
                    {
                        totalPacketsToSend++;
                    }

                    if (progressReporter != null)
                    {
                        // Page count as the progress Total.
                        progressReporter.Total = Convert.ToDouble(totalPacketsToSend);
                    }
                    for (int packetNumber = 1; packetNumber <= totalPacketsToSend; packetNumber++)
                    {
                        if (packetNumber == totalPacketsToSend && lastPacketSize > 0)
                        {
                            // Remainder-sized last request.
                            readCycleHistoryRequest.NumBytes = Convert.ToByte(lastPacketSize);
                        }
                        // Offset derived from the page number.
                        readCycleHistoryRequest.Offset = (ushort)(READ_CYCLE_HISTORY_DATA_MAX_SIZE * (packetNumber - 1));
                        // Request bytes become the packet Data.
                        readCycleHistoryRequestPacket.Data = readCycleHistoryRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                        // Recomputed CRC for each page.
                        readCycleHistoryRequestPacket.CRC = CRC16.CRCrev16(readCycleHistoryRequestPacket.ToByteArray().Take(62).ToArray());

                        progressReporter?.Report("Reading Cycle History", Convert.ToDouble(packetNumber));
                        // Awaited exchange for this page.
                        readBuffer = await Connection.Port.SendReceive(readCycleHistoryRequestPacket.ToByteArray());
                        var readCycleHistoryResponsePacket = tsPrefComPacket.CreateFromByteArray(readBuffer);
                        var readCycleHistoryResponse = tsPrefComReadHDA2TestHistory.CreateFromByteArray(readCycleHistoryResponsePacket.Data);

                        // Keeps the requested count from each reply.
                        totalBytesRead.AddRange(readCycleHistoryResponse.Bytes.Take(readCycleHistoryRequest.NumBytes));
                    }
                    // Split at the entry size.
                    var historyByteEntries = totalBytesRead.ToArray().Segment(Convert.ToInt32(cycleHistoryHeaderResponse.HistoryEntrySizeBytes));
                    // CycleCount caps the number of entries, and each CycleHistory also receives
                    // the configuration.
                    cycleHistories = historyByteEntries.Take(cycleHistoryHeaderResponse.CycleCount).Select(tsCycleHistoryEntry.CreateFromByteArray).Select(cycleHistoryEntry => new CycleHistory(configuration, cycleHistoryEntry)).ToList();
                }
                // Empty for protocol versions other than 2 and 3.
                return cycleHistories;
            }, false);
        }

        /// <summary>
        /// Works out, from one item's value in one group, which other items must not be written at
        /// that same group index. It returns (index, target item ID) pairs that all carry
        /// itemByGroup.Key.Index. An item whose ID has no rule, or whose value matches no case,
        /// yields an empty list. The write methods call it once per (group, item) pair across the
        /// whole tree.
        /// </summary>
        public List<KeyValuePair<int, string>> GetItemsToDisable(KeyValuePair<Group, Item> itemByGroup, Configuration configuration)
        {
            var itemsToDisable = new List<KeyValuePair<int, string>>();
            // Stays empty when the value cannot be resolved, and an empty value matches none of
            // the codes below.
            var value = String.Empty;
            // An enum item stores a position as text. The position picks an entry from
            // configuration.GetEnumeration, and that entry's Key is the code compared below. For
            // example, stored text "2" with keys A, B, C gives C.
            if (!string.IsNullOrEmpty(itemByGroup.Value.EnumType))
            {
                // An empty slot leaves value empty, so no rule fires for it.
                if (!string.IsNullOrEmpty(itemByGroup.Value.ActualValue[itemByGroup.Key.Index]))
                {
                    int index;
                    // Text that does not parse as an int leaves value empty. ElementAt throws
                    // ArgumentOutOfRangeException for a position outside the enumeration,
                    // including a negative one.
                    if (int.TryParse(itemByGroup.Value.ActualValue[itemByGroup.Key.Index], out index))
                    {
                        value = configuration.GetEnumeration(itemByGroup.Value).ToList().ElementAt(index).Key;
                    }
                }
            }
            else if (itemByGroup.Value.ValueType == "STRING")
            {
                // A STRING item keeps its whole text in slot 0, whatever the group index.
                value = itemByGroup.Value.ActualValue.ElementAt(0);
            }
            else
            {
                // Other items use the slot for this group. ElementAt throws if ActualValue has
                // fewer than Index + 1 entries.
                value = itemByGroup.Value.ActualValue.ElementAt(itemByGroup.Key.Index);
            }

            // The two tank-type rules have the same shape, and each names only items carrying its
            // own tank prefix. The comparisons are exact and case-sensitive, so a code with
            // different casing disables nothing.
            if (itemByGroup.Value.ID == "apD4B_TANK1Type")
            {
                // These two codes disable six items.
                if (value == "FLATHORZ" || value == "DISHHORZ")
                {
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1ObroundHeight"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1NumTanksInParallel"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1FullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1VolumeAtFullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StickInchesDiff"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StickVol"));
                }
                else if (value == "HOBROUND" || value == "VOBROUND")
                {
                    // These two codes also disable six items. FullDepth, VolumeAtFullDepth,
                    // StickInchesDiff and StickVol overlap with the previous case.
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1Diameter"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StraightLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1FullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1VolumeAtFullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StickInchesDiff"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StickVol"));
                }
                else if (value == "LINVERT")
                {
                    // This code disables eight items, the largest set in the TANK1 rule.
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1Diameter"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1OverallLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StraightLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1ObroundWidth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1ObroundHeight"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1NumTanksInParallel"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StickInchesDiff"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StickVol"));
                }
                else if (value == "STIKCHRT")
                {
                    // Six items here. Unlike the previous case, StickInchesDiff and StickVol stay
                    // writable.
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1Diameter"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1OverallLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1StraightLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1ObroundWidth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1ObroundHeight"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK1NumTanksInParallel"));
                }
            }
            else if (itemByGroup.Value.ID == "apD4B_TANK2Type")
            {
                // Mirrors the TANK1 rules case for case with TANK2 item IDs, so the two lists are
                // only consistent while they are kept in step by hand.
                if (value == "FLATHORZ" || value == "DISHHORZ")
                {
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2ObroundHeight"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2NumTanksInParallel"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2FullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2VolumeAtFullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StickInchesDiff"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StickVol"));
                }
                else if (value == "HOBROUND" || value == "VOBROUND")
                {
                    // Same six-item set as the TANK1 counterpart.
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2Diameter"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StraightLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2FullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2VolumeAtFullDepth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StickInchesDiff"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StickVol"));
                }
                else if (value == "LINVERT")
                {
                    // Same eight-item set as the TANK1 counterpart.
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2Diameter"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2OverallLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StraightLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2ObroundWidth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2ObroundHeight"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2NumTanksInParallel"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StickInchesDiff"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StickVol"));
                }
                else if (value == "STIKCHRT")
                {
                    // Same six-item set as the TANK1 counterpart.
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2Diameter"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2OverallLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2StraightLength"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2ObroundWidth"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2ObroundHeight"));
                    itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_TANK2NumTanksInParallel"));
                }
            }
            // A plain if rather than else-if. Since the three IDs differ, at most one rule block
            // applies to any given item.
            if (itemByGroup.Value.ID == "apD4B_TANKAinFunc")
            {
                // The switch compares the resolved code as an exact string. Any code not named in
                // a case falls through with nothing added.
                switch (value)
                {
                    // Each of these eleven codes disables apD4B_INPUTAt4ma and apD4B_INPUTAt20ma
                    // at this group index.
                    case "LVLWF7":
                    case "LVLWF12":
                    case "LVLUL18":
                    case "HEADHL7":
                    case "HEADHL15":
                    case "LKHDA2":
                    case "LKCONTAC":
                    case "FILALMLS":
                    case "FILALMAS":
                    case "VENTLS":
                    case "LOWLS":
                        itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_INPUTAt4ma"));
                        itemsToDisable.Add(new KeyValuePair<int, string>(itemByGroup.Key.Index, "apD4B_INPUTAt20ma"));
                        break;
                    // These three codes, like any code that is not listed, leave both input items
                    // writable.
                    case "LVLOTHER":
                    case "HEADOTHER":
                    case "LVLWATER":
                        break;
                }
            }
            // Can hold duplicates only if the same target were added twice, which no single case
            // above does.
            return itemsToDisable;
        }

        /// <summary>
        /// Reads one item from the device with one request per offset, from 0 to Count - 1, and
        /// returns the values as text. A STRING item comes back as a single string built from one
        /// byte per offset, ending at the first zero byte. Any other item comes back as Count
        /// strings, each converted from four reply bytes.
        /// </summary>
        public async Task<List<string>> ReadItemValue(Item item, Configuration configuration, ProgressReporter progressReporter = null)
        {
            return await Serial.RunIO(async () =>
            {
                // The two protocol branches differ only in the structures and the packet data size
                // they use.
                if (Connection.ProtocolVersion == 2)
                {
                    var packet = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadItem,
                        ProtocolVersion = 2,
                        Data = null,
                        CRC = 0
                    };
                    // The identity fields are copied from Connection.DeviceIDPacket cast with as
                    // to tsPrefComIDPacketBaseV2thru_. That cast yields null for any other type,
                    // and reading a field through null throws NullReferenceException.
                    var pcReadItemRequest = new V2.tsPrefComReadItem
                    {
                        AppFirmwareHardwareID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppFirmwareHardwareID,
                        AppModelID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelID,
                        AppModelItemMapVersion = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelItemMapVersion,
                        ItemClass = (V2.teItemClass)item.GetItemClass(),
                        ItemID = (ushort)configuration.GenerateItemID(item),
                        Offset = 0 // offset reset
                    };
                    // A STRING item is read one character per request.
                    if (item.ValueType == "STRING")
                    {
                        var bytesRead = new List<byte>();
                        for (int i = 0; i < item.Count; i++)
                        {
                            // Only Offset changes between requests; the rest of the request body
                            // stays as built above.
                            pcReadItemRequest.Offset = (ushort)i;
                            // Data and CRC are rebuilt for each offset, with the CRC over the
                            // first 62 serialized bytes.
                            packet.Data = pcReadItemRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());
                            // The byte at position 10 of the raw reply is taken as this offset's
                            // character.
                            byte byteRead = readBuffer.ElementAt(10);
                            // A zero byte ends the string early and no further requests are made,
                            // so at most Count bytes are collected. For example, Count 8 with
                            // replies A, B, 0 stops after three requests and converts two bytes.
                            if (byteRead > 0)
                            {
                                bytesRead.Add(byteRead);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // Always a one-element list, which ReadConfiguration joins into slot 0.
                        return new List<string>() { item.ConvertBytesToString(bytesRead.ToArray()) };
                    }
                    else
                    {
                        // One entry per offset, in offset order, so index i of the result matches
                        // slot i of ActualValue.
                        var itemValues = new List<string>();
                        for (int i = 0; i < item.Count; i++)
                        {
                            // Each offset is one request/reply exchange, awaited in turn.
                            pcReadItemRequest.Offset = (ushort)i;
                            packet.Data = pcReadItemRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());
                            // Four bytes from position 10 of the raw reply go to
                            // ConvertBytesToString, which gives this item's text form.
                            var valueBytes = readBuffer.Skip(10).Take(4).ToArray();
                            itemValues.Add(item.ConvertBytesToString(valueBytes));
                        }
                        return itemValues;
                    }
                }
                else if (Connection.ProtocolVersion == 3)
                {
                    // The protocol 3 path has the same request sequence, built with the V3
                    // structures.
                    var packet = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComReadItem,
                        ProtocolVersion = 3,
                        Data = null,
                        CRC = 0
                    };
                    // Identity fields again come from the as-cast of DeviceIDPacket.
                    var pcReadItemRequest = new tsPrefComReadItem
                    {
                        AppFirmwareHardwareID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppFirmwareHardwareID,
                        AppModelID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelID,
                        AppModelItemMapVersion = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelItemMapVersion,
                        ItemClass = (teItemClass)item.GetItemClass(),
                        ItemID = (ushort)configuration.GenerateItemID(item),
                        Offset = 0 // offset reset
                    };
                    if (item.ValueType == "STRING")
                    {
                        var bytesRead = new List<byte>();
                        for (int i = 0; i < item.Count; i++)
                        {
                            // Only Offset changes per request.
                            pcReadItemRequest.Offset = (ushort)i;
                            packet.Data = pcReadItemRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());
                            // The character comes from position 10 of the raw reply.
                            byte byteRead = readBuffer.ElementAt(10);
                            // A zero byte ends the string and stops further requests.
                            if (byteRead > 0)
                            {
                                bytesRead.Add(byteRead);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // One-element list holding the converted string.
                        return new List<string>() { item.ConvertBytesToString(bytesRead.ToArray()) };
                    }
                    else
                    {
                        var itemValues = new List<string>();
                        for (int i = 0; i < item.Count; i++)
                        {
                            // Offset i carries value slot i.
                            pcReadItemRequest.Offset = (ushort)i;
                            packet.Data = pcReadItemRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());
                            // Four bytes from position 10 are converted to text.
                            var valueBytes = readBuffer.Skip(10).Take(4).ToArray();
                            itemValues.Add(item.ConvertBytesToString(valueBytes));
                        }
                        return itemValues;
                    }
                }
                else
                {
                    // Any other protocol version reads nothing and returns an empty list.
                    return new List<string>();
                }
            }, false);
        }

        /// <summary>
        /// Writes an item to the device one offset per request and returns one message per write
        /// the device reports as failed, formatted as "Description: message". Non-STRING items skip
        /// offsets listed in indicesToIgnore and offsets with no ActualValue entry. STRING items
        /// send every offset from 0 to Count - 1 and take no notice of that list. Protocol versions
        /// other than 2 and 3 send nothing and return an empty list.
        /// </summary>
        public async Task<List<string>> WriteItemValue(Item item, Configuration configuration, List<int> indicesToIgnore = null, ProgressReporter progressReporter = null)
        {
            // A null list becomes empty, so the Contains checks below need no null test.
            if (indicesToIgnore == null) indicesToIgnore = new List<int>() { };
            return await Serial.RunIO(async () =>
            {
                var errorMessages = new List<string>();
                if (Connection.ProtocolVersion == 2)
                {
                    var packet = new V2.tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComWriteItem,
                        ProtocolVersion = 2,
                        Data = null,
                        CRC = 0
                    };
                    // SkipResponse and SkipRuleCheck go out as 0 on every write, and only Offset
                    // and Value change between requests.
                    var writeItemRequest = new V2.tsPrefComWriteItem
                    {
                        AppFirmwareHardwareID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppFirmwareHardwareID,
                        AppModelID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelID,
                        AppModelItemMapVersion = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelItemMapVersion,
                        ItemClass = (V2.teItemClass)item.GetItemClass(),
                        ItemID = (ushort)configuration.GenerateItemID(item),
                        Offset = 0, // offset reset
                        Value = 0,
                        SkipResponse = 0,
                        SkipRuleCheck = 0
                    };
                    if (item.ValueType == "STRING")
                    {
                        // The whole string sits in slot 0, and each character is sent at its own
                        // offset.
                        var inStr = item.ActualValue[0];
                        for (int i = 0; i < item.Count; i++)
                        {
                            writeItemRequest.Offset = (ushort)i;
                            // A zeroed four-byte buffer is used past the end of the string, so the
                            // remaining offsets are written as 0. For example, Count 8 and text
                            // "ABC" sends three characters and then five zeros.
                            var bytesToWrite = new byte[4];
                            if (i < inStr.Length)
                            {
                                // ConvertStringToBytes receives the single character.
                                // BitConverter.ToUInt32 below reads its first four bytes and
                                // throws if fewer come back.
                                bytesToWrite = item.ConvertStringToBytes(inStr.ElementAt(i).ToString());
                            }
                            // BitConverter builds Value from the four bytes in the machine's byte
                            // order.
                            writeItemRequest.Value = BitConverter.ToUInt32(bytesToWrite);
                            packet.Data = writeItemRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                            // The CRC is recomputed over the first 62 bytes after Data is
                            // replaced.
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            // Each offset waits for its own reply before the next one is sent.
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());

                            var writeItemResponsePacket = new V2.tsPrefComPacket();
                            var writeItemResponse = new V2.tsPrefComWriteItemResponse();
                            // The raw reply is parsed into a packet, then its Data into a
                            // write-item response.
                            writeItemResponsePacket.FromByteArray(readBuffer);
                            writeItemResponse.FromByteArray(writeItemResponsePacket.Data);

                            // A non-zero WriteFailed records the device's null-terminated message
                            // and the loop moves on to the next offset; nothing is thrown.
                            if (writeItemResponse.WriteFailed > 0)
                            {
                                errorMessages.Add($"{item.Description}: {writeItemResponse.Message.ToNullTerminatedString()}");
                            }
                        }
                    }
                    else
                    {
                        // Non-STRING items write each slot at the offset equal to its index.
                        for (int i = 0; i < item.Count; i++)
                        {
                            // Offsets past the end of ActualValue are skipped, as are offsets that
                            // another item's rule disabled for this item. The device keeps
                            // whatever it already holds in those slots.
                            if (i >= item.ActualValue.Count || indicesToIgnore.Contains(i)) continue;
                            writeItemRequest.Offset = (ushort)i;
                            // Each slot's text goes through ConvertStringToBytes, and its first
                            // four bytes become Value.
                            var val = item.ConvertStringToBytes(item.ActualValue.ElementAt(i));
                            writeItemRequest.Value = BitConverter.ToUInt32(val);
                            packet.Data = writeItemRequest.ToByteArray().ExtendTo(V2.PREFCOM_PACKET_DATA_SIZE, 0);
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            // One awaited exchange per written slot.
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());

                            var writeItemResponsePacket = new V2.tsPrefComPacket();
                            var writeItemResponse = new V2.tsPrefComWriteItemResponse();
                            writeItemResponsePacket.FromByteArray(readBuffer);
                            writeItemResponse.FromByteArray(writeItemResponsePacket.Data);

                            if (writeItemResponse.WriteFailed > 0)
                            {
                                // The message pairs the item's Description with the device's text.
                                errorMessages.Add($"{item.Description}: {writeItemResponse.Message.ToNullTerminatedString()}");
                            }
                        }
                    }
                }
                else if (Connection.ProtocolVersion == 3)
                {                    
                    // The protocol 3 path uses the same write sequence with the V3 request
                    // structures.
                    var packet = new tsPrefComPacket
                    {
                        PacketType = tePrefComPacketTypes.ePrefComWriteItem,
                        ProtocolVersion = 3,
                        Data = null,
                        CRC = 0
                    };
                    // Identity fields come from the as-cast of DeviceIDPacket, and the skip flags
                    // are sent as 0.
                    var writeItemRequest = new tsPrefComWriteItem
                    {
                        AppFirmwareHardwareID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppFirmwareHardwareID,
                        AppModelID = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelID,
                        AppModelItemMapVersion = (Connection.DeviceIDPacket as tsPrefComIDPacketBaseV2thru_).AppModelItemMapVersion,
                        ItemClass = (teItemClass)item.GetItemClass(),
                        ItemID = (ushort)configuration.GenerateItemID(item),
                        Offset = 0, // offset reset
                        Value = 0,
                        SkipResponse = 0,
                        SkipRuleCheck = 0
                    };
                    if (item.ValueType == "STRING")
                    {
                        // Slot 0 holds the whole string.
                        var inStr = item.ActualValue[0];
                        for (int i = 0; i < item.Count; i++)
                        {
                            writeItemRequest.Offset = (ushort)i;
                            // Zero value for offsets past the end of the text.
                            var bytesToWrite = new byte[4];
                            if (i < inStr.Length)
                            {
                                // A one-character string is converted for this offset.
                                bytesToWrite = item.ConvertStringToBytes(inStr.ElementAt(i).ToString());
                            }
                            // Value is built from the first four converted bytes.
                            writeItemRequest.Value = BitConverter.ToUInt32(bytesToWrite);
                            packet.Data = writeItemRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                            // CRC recomputed after Data changes.
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());

                            var writeItemResponsePacket = new V2.tsPrefComPacket();
                            var writeItemResponse = new V2.tsPrefComWriteItemResponse();
                            writeItemResponsePacket.FromByteArray(readBuffer);
                            writeItemResponse.FromByteArray(writeItemResponsePacket.Data);

                            // A failed write is recorded and the loop continues.
                            if (writeItemResponse.WriteFailed > 0)
                            {
                                errorMessages.Add($"{item.Description}: {writeItemResponse.Message.ToNullTerminatedString()}");
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < item.Count; i++)
                        {
                            // Skips missing slots and slots named in indicesToIgnore.
                            if (i >= item.ActualValue.Count || indicesToIgnore.Contains(i)) continue;
                            writeItemRequest.Offset = (ushort)i;
                            // Converts slot i's text to bytes for Value.
                            var val = item.ConvertStringToBytes(item.ActualValue.ElementAt(i));
                            writeItemRequest.Value = BitConverter.ToUInt32(val);
                            packet.Data = writeItemRequest.ToByteArray().ExtendTo(PREFCOM_PACKET_DATA_SIZE, 0);
                            packet.CRC = CRC16.CRCrev16(packet.ToByteArray().Take(62).ToArray());
                            // Awaited exchange for this slot.
                            byte[] readBuffer = await Connection.Port.SendReceive(packet.ToByteArray());

                            var writeItemResponsePacket = new V2.tsPrefComPacket();
                            var writeItemResponse = new V2.tsPrefComWriteItemResponse();
                            writeItemResponsePacket.FromByteArray(readBuffer);
                            writeItemResponse.FromByteArray(writeItemResponsePacket.Data);

                            if (writeItemResponse.WriteFailed > 0)
                            {
                                // Adds the item's Description and the device's message.
                                errorMessages.Add($"{item.Description}: {writeItemResponse.Message.ToNullTerminatedString()}");
                            }
                        }
                    }
                }
                // Messages from all offsets written. The list is empty when every write succeeded
                // and also when nothing was sent.
                return errorMessages;
            }, false);
        }

        #endregion Methods
    }
}
