using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Plain ASAM MDF 4.10 writer: ID, HD, FH (with MD comment), then one sorted data group per
    /// channel group (DG, CG, CN with TX names and units, DT). Every channel is a little-endian
    /// 64-bit float, or in a text group a fixed-length UTF-8 string; the first channel of a group
    /// is its time master (a float) in seconds since the start.
    /// </summary>
    internal class MdfWriter : IDisposable
    {
        private readonly FileStream stream;
        private readonly BinaryWriter writer;
        private readonly long headerPos;
        private long lastDataGroupPos;

        public MdfWriter(string path, DateTime start, string program)
        {
            stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            writer = new BinaryWriter(stream, Encoding.ASCII);

            // ID block (64 bytes, no block header)
            writer.Write(Encoding.ASCII.GetBytes("MDF     "));
            writer.Write(Encoding.ASCII.GetBytes("4.10    "));
            writer.Write(Encoding.ASCII.GetBytes((program + "        ").Substring(0, 8)));
            writer.Write(new byte[4]);
            writer.Write((ushort)410);
            writer.Write(new byte[30]);
            writer.Write((ushort)0);
            writer.Write((ushort)0);

            // HD: links dg_first, fh_first, ch_first, at_first, ev_first, md_comment
            var hd = new MemoryStream();
            var w = new BinaryWriter(hd);
            w.Write(ToNanoseconds(start));
            w.Write((short)0);
            w.Write((short)0);
            w.Write((byte)1); // local time: the stamps are written as they are stored
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(0.0);
            w.Write(0.0);
            headerPos = WriteBlock("HD", new long[6], hd.ToArray());

            var fhComment = WriteText("MD", "<FHcomment><TX>export</TX><tool_id>" + program + "</tool_id><tool_vendor>" + program
                + "</tool_vendor><tool_version>1.0</tool_version></FHcomment>");
            var fh = new MemoryStream();
            w = new BinaryWriter(fh);
            w.Write(ToNanoseconds(DateTime.Now));
            w.Write((short)0);
            w.Write((short)0);
            w.Write((byte)1);
            w.Write(new byte[3]);
            var fhPos = WriteBlock("FH", new long[] { 0, fhComment }, fh.ToArray());
            SetLink(headerPos, 1, fhPos);
        }

        public static long ToNanoseconds(DateTime time)
        {
            return (time.Ticks - new DateTime(1970, 1, 1).Ticks) * 100;
        }

        /// <summary>
        /// Writes one channel group: names[0]/units[0] is the time channel (seconds), each record
        /// holds one value per name.
        /// </summary>
        public void WriteGroup(string groupName, string[] names, string[] units, IList<double[]> records)
        {
            var data = new byte[records.Count * names.Length * 8];
            for (int r = 0; r < records.Count; r++)
            {
                Buffer.BlockCopy(records[r], 0, data, r * names.Length * 8, names.Length * 8);
            }
            var sizes = new int[names.Length];
            for (int i = 0; i < sizes.Length; i++)
            {
                sizes[i] = 8;
            }
            WriteGroup(groupName, names, units, sizes, false, records.Count, data);
        }

        /// <summary>
        /// Writes the text channels of a StringChannelGroupInfo as one channel group: the time
        /// channel (seconds) and one zero-terminated UTF-8 string of fixed length per channel name;
        /// info.LastTimeStamp is the time of the last record written.
        /// </summary>
        public void WriteTextGroup(string groupName, StringChannelGroupInfo info, IList<double> times, IList<string[]> texts)
        {
            var names = new string[info.ChannelNames.Length + 1];
            names[0] = "Time";
            Array.Copy(info.ChannelNames, 0, names, 1, info.ChannelNames.Length);
            var units = new string[names.Length];
            units[0] = "s";
            var encoded = new List<byte[][]>();
            var sizes = new int[names.Length];
            sizes[0] = 8;
            for (int i = 1; i < sizes.Length; i++)
            {
                sizes[i] = 1;
            }
            foreach (var row in texts)
            {
                var bytes = new byte[row.Length][];
                for (int i = 0; i < row.Length; i++)
                {
                    bytes[i] = Encoding.UTF8.GetBytes(row[i] ?? string.Empty);
                    sizes[i + 1] = Math.Max(sizes[i + 1], bytes[i].Length + 1);
                }
                encoded.Add(bytes);
            }
            int recordSize = 0;
            foreach (var size in sizes)
            {
                recordSize += size;
            }
            var data = new byte[texts.Count * recordSize];
            for (int r = 0; r < encoded.Count; r++)
            {
                int offset = r * recordSize;
                Buffer.BlockCopy(BitConverter.GetBytes(times[r]), 0, data, offset, 8);
                offset += 8;
                for (int i = 0; i < encoded[r].Length; i++)
                {
                    Buffer.BlockCopy(encoded[r][i], 0, data, offset, encoded[r][i].Length);
                    offset += sizes[i + 1];
                }
                info.LastTimeStamp = times[r];
            }
            WriteGroup(groupName, names, units, sizes, true, texts.Count, data);
        }

        // sizes: bytes per channel; the channels after the time channel are IEEE 754 doubles or,
        // with text, UTF-8 strings
        private void WriteGroup(string groupName, string[] names, string[] units, int[] sizes, bool text, int cycles, byte[] data)
        {
            var cnPositions = new List<long>();
            int byteOffset = 0;
            for (int i = 0; i < names.Length; i++)
            {
                var name = WriteText("TX", names[i]);
                var unit = string.IsNullOrEmpty(units[i]) ? 0 : WriteText("TX", units[i]);
                var cn = new MemoryStream();
                var w = new BinaryWriter(cn);
                w.Write((byte)(i == 0 ? 2 : 0)); // cn_type: master / fixed length
                w.Write((byte)(i == 0 ? 1 : 0)); // cn_sync_type: time
                w.Write((byte)(i > 0 && text ? 7 : 4)); // UTF-8 string / IEEE 754 little endian
                w.Write((byte)0);                // bit offset
                w.Write((uint)byteOffset);       // byte offset
                w.Write((uint)(sizes[i] * 8));   // bit count
                w.Write((uint)0);                // flags
                w.Write((uint)0);                // invalidation bit
                w.Write((byte)0);
                w.Write((byte)0);
                w.Write((ushort)0);
                for (int j = 0; j < 6; j++)
                {
                    w.Write(0.0);
                }
                // links: cn_next, composition, tx_name, si_source, cc_conversion, data, md_unit, md_comment
                cnPositions.Add(WriteBlock("CN", new long[] { 0, 0, name, 0, 0, 0, unit, 0 }, cn.ToArray()));
                byteOffset += sizes[i];
            }
            for (int i = 0; i + 1 < cnPositions.Count; i++)
            {
                SetLink(cnPositions[i], 0, cnPositions[i + 1]);
            }

            var acqName = WriteText("TX", groupName);
            var cg = new MemoryStream();
            var cw = new BinaryWriter(cg);
            cw.Write((ulong)0);                   // record id
            cw.Write((ulong)cycles);              // cycle count
            cw.Write((ushort)0);                  // flags
            cw.Write((ushort)0);                  // path separator
            cw.Write(new byte[4]);
            cw.Write((uint)byteOffset);           // data bytes
            cw.Write((uint)0);                    // invalidation bytes
            // links: cg_next, cn_first, tx_acq_name, si_acq_source, sr_first, md_comment
            var cgPos = WriteBlock("CG", new long[] { 0, cnPositions.Count > 0 ? cnPositions[0] : 0, acqName, 0, 0, 0 }, cg.ToArray());

            var dtPos = WriteBlock("DT", new long[0], data);

            var dg = new byte[8]; // dg_rec_id_size 0, reserved
            // links: dg_next, cg_first, data, md_comment
            var dgPos = WriteBlock("DG", new long[] { 0, cgPos, dtPos, 0 }, dg);
            if (lastDataGroupPos == 0)
            {
                SetLink(headerPos, 0, dgPos);
            }
            else
            {
                SetLink(lastDataGroupPos, 0, dgPos);
            }
            lastDataGroupPos = dgPos;
        }

        public void Dispose()
        {
            writer.Flush();
            stream.Dispose();
        }

        private long WriteText(string id, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text + "\0");
            return WriteBlock(id, new long[0], bytes);
        }

        /// <summary>
        /// Appends a block at the next 8-byte boundary: "##" + id, reserved, length, link count,
        /// links, data (padded to 8 bytes; the padding is counted in the length, except in a DT
        /// block, whose length gives the exact size of its records).
        /// </summary>
        private long WriteBlock(string id, long[] links, byte[] data)
        {
            stream.Seek(0, SeekOrigin.End);
            while (stream.Position % 8 != 0)
            {
                writer.Write((byte)0);
            }
            long pos = stream.Position;
            int padding = (8 - data.Length % 8) % 8;
            writer.Write(Encoding.ASCII.GetBytes("##" + id));
            writer.Write((uint)0);
            writer.Write((ulong)(24 + links.Length * 8 + data.Length + (id == "DT" ? 0 : padding)));
            writer.Write((ulong)links.Length);
            foreach (var link in links)
            {
                writer.Write(link);
            }
            writer.Write(data);
            writer.Write(new byte[padding]);
            return pos;
        }

        private void SetLink(long blockPos, int index, long target)
        {
            writer.Flush();
            stream.Seek(blockPos + 24 + index * 8, SeekOrigin.Begin);
            writer.Write(target);
            writer.Flush();
            stream.Seek(0, SeekOrigin.End);
        }
    }
}
