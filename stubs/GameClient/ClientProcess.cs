// Stand-in for the game client (a whole program that is not on these machines). Its memory is a
// memory image file on this machine, named by a setting; this class offers only what the memory
// reader calls: where the reader would find the client's records by signature, whether the client
// is 32- or 64-bit, and the bytes at an address. The image format is this stand-in's own:
//
//   offset  0  8 bytes  "MEMIMAGE"
//           8  int32    the client's bitness, 32 or 64
//          12  uint64   address of the first byte of memory held in the image (the base)
//          20  uint64   address of the combatant table (pointers to combatant records)
//          28  uint64   address of the zone record
//          36  uint64   address of the party record
//          44  uint64   address of the chat log header
//          52  ...      the memory from the base on, to the end of the file
//
// Little-endian. Memory outside the image reads as zeros.
using System;
using System.IO;
using System.Text;

namespace GameClient
{
    public class ClientProcess
    {
        private const int HeaderLength = 52;
        private readonly byte[] _image;
        private readonly long _base;

        private ClientProcess(byte[] image)
        {
            _image = image;
            Is64Bit = BitConverter.ToInt32(image, 8) == 64;
            _base = BitConverter.ToInt64(image, 12);
            CombatantTable = new IntPtr(BitConverter.ToInt64(image, 20));
            ZoneMap = new IntPtr(BitConverter.ToInt64(image, 28));
            Party = new IntPtr(BitConverter.ToInt64(image, 36));
            ChatLog = new IntPtr(BitConverter.ToInt64(image, 44));
        }

        /// <summary>
        /// Reads the image anew; null when there is none (no file, or not an image of a 32- or
        /// 64-bit client).
        /// </summary>
        public static ClientProcess Open(string imageFile)
        {
            if (string.IsNullOrEmpty(imageFile) || !File.Exists(imageFile))
                return null;
            byte[] image;
            try
            {
                using (var stream = new FileStream(imageFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    image = new byte[stream.Length];
                    int read = 0;
                    while (read < image.Length)
                    {
                        int count = stream.Read(image, read, image.Length - read);
                        if (count == 0)
                            return null;
                        read += count;
                    }
                }
            }
            catch (IOException)
            {
                return null;
            }
            if (image.Length < HeaderLength || Encoding.ASCII.GetString(image, 0, 8) != "MEMIMAGE")
                return null;
            int bits = BitConverter.ToInt32(image, 8);
            return bits == 32 || bits == 64 ? new ClientProcess(image) : null;
        }

        public bool Is64Bit { get; }

        public IntPtr CombatantTable { get; }

        public IntPtr ZoneMap { get; }

        public IntPtr Party { get; }

        public IntPtr ChatLog { get; }

        /// <summary>
        /// The bytes at the address; those outside the image are zeros.
        /// </summary>
        public byte[] Read(IntPtr address, int length)
        {
            var bytes = new byte[length];
            long offset = address.ToInt64() - _base;
            long first = Math.Max(offset, 0), last = Math.Min(offset + length, _image.Length - HeaderLength);
            if (first < last)
                Array.Copy(_image, HeaderLength + first, bytes, first - offset, last - first);
            return bytes;
        }
    }
}
