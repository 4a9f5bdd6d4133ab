// Stand-in for the UPT1000 payment terminal on its COM port (Devices.UPT1000Port). Built into Backend
// because it implements Backend's iCastlesTerminal. The COM port is an in-memory serial line: the
// kiosk's commands run on one end through SerialCommandRunner; the terminal's end (Line) reads the
// frames sent to the terminal and sends its answers.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using DeviceService.Helpers;

namespace DeviceService.Devices
{
    public class UPT1000 : iCastlesTerminal
    {
        public string SerialNumber { get; set; }
        public string Version { get; set; }
        public bool Offline { get; set; }
        public string IpAddress { get; set; }
        public int CellularReception { get; set; }
        public int PendingTransactions { get; set; }
        public string PortName { get; }
        /// <summary>The terminal's end of the serial line.</summary>
        public SerialLine Line { get; }
        public UPT1000Terminal Terminal { get; }
        private readonly SerialCommandRunner runner;

        public UPT1000(string portName)
        {
            PortName = portName;
            var kiosk = new SerialLine();
            Line = new SerialLine(kiosk);
            Terminal = new UPT1000Terminal(Line);
            runner = new SerialCommandRunner(kiosk);
        }

        public void SubmitCommand(iSerialCommand command) { runner.SubmitCommand(command); }
        public void AddRunnerCommand(string name, RunnerCommand runnerCommand) { runner.AddRunnerCommand(name, runnerCommand); }
        public void setCommandDelay(int milliseconds) { runner.CommandDelay = milliseconds; }
        public void Start() { runner.Start(); }
        public void Stop() { runner.Stop(); }
        public bool Status() { return true; }
    }

    /// <summary>
    /// One end of an in-memory serial line: what is written comes out at the other end, one chunk
    /// per write; a read waits up to ReadTimeout and then throws TimeoutException, as a serial port does.
    /// </summary>
    public class SerialLine : Stream
    {
        private readonly BlockingCollection<byte[]> incoming = new BlockingCollection<byte[]>();
        private SerialLine other;
        private byte[] unread;

        public SerialLine() { }

        public SerialLine(SerialLine other)
        {
            this.other = other;
            other.other = this;
        }

        public override int ReadTimeout { get; set; } = -1;
        public override bool CanTimeout => true;
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;

        public override void Write(byte[] buffer, int offset, int count)
        {
            other.incoming.Add(buffer.Skip(offset).Take(count).ToArray());
        }

        /// <summary>
        /// At most count bytes; the rest of a longer chunk is kept for the next read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var chunk = unread;
            if (chunk == null && !incoming.TryTake(out chunk, ReadTimeout))
                throw new TimeoutException();
            var length = Math.Min(count, chunk.Length);
            Array.Copy(chunk, 0, buffer, offset, length);
            unread = length < chunk.Length ? chunk.Skip(length).ToArray() : null;
            return length;
        }

        /// <summary>
        /// The next chunk written by the other end, or null when none comes within the timeout.
        /// </summary>
        public byte[] ReadChunk(int millisecondsTimeout)
        {
            return incoming.TryTake(out var chunk, millisecondsTimeout) ? chunk : null;
        }

        public override void Flush() { }
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
