using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;

namespace DeviceService.Helpers
{
    public interface iSerialCommand
    {
        event EventHandler<bool> CommandComplete;
        byte[] GetCommand();
        byte[] GetAcknowledgement();
        byte[] GetResponse();
        int GetTimeout();
        void Complete(bool success);
        void SetResponse(byte[] response);
        void Initialize();
    }

    /// <summary>
    /// A command frame for a serial terminal. The runner writes GetCommand(), hands every chunk read
    /// back to SetResponse, and the command calls Complete once its response frame is whole.
    /// </summary>
    public abstract class SerialCommand
    {
        public const byte ACK = 0x06;
        public const byte NAK = 0x15;
        protected static readonly Logger logger = LogManager.GetCurrentClassLogger();

        protected byte[] command;
        protected byte[] response;
        protected byte[] acknowledgment;
        /// <summary>Milliseconds to wait for the command to complete.</summary>
        protected int timeout = 5000;

        public event EventHandler<bool> CommandComplete;
        internal bool? Completion { get; private set; }

        public byte[] GetCommand() { return command; }
        public byte[] GetAcknowledgement() { return acknowledgment; }
        public byte[] GetResponse() { return response; }
        public int GetTimeout() { return timeout; }

        public virtual void SetResponse(byte[] response)
        {
            this.response = response;
        }

        /// <summary>
        /// Clears the previous run's response before the command is sent again.
        /// </summary>
        public virtual void Initialize()
        {
            response = null;
            Completion = null;
        }

        /// <summary>
        /// Records the outcome; the first call counts. The runner raises CommandComplete once it has
        /// let go of the port, so handlers may submit further commands.
        /// </summary>
        public void Complete(bool success)
        {
            if (Completion == null)
                Completion = success;
        }

        internal void OnCommandComplete()
        {
            CommandComplete?.Invoke(this, Completion == true);
        }

        /// <summary>
        /// Longitudinal redundancy check: the XOR of all bytes.
        /// </summary>
        public static byte CalculateLRC(byte[] data)
        {
            byte lrc = 0;
            foreach (var b in data)
                lrc ^= b;
            return lrc;
        }
    }

    /// <summary>
    /// A command the runner repeats whenever the port is idle and Interval has passed since LastRun.
    /// </summary>
    public class RunnerCommand
    {
        public iSerialCommand SerialCommand { get; set; }
        public TimeSpan Interval { get; set; }
        public DateTime LastRun { get; set; }
    }

    /// <summary>
    /// Runs serial commands one at a time over a port stream (a serial port's BaseStream, whose
    /// reads time out with TimeoutException).
    /// </summary>
    public class SerialCommandRunner
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Stream port;
        private readonly object portLock = new object();
        private readonly Dictionary<string, RunnerCommand> runnerCommands = new Dictionary<string, RunnerCommand>();
        private CancellationTokenSource cts;
        private int waiting;

        /// <summary>Milliseconds of quiet kept on the port after each command.</summary>
        public int CommandDelay { get; set; }

        public SerialCommandRunner(Stream port)
        {
            this.port = port;
        }

        public static string PrintByteArray(byte[] bytes)
        {
            return bytes == null ? string.Empty : BitConverter.ToString(bytes).Replace("-", " ");
        }

        public void AddRunnerCommand(string name, RunnerCommand runnerCommand)
        {
            lock (runnerCommands)
                runnerCommands[name] = runnerCommand;
        }

        /// <summary>
        /// Sends the command and feeds it what the port answers until it completes, or until its
        /// timeout, when it completes as false. Blocks until then; returns the outcome.
        /// </summary>
        public bool SubmitCommand(iSerialCommand serialCommand)
        {
            var command = (SerialCommand)serialCommand;
            Interlocked.Increment(ref waiting);
            lock (portLock)
            {
                Interlocked.Decrement(ref waiting);
                serialCommand.Initialize();
                var deadline = DateTime.UtcNow.AddMilliseconds(serialCommand.GetTimeout());
                try
                {
                    var frame = serialCommand.GetCommand();
                    var buffer = new byte[4096];
                    if (frame != null)
                    {
                        // What already waits on the line (a late answer to a timed-out command, an
                        // unsolicited frame) is dropped, so the answer read below is this command's.
                        port.ReadTimeout = 0;
                        try { while (port.Read(buffer, 0, buffer.Length) > 0) { } } catch (TimeoutException) { }
                        port.Write(frame, 0, frame.Length);
                    }
                    while (command.Completion == null)
                    {
                        var left = deadline - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            serialCommand.Complete(false);
                            break;
                        }
                        port.ReadTimeout = (int)Math.Max(1, left.TotalMilliseconds);
                        int read;
                        try
                        {
                            read = port.Read(buffer, 0, buffer.Length);
                        }
                        catch (TimeoutException)
                        {
                            continue;
                        }
                        if (read > 0)
                            serialCommand.SetResponse(buffer.Take(read).ToArray());
                    }
                    var ack = serialCommand.GetAcknowledgement();
                    if (command.Completion == true && ack != null)
                        port.Write(ack, 0, ack.Length);
                }
                catch (Exception e)
                {
                    logger.Error(e, "SerialCommandRunner - port failure running " + serialCommand.GetType().Name);
                    serialCommand.Complete(false);
                }
                if (CommandDelay > 0)
                    Thread.Sleep(CommandDelay);
            }
            command.OnCommandComplete();
            return command.Completion == true;
        }

        /// <summary>
        /// Starts repeating the runner commands while no other command waits for the port.
        /// </summary>
        public void Start()
        {
            cts = new CancellationTokenSource();
            var token = cts.Token;
            new Thread(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    RunnerCommand due = null;
                    if (Volatile.Read(ref waiting) == 0)
                        lock (runnerCommands)
                            due = runnerCommands.Values.OrderBy(r => r.LastRun).FirstOrDefault(r => r.LastRun + r.Interval <= DateTime.Now);
                    if (due != null)
                    {
                        due.LastRun = DateTime.Now;
                        SubmitCommand(due.SerialCommand);
                    }
                    else
                        token.WaitHandle.WaitOne(20);
                }
            }) { IsBackground = true, Name = "SerialCommandRunner" }.Start();
        }

        public void Stop()
        {
            cts?.Cancel();
        }
    }
}
