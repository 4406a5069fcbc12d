/*
 * Reads a stream to its end in chunks of BufferSize bytes, keeping each chunk and its byte count
 * in two parallel lists. It then copies the filled part of each chunk into one array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EvriDor.Misc
{
    public class ByteStreamReader
    {

        public Stream DataStream { get; set; }

        public List<byte[]> BufferList { get; set; } = new List<byte[]>();
        public List<int> BufferSizeList { get; set; } = new List<int>();

        public int BufferSize { get; set; } = 4096;

        public ByteStreamReader(Stream s)
        {
            DataStream = s;
        }

        public async Task<byte[]> ReadUntilEndAsync()
        {
            long total_size = 0;
            // Starting at -1 makes the loop run at least once. The loop stops after a read returns
            // zero, and that empty chunk is still stored but adds no bytes.
            int bytes_read = -1;

            while (bytes_read != 0)
            {
                byte[] buff = new byte[BufferSize];

                bytes_read = await DataStream.ReadAsync(buff, 0, buff.Length);

                BufferList.Add(buff);
                BufferSizeList.Add(bytes_read);

                total_size += bytes_read;
            }

            byte[] data = new byte[total_size];
            long runner = 0;

            for (int i = 0; i < BufferList.Count; i++)
            {
                byte[] b = BufferList[i];
                int size = BufferSizeList[i];

                // Only the count each read reported is copied, since a read may fill less than the
                // buffer. For example, reads of 4096, 10 and 0 give a 4106-byte result.
                for (int j = 0; j < size; j++)
                {
                    data[runner] = b[j];
                    runner++;
                }
            }


            return data;
        }


    }
}
