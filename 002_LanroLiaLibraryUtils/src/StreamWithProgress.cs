/*
 * Counts the bytes that pass through another stream. Every member forwards to the wrapped stream,
 * and Read and Write also report their byte counts to optional progress handlers.
 */
using System;
using System.IO;

namespace LanroLia.Utils
{
    /// <summary>
    /// Wraps a stream and reports the number of bytes of each read and write to the given progress handlers.
    /// </summary>
    internal class StreamWithProgress : Stream
    {
        private readonly Stream _stream;
        private readonly IProgress<int> _readProgress;
        private readonly IProgress<int> _writeProgress;

        public StreamWithProgress(Stream stream, IProgress<int> readProgress, IProgress<int> writeProgress)
        {
            _stream = stream;
            _readProgress = readProgress;
            _writeProgress = writeProgress;
        }

        public override bool CanRead => _stream.CanRead;
        public override bool CanSeek => _stream.CanSeek;
        public override bool CanWrite => _stream.CanWrite;
        public override long Length => _stream.Length;

        public override long Position
        {
            get => _stream.Position;
            set => _stream.Position = value;
        }

        public override void Flush() => _stream.Flush();

        public override long Seek(long offset, SeekOrigin origin) => _stream.Seek(offset, origin);

        public override void SetLength(long value) => _stream.SetLength(value);

        public override int Read(byte[] buffer, int offset, int count)
        {
            var bytesRead = _stream.Read(buffer, offset, count);
            // Reports the bytes actually read, which can be fewer than count and is 0 at the end
            // of the stream; a null handler is skipped.
            _readProgress?.Report(bytesRead);
            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
            // Write returns nothing, so the requested count is reported once the inner write has
            // returned without throwing.
            _writeProgress?.Report(count);
        }
    }
}
