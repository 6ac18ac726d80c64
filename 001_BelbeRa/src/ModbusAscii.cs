/*
 * Talks Modbus ASCII to a single device over a serial port: each request is built as a PDU,
 * wrapped by FmtIntoAscii into a framed, LRC-checked hex text ADU, and sent through
 * USBSerial.Serial.OBTERENSendReceive, and the reply is decoded back to a PDU by ConvertFromAscii.
 * Callers use user-facing addresses, coils 1–9999 and registers 40001–49999, which each request
 * method shifts to the zero-based wire address. PollReadAny and PollsForAny/TryWritePoll sit on
 * top: they sort the addresses into register and coil groups, batch them into polls, and retry
 * failed polls with blocking sleeps. All calls share one port and one device address, and Close
 * leaves the instance unusable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;


namespace BelbeRa
{

    /// <summary>
    /// Holds the port from construction until Close; the constructor is the only place it is
    /// assigned, so after Close nulls it no further request can be sent.
    /// </summary>
    public class ModbusAscii
    {
        private SerialPort Port;
    

        /// <summary>
        /// Added to user addresses to get wire addresses: coil 1 becomes 0, and register 40001 +
        /// _nRegAddAdj becomes 0, so register 40010 goes out as 9.
        /// </summary>
        const int _nCoilAddAdj = -1;
        const int _nRegAddAdj = -40001;

        const byte _FuncReadCoils = 0x01;
        const byte _FuncReadRegs = 0x03;
        const byte _FuncWriteCoil = 0x05;
        const byte _FuncWriteReg = 0x06;
        const byte _FuncWriteCoils = 0x0F;
        const byte _FuncWriteRegs = 0x10;

        /// <summary>
        /// Legal range for the adjusted wire address; a coil passed as 0 becomes -1 and is rejected
        /// by this check.
        /// </summary>
        const int _nMinAdd = 0x0000;
        const int _nMaxAdd = 0xFFFF;

        private const int MinCoil = 1;
        private const int MaxCoil = 9999;

        private const int MinReg = 40001;
        private const int MaxReg = 49999;


        /// <summary>
        /// Written as the first byte of every outgoing ADU; ConvertFromAscii drops the reply's
        /// address byte without comparing it to this value.
        /// </summary>
        byte deviceAddress = 1;

        /// <summary>
        /// Overwrites the caller's port settings with 38400 baud, 8 data bits, no parity, one stop
        /// bit and RTS handshaking; it does not open the port.
        /// </summary>
        public ModbusAscii(SerialPort port)
        {
            Port = port;
            Port.BaudRate = 38400;
            Port.DataBits = 8;
            Port.StopBits = StopBits.One;
            Port.Parity = Parity.None;
            Port.Handshake = Handshake.RequestToSend;
        }
        public void Close()
        {
            Port.Close();
            Port = null;
        }
        public byte DeviceAddress
        {
            get { return deviceAddress; }
            set { deviceAddress = value; }
        }

        /// <summary>
        /// Builds the wire frame: device address plus PDU plus LRC, each byte as two ASCII hex
        /// chars, with ':' first and CR LF last, so n bytes give 2n+3 chars; a 5-byte PDU gives 7
        /// bytes and 17 chars.
        /// </summary>
        byte[] FmtIntoAscii(byte[] yModbusReqBuf)
        {
            byte[] yMBReqBuf_Ascii = null;
            // Any exception here is swallowed and null is returned, so callers pass null on to the
            // send call rather than seeing the cause.
            try
            {
                var yMBReqBufAduOrg = new byte[yModbusReqBuf.Length + 1];

                yMBReqBufAduOrg[0] = deviceAddress;
                Buffer.BlockCopy(yModbusReqBuf, 0, yMBReqBufAduOrg, 1, yModbusReqBuf.Length);
                var yMBReqBuf_AduLrc = CalcAndAppendLRC(yMBReqBufAduOrg);
                yMBReqBuf_Ascii = new byte[(yMBReqBuf_AduLrc.Length * 2) + 3];
                var i = 0;
                // i starts at 0 and is pre-incremented, so hex chars fill from index 1, leaving
                // index 0 for the ':' written after the loop.
                foreach (var b in yMBReqBuf_AduLrc)
                {
                    var ascii = Helper.ByteToAsciiHex(b);
                    yMBReqBuf_Ascii[++i] = ascii[0];
                    yMBReqBuf_Ascii[++i] = ascii[1];
                }
                yMBReqBuf_Ascii[0] = 0x3A; //':' char
                yMBReqBuf_Ascii[++i] = 0x0D; //'CR' character
                yMBReqBuf_Ascii[++i] = 0x0A; //'LF' character
            }
            catch 
            {
                yMBReqBuf_Ascii = null;
            }

            return yMBReqBuf_Ascii;
        }

        /// <summary>
        /// Reverses FmtIntoAscii and returns only the PDU, function code first; a 13-char frame
        /// yields 10 hex chars, 5 bytes, and a 3-byte PDU.
        /// </summary>
        byte[] ConvertFromAscii(byte[] ModbusRespBuf)
        {
            byte[] ModbusRespBufConverted = null;
            if (ModbusRespBuf[0] != 0x3A)
            {
                throw new FormatException("ModBus ASCII frame must start with a ':' character");
            }
            // Length minus 3 drops the leading ':' and the trailing two terminator chars, assuming
            // the reply ends with exactly two of them.
            var CleanMBBuf = new byte[ModbusRespBuf.Length - 3];
           
            Buffer.BlockCopy(ModbusRespBuf, 1, CleanMBBuf, 0, CleanMBBuf.Length); // remove the ':' and Terminator chars from the buffer.
            var yMBBuf = new byte[CleanMBBuf.Length / 2];

            var j = -1;
            for (var i = 0; i < CleanMBBuf.Length; i += 2)
            {
                var sAscii = new StringBuilder();
                sAscii.Append((char)CleanMBBuf[i]);
                sAscii.Append((char)CleanMBBuf[i + 1]);
                yMBBuf[++j] = Helper.AsciiHexToByte(sAscii.ToString());
            }
            // The decoded bytes still include the trailing LRC, so the check expects the LRC of
            // the whole frame to come out as zero.
            if (Helper.CalcLRC(yMBBuf) != 0) // Invalid ModBus ASCII frame.
            {
                throw new FormatException("ModBus ASCII LRC failure");
            }
            // Drops the address byte at the front and the LRC byte at the end.
            ModbusRespBufConverted = new byte[yMBBuf.Length - 2];
            Buffer.BlockCopy(yMBBuf, 1, ModbusRespBufConverted, 0, ModbusRespBufConverted.Length);
            return ModbusRespBufConverted;
        }

        static byte[] CalcAndAppendLRC(byte[] yBufIn)
        {
            var modbusBufferRet = new byte[yBufIn.Length + 1];

            Buffer.BlockCopy(yBufIn, 0, modbusBufferRet, 0, yBufIn.Length);
            modbusBufferRet[yBufIn.Length] = Helper.CalcLRC(yBufIn);
            return modbusBufferRet;
        }

        /// <summary>
        /// A batch of consecutive addresses in user numbering; Size is the count of coils or
        /// registers starting at Address.
        /// </summary>
        public class ModBusPoll
        {
            public int Address;
            public int Size;
            
            public ModBusPoll(int addr, int size)
            {
                Address = addr;
                Size = size;
            }
        }

        public class ModBusWritePoll : ModBusPoll
        {
            /// <summary>
            /// One value per address in the batch, in address order; the write methods only send
            /// Values[0].
            /// </summary>
            public ushort[] Values;

            public ModBusWritePoll(int addr, int size, ushort[] vals) : base(addr,size)
            {
                Values = vals;
            }
        }

        /// <summary>
        /// Sorts the caller's list in place, then starts a poll at each address not yet covered and
        /// absorbs later ones lying less than pollSize past it. With pollSize 10, addresses 1, 3,
        /// 12 give polls (1,3) and (12,1). With pollSize 1 each distinct address gets its own poll,
        /// and duplicates fold into the first.
        /// </summary>
        private List<ModBusPoll> BuildReadPollList(List<int> addrs, int pollSize)
        {
            var ret = new List<ModBusPoll>();
            
            addrs.Sort();

            //create polls of size pollSize
            for (int i=0; i < addrs.Count; )
            {
                var start = addrs[i];
                int size = 0;
                for (; i < addrs.Count && (addrs[i] - start) < pollSize; i++)
                {
                    
                    // Size spans from start to the last absorbed address, so gaps inside a poll
                    // are read too and left for the caller to filter out.
                    size = addrs[i] - start + 1;
                }

                ret.Add(new ModBusPoll(start, size));
            }

            return ret;
        }

        /// <summary>
        /// Unlike reads, write polls only group addresses with no gaps, capped at pollSize. With
        /// pollSize 4, keys 5, 6, 7, 9 give (5,3) and (9,1). Keys are unique because they come from
        /// a dictionary.
        /// </summary>
        private List<ModBusWritePoll> BuildWritePollList(Dictionary<int, ushort> writes, int pollSize)
        {
            var ret = new List<ModBusWritePoll>();

            List<int> a = new List<int>(writes.Keys);
            a.Sort();

            int i = 0;

            //create polls of size pollSize
            while (i < a.Count)
            {
                var start = a[i++];
                int size = 1;

                // find each consecutive field until pollSize is reached...
                for (;i < a.Count && (size < pollSize) && ((a[i - 1] + 1) == a[i]);size++,i++)
                {
                }

                ushort[] vals = new ushort[size];
                //pull out the values for the poll...
                for (int j = 0; j < size; j++)
                {
                    // Safe lookup because the loop above only extended the run while each key was
                    // exactly one more than the previous.
                    vals[j] = writes[start + j]; 
                }


                ret.Add(new ModBusWritePoll(start, size, vals));
            }

            return ret;
        }

        /// <summary>
        /// Picks register or coil reads from the poll's start address alone, so a poll must not mix
        /// the two; PollReadAny ensures this by partitioning first.
        /// </summary>
        private async IAsyncEnumerable<KeyValuePair<int, ushort>> TryReadPoll(ModBusPoll poll)
        {
            ushort[] vals = null;
            bool success = false;
            var retries = 3;
            // The do-while tests retries-- > 0 after each failure: 3, 2, 1 pass and 0 stops, which
            // allows up to four attempts with a one-second blocking sleep after each failure.
            Exception? lastE = null;

            //retry on failure  up to 3 times...
            do
            {
                try
                {
                    if (IsRegAddr(poll.Address))
                        vals = await ReadRegisters(poll.Address, poll.Size);
                    else
                        vals = await ReadCoils(poll.Address, poll.Size);

                    success = true;
                }
                catch (Exception e)
                {
                    lastE = e;

                    Thread.Sleep(1000);
                }
            } while (retries-- > 0 && !success);

            // Values are yielded only after a successful read, so a failing poll yields nothing
            // before it throws.
            if (!success) throw lastE; /* throw the last exception from the three tries*/

            //return out into key value pair
            for (int i = 0; i < vals.Length; i++)
                yield return new KeyValuePair<int, ushort>(poll.Address + i, vals[i]);
        }

        private bool IsCoilAddr(int addr)
        {
            return addr >= MinCoil && addr <= MaxCoil;
        }

        private bool IsRegAddr(int addr)
        {
            return addr >= MinReg && addr <= MaxReg;
        }

        /// <summary>
        /// Addresses 0 and -1 are skipped silently; any other address outside both ranges aborts
        /// the whole call before a request is sent.
        /// </summary>
        private void PartitionMBAddrs(List<int> addrs, out List<int> regs, out List<int> coils)
        {
            regs = new List<int>();
            coils = new List<int>();
            foreach (var a in addrs)
            {
                if (IsCoilAddr(a))
                    coils.Add(a);
               else if (IsRegAddr(a))
                    regs.Add(a);
               else if (a != 0 && a != _nCoilAddAdj) //ignore control characters
                    throw new ArgumentException("Must provide a valid register or coil addresses", "addrs");
            }
        }
        
        /// <summary>
        /// Returns values lazily as the caller enumerates: registers are polled first, then coils,
        /// one address per poll, and each yielded pair is address and value. A poll that still
        /// fails after its retries throws from inside the enumeration, after earlier values have
        /// already been handed out.
        /// </summary>
        public async IAsyncEnumerable<KeyValuePair<int, ushort>> PollReadAny(List<int> addrs)
        {
            // Tracks exactly which addresses were asked for, so filler addresses inside a wider
            // poll are not returned.
            var targets = new Dictionary<int, bool>();

            foreach (var a in addrs)
                targets[a] = true;

            PartitionMBAddrs(addrs, out var regs, out var coils);

            var polls = BuildReadPollList(regs, 1);
            polls.AddRange(BuildReadPollList(coils, 1));
           
            foreach (var poll in polls)
            {
                await foreach(var kv in TryReadPoll(poll))
                {
                    //mask out all values that weren't explicitly requested...
                    if(targets.ContainsKey(kv.Key))
                        yield return kv;
                    // The half-second blocking pause runs after every value read, including
                    // masked-out ones, so a poll of n values takes at least n/2 seconds.
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// The loop tests retries-- &gt; 0 before each try, so this allows three attempts, unlike
        /// TryReadPoll. Registers go through SetRegister with the first value only, and coils
        /// through SetCoil, which also reads only the first value. After a success it blocks for
        /// half a second before returning.
        /// </summary>
        public async Task TryWritePoll(ModBusWritePoll poll)
        {
            bool success = false;
            Exception? lastE = null;
            int retries = 3;

            //retry up to three times for each poll...
            while(retries-- >0 && !success)
            {
                try {

                    if(IsRegAddr(poll.Address)) 
                        await SetRegister(poll.Address, poll.Values[0]);
                    else
                        await SetCoil(poll.Address, poll.Values);

                    Thread.Sleep(500);
                    success = true;
                }
                catch(Exception e)
                {
                    lastE = e;
                    Thread.Sleep(1000);
                }

            }

            if(!success) throw lastE;
        }

        /// <summary>
        /// Splits the requested writes into register and coil groups and turns each address into
        /// its own one-value poll, registers first; invalid addresses throw before any poll is
        /// built. The caller then runs each poll with TryWritePoll.
        /// </summary>
        public List<ModBusWritePoll> PollsForAny(Dictionary<int,ushort> writes)
        {
            var regWrites = new Dictionary<int, ushort>();
            var coilWrites = new Dictionary<int, ushort>();

            PartitionMBAddrs(new List<int>(writes.Keys), out var regs, out var coils);

            foreach(var reg in regs)
                regWrites[reg] = writes[reg];
            
            foreach(var coil in coils)
                coilWrites[coil] = writes[coil];
            
            // currently not full batching has been tested, and default supplied devices only support increment of 1
            var ret = BuildWritePollList(regWrites, 1);
            ret.AddRange(BuildWritePollList(coilWrites, 1));
            return ret;
        }

        /// <summary>
        /// Returns one ushort per coil, as converted by Helper.ConvertCoils from the packed data
        /// bytes that follow the function code and byte count.
        /// </summary>
        public async Task<ushort[]> ReadCoils(int addr, int count)
        {
            byte[] recData = new byte[0];
            addr += _nCoilAddAdj;
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count must be a positive integer");
            }
            if (addr < _nMinAdd || addr > _nMaxAdd)
            {
                throw new ArgumentOutOfRangeException("addr", "Address must be a within the legal range for ModBus addresses");
            }
            List<byte> yPduBufReq = new List<byte>();
            yPduBufReq.Add(_FuncReadCoils);
            yPduBufReq.AddRange(Helper.CvtUInt16ToByte2((UInt16)addr));

            yPduBufReq.AddRange(Helper.CvtUInt16ToByte2((UInt16)count));

            byte[] yMBReqBuf_Ascii = FmtIntoAscii(yPduBufReq.ToArray());


            byte[] yMBRespBufPdu = ConvertFromAscii(await USBSerial.Serial.OBTERENSendReceive(Port, yMBReqBuf_Ascii, 1000));
            // Exception replies set the high bit of the function code and put the exception code
            // in the next byte.
            if (yMBRespBufPdu[0] > 0x80) // Got Exception code.
            {
                throw new ModBusException(yMBRespBufPdu[1]);
            }

            // Skips PDU bytes 0 and 1, the function code and byte count, leaving only the packed
            // coil data.
            recData = new byte[yMBRespBufPdu.Length - 2];
            Array.ConstrainedCopy(yMBRespBufPdu, 2, recData, 0, recData.Length);

            return Helper.ConvertCoils(recData, count);
        }

        /// <summary>
        /// Sends a single-coil write: 1 becomes the on value FF00, and 0 or anything else becomes
        /// off. It returns 1 whenever the device does not answer with an exception, and does not
        /// check the echoed reply.
        /// </summary>
        public async Task<int> SetCoil(int addr, ushort[] coils)
        {
             int Written = 0;
            addr += _nCoilAddAdj;

            if (addr < _nMinAdd || addr > _nMaxAdd)
            {
                throw new ArgumentOutOfRangeException("addr", "Address must be a within the legal range for ModBus addresses");
            }

            List<byte> yPduBufReq = new List<byte>();

            yPduBufReq.Add(_FuncWriteCoil);
            yPduBufReq.AddRange(Helper.CvtUInt16ToByte2((UInt16)addr));
            if (coils[0] == 1)
            {
                yPduBufReq.AddRange(new byte[] { 0xff, 0x00 });
            }
            else if (coils[0] == 0)
            {
                yPduBufReq.AddRange(new byte[] { 0x00, 0x00 });
            }
            else
            {
                yPduBufReq.AddRange(new byte[] { 0x00, 0x00 });
            }
            byte[] yMBPduBufReq_Ascii = FmtIntoAscii(yPduBufReq.ToArray());
            var yMBRespBuf_AduRespBuf_Ascii = await USBSerial.Serial.OBTERENSendReceive(Port, yMBPduBufReq_Ascii, 1000);
            var yMBRespBuf_AduRespBuf = ConvertFromAscii(yMBRespBuf_AduRespBuf_Ascii);
            if (yMBRespBuf_AduRespBuf[0] > 0x80) // Got Exception code.
            {
                throw new ModBusException(yMBRespBuf_AduRespBuf[1]);
            }
            Written = 1;


            return Written;
        }

        public async Task<ushort> ReadRegister(int addr)
        {
            return (await ReadRegisters(addr, 1))[0];
        }

        public async Task<ushort[]> ReadRegisters(int addr, int count)
        {
            // Allocated before the count check, so a negative count throws OverflowException here,
            // not the ArgumentOutOfRangeException below.
            ushort[] Reg = new ushort[count];


            addr += _nRegAddAdj;

            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count must be a positive integer");
            }
            if (addr < _nMinAdd || addr > _nMaxAdd)
            {
                throw new ArgumentOutOfRangeException("addr", "Address must be a within the legal range for ModBus addresses");
            }

            List<byte> yPduBufReq = new List<byte>();
            yPduBufReq.Add(_FuncReadRegs);
            yPduBufReq.AddRange(Helper.CvtUInt16ToByte2((UInt16)addr));
            yPduBufReq.AddRange(Helper.CvtUInt16ToByte2((UInt16)count));

            byte[] yMBReqBuf_Ascii = FmtIntoAscii(yPduBufReq.ToArray());
            byte[]? yMBRespBuf_AduRespBuf_Ascii = null;
            byte[]? yMBRespBuf_AduRespBuf = null;

            
            // This read passes 10000 to the send call where the other requests pass 1000.
            yMBRespBuf_AduRespBuf_Ascii = await USBSerial.Serial.OBTERENSendReceive(Port, yMBReqBuf_Ascii, 10000);

            yMBRespBuf_AduRespBuf = ConvertFromAscii(yMBRespBuf_AduRespBuf_Ascii);
            if (yMBRespBuf_AduRespBuf[0] > 0x80) // Got Exception code.
            {
                throw new ModBusException(yMBRespBuf_AduRespBuf[1]);
            }

            if (yMBRespBuf_AduRespBuf.Length < 4)
            {
                throw new System.IO.IOException("Server responded with a truncated message");
            }


            byte[] lowHigh = new byte[2];
            var v = 0;
            // Register data starts at PDU index 2, after the function code and byte count, with
            // two bytes per register; count 2 reads indices 2–5.
            for (int i=0; i < count; i++)
            {
                lowHigh[0] = yMBRespBuf_AduRespBuf[2 + v++];
                lowHigh[1] = yMBRespBuf_AduRespBuf[2 + v++];
                Reg[i] = Helper.CvtByte2ToUInt16(lowHigh);
            }

            return Reg;
        }

        /// <summary>
        /// Returns 1 only if the reply echoes the same two value bytes that were sent, and 0
        /// otherwise; an exception reply throws instead.
        /// </summary>
        public async Task<int> SetRegister(int addr, ushort reg)
        {
            int RegSet = 0;

            addr += _nRegAddAdj;

            if (addr < _nMinAdd || addr > _nMaxAdd)
            {
                throw new ArgumentOutOfRangeException("addr", "Address must be a within the legal range for ModBus addresses");
            }


            List<byte> PduBuf = new List<byte>();

            PduBuf.Add(_FuncWriteReg);
            PduBuf.AddRange(Helper.CvtUInt16ToByte2((UInt16)addr));
            PduBuf.AddRange(Helper.CvtUInt16ToByte2(reg));

            var Ascii = FmtIntoAscii(PduBuf.ToArray());
            var AsciiRet = await USBSerial.Serial.OBTERENSendReceive(Port, Ascii, 1000);
            var U8Ret = ConvertFromAscii(AsciiRet);
            if (U8Ret[0] > 0x80) // Got Exception code.
            {
                throw new ModBusException(U8Ret[1]);
            }

            // In both PDUs, index 0 is the function code, 1–2 the address and 3–4 the written
            // value.
            if (U8Ret[3] == PduBuf[3] &&
                U8Ret[4] == PduBuf[4])
            {
                RegSet++;
            }




            return RegSet;
        }


    }
}
