// Stand-in for zlib.net's zlib.ZOutputStream (the package is not served here): the members
// ZLibUtil calls, handing the zlib format on to SharpZipLib's Deflater and Inflater.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace zlib
{
    /// <summary>
    /// Writes to the underlying stream: with a level it deflates what is written (zlib format),
    /// without one it inflates the zlib data written to it.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private readonly Deflater deflater;
        private readonly Inflater inflater;
        private readonly byte[] buffer = new byte[4096];
        private bool finished;

        public ZOutputStream(Stream output)
        {
            this.output = output;
            inflater = new Inflater();
        }

        public ZOutputStream(Stream output, int level)
        {
            this.output = output;
            deflater = new Deflater(level < 0 ? Deflater.DEFAULT_COMPRESSION : level);
        }

        public override void Write(byte[] data, int offset, int count)
        {
            if (deflater != null)
            {
                deflater.SetInput(data, offset, count);
                while (!deflater.IsNeedingInput)
                {
                    int n = deflater.Deflate(buffer);
                    if (n <= 0)
                    {
                        break;
                    }
                    output.Write(buffer, 0, n);
                }
                return;
            }
            inflater.SetInput(data, offset, count);
            Inflate();
        }

        private void Inflate()
        {
            int n;
            while ((n = inflater.Inflate(buffer)) > 0)
            {
                output.Write(buffer, 0, n);
            }
        }

        /// <summary>
        /// Writes the rest of the compressed data and the trailer.
        /// </summary>
        public void finish()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            if (deflater != null)
            {
                deflater.Finish();
                while (!deflater.IsFinished)
                {
                    int n = deflater.Deflate(buffer);
                    if (n <= 0)
                    {
                        break;
                    }
                    output.Write(buffer, 0, n);
                }
            }
            else
            {
                Inflate();
            }
            output.Flush();
        }

        public override void Flush()
        {
            output.Flush();
        }

        public override void Close()
        {
            finish();
            base.Close();
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] data, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
