// Replacement for the SB7zManagedArchiveWriter of the SBTools library (the maker's own library,
// not to be had here). It writes a real .7z archive of the added files, stored without
// compression (the Copy coder), with each file's CRC.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SBTools
{
    public enum MWRESULT
    {
        NOERROR = 0,
        FAIL = unchecked((int)0x80004005)
    }

    public class SB7zManagedArchiveWriter : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> m_entries = new List<KeyValuePair<string, string>>();

        public void AddEntry(string entryName, string filePath)
        {
            m_entries.Add(new KeyValuePair<string, string>(entryName, filePath));
        }

        /// <summary>
        /// Writes every added file into the archive at path. No password is supported: a
        /// non-empty one fails, as does a file that cannot be read or an archive that cannot be
        /// written.
        /// </summary>
        public MWRESULT SaveArchive(string path, string password, bool overwrite)
        {
            if (!string.IsNullOrEmpty(password) || (!overwrite && File.Exists(path)))
            {
                return MWRESULT.FAIL;
            }
            try
            {
                List<byte[]> contents = new List<byte[]>();
                foreach (KeyValuePair<string, string> entry in m_entries)
                {
                    contents.Add(File.ReadAllBytes(entry.Value));
                }
                MemoryStream packed = new MemoryStream();
                foreach (byte[] content in contents)
                {
                    packed.Write(content, 0, content.Length);
                }
                byte[] header = BuildHeader(contents, packed.Length);

                using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
                {
                    byte[] startHeader = new byte[20];
                    BitConverter.GetBytes((ulong)packed.Length).CopyTo(startHeader, 0);
                    BitConverter.GetBytes((ulong)header.Length).CopyTo(startHeader, 8);
                    BitConverter.GetBytes(Crc32(header)).CopyTo(startHeader, 16);
                    writer.Write(new byte[] { (byte)'7', (byte)'z', 0xBC, 0xAF, 0x27, 0x1C, 0, 4 });
                    writer.Write(Crc32(startHeader));
                    writer.Write(startHeader);
                    packed.WriteTo(writer.BaseStream);
                    writer.Write(header);
                }
                return MWRESULT.NOERROR;
            }
            catch (Exception)
            {
                return MWRESULT.FAIL;
            }
        }

        public void Dispose()
        {
            m_entries.Clear();
        }

        // The header: one folder with the Copy coder holding every non-empty file as a
        // sub-stream, then the names, with empty files marked as empty streams that are files.
        private byte[] BuildHeader(List<byte[]> _contents, long _packedSize)
        {
            MemoryStream header = new MemoryStream();
            List<byte[]> nonEmpty = _contents.FindAll(c => c.Length > 0);
            header.WriteByte(0x01); // Header
            if (nonEmpty.Count > 0)
            {
                header.WriteByte(0x04); // MainStreamsInfo
                header.WriteByte(0x06); // PackInfo: position 0, one pack stream
                WriteNumber(header, 0);
                WriteNumber(header, 1);
                header.WriteByte(0x09);
                WriteNumber(header, (ulong)_packedSize);
                header.WriteByte(0x00);
                header.WriteByte(0x07); // UnpackInfo: one folder, one coder, Copy (id 00)
                header.WriteByte(0x0B);
                WriteNumber(header, 1);
                header.WriteByte(0x00);
                WriteNumber(header, 1);
                header.WriteByte(0x01);
                header.WriteByte(0x00);
                header.WriteByte(0x0C);
                WriteNumber(header, (ulong)_packedSize);
                header.WriteByte(0x00);
                header.WriteByte(0x08); // SubStreamsInfo: sizes but the last, then every CRC
                header.WriteByte(0x0D);
                WriteNumber(header, (ulong)nonEmpty.Count);
                header.WriteByte(0x09);
                for (int i = 0; i < nonEmpty.Count - 1; i++)
                {
                    WriteNumber(header, (ulong)nonEmpty[i].Length);
                }
                header.WriteByte(0x0A);
                header.WriteByte(0x01);
                foreach (byte[] content in nonEmpty)
                {
                    header.Write(BitConverter.GetBytes(Crc32(content)), 0, 4);
                }
                header.WriteByte(0x00);
                header.WriteByte(0x00);
            }
            if (_contents.Count > 0)
            {
                header.WriteByte(0x05); // FilesInfo
                WriteNumber(header, (ulong)_contents.Count);
                if (nonEmpty.Count < _contents.Count)
                {
                    byte[] emptyStreams = new byte[(_contents.Count + 7) / 8];
                    for (int i = 0; i < _contents.Count; i++)
                    {
                        if (_contents[i].Length == 0)
                        {
                            emptyStreams[i / 8] |= (byte)(0x80 >> (i % 8));
                        }
                    }
                    header.WriteByte(0x0E);
                    WriteNumber(header, (ulong)emptyStreams.Length);
                    header.Write(emptyStreams, 0, emptyStreams.Length);
                    // Every empty stream is a file, not a folder.
                    int emptyCount = _contents.Count - nonEmpty.Count;
                    byte[] emptyFiles = new byte[(emptyCount + 7) / 8];
                    for (int i = 0; i < emptyCount; i++)
                    {
                        emptyFiles[i / 8] |= (byte)(0x80 >> (i % 8));
                    }
                    header.WriteByte(0x0F);
                    WriteNumber(header, (ulong)emptyFiles.Length);
                    header.Write(emptyFiles, 0, emptyFiles.Length);
                }
                MemoryStream names = new MemoryStream();
                names.WriteByte(0x00);
                foreach (KeyValuePair<string, string> entry in m_entries)
                {
                    byte[] name = Encoding.Unicode.GetBytes(entry.Key + "\0");
                    names.Write(name, 0, name.Length);
                }
                header.WriteByte(0x11);
                WriteNumber(header, (ulong)names.Length);
                names.WriteTo(header);
                header.WriteByte(0x00);
            }
            header.WriteByte(0x00);
            return header.ToArray();
        }

        // 7z numbers: the leading one bits of the first byte count the extra bytes that follow.
        private static void WriteNumber(Stream _stream, ulong _value)
        {
            int extraBytes = 0;
            while (extraBytes < 8 && _value >= (1UL << (7 * (extraBytes + 1))))
            {
                extraBytes++;
            }
            byte first = (byte)(0xFF00 >> extraBytes);
            if (extraBytes < 8)
            {
                first |= (byte)(_value >> (8 * extraBytes));
            }
            _stream.WriteByte(first);
            for (int i = 0; i < extraBytes; i++)
            {
                _stream.WriteByte((byte)(_value >> (8 * i)));
            }
        }

        private static uint Crc32(byte[] _data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in _data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
