// Stand-in for the Dragon background transcription server (a host program). It speaks the client's
// line protocol on the pipe "DgnBgndTranscription_<user>": "Hello" on connect, then one command per
// line, answered by reply lines and "<OK>" or "<ERROR:n>". It keeps the queue and the speakers; there
// is no speech engine, so STARTQUEUE finishes the queued files at once (TRANSCRIBING, then READY)
// without writing text. Status pushes to a subscribed window (WM_SETTEXT) need Windows and are not sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

namespace BgndTranscriptionServer
{
    public class TranscriptionServer : IDisposable
    {
        // Error codes of the protocol.
        const int ErrMissingParameter = 1, ErrUnknownCommand = 3, ErrFileNotFound = 4, ErrSpeakerNotFound = 5, ErrFileAlreadyAdded = 6, ErrNotReady = 7;

        readonly object sync = new object();
        readonly List<string[]> queue = new List<string[]>();
        readonly Dictionary<string, string[]> speakers;
        volatile bool stopped;
        bool lockedPause;

        public string PipeName { get; }
        public string Status { get; private set; } = "READY";
        /// <summary>Files finished by STARTQUEUE, as "file|speaker".</summary>
        public List<string> Completed { get; } = new List<string>();
        public IntPtr Subscriber { get; private set; }

        /// <param name="speakers">Speaker names, each with its topics after '|' ("Ann|General|Medical").</param>
        public TranscriptionServer(IEnumerable<string> speakers)
        {
            PipeName = "DgnBgndTranscription_" + Environment.UserName.Replace(":", "");
            this.speakers = speakers.Select(s => s.Split('|')).ToDictionary(s => s[0], s => s.Skip(1).ToArray(), StringComparer.OrdinalIgnoreCase);
        }

        public void Start()
        {
            new Thread(Listen) { IsBackground = true, Name = "BgndTranscriptionServer" }.Start();
        }

        void Listen()
        {
            while (!stopped)
            {
                var pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
                pipe.WaitForConnection();
                if (stopped)
                {
                    pipe.Dispose();
                    break;
                }
                new Thread(() => Serve(pipe)) { IsBackground = true }.Start();
            }
        }

        void Serve(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                var reader = new StreamReader(pipe);
                var writer = new StreamWriter(pipe) { AutoFlush = true };
                try
                {
                    writer.WriteLine("Hello");
                    string line;
                    while (!stopped && (line = reader.ReadLine()) != null)
                    {
                        var reply = Execute(line, out var error);
                        foreach (var l in reply)
                            writer.WriteLine(l);
                        writer.WriteLine(error == 0 ? "<OK>" : "<ERROR:" + error + ">");
                    }
                }
                catch (IOException)
                {
                    // client went away
                }
            }
        }

        /// <summary>Runs one command line; returns the reply lines and sets the error code (0 = OK).</summary>
        public List<string> Execute(string line, out int error)
        {
            error = 0;
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1);
            var reply = new List<string>();
            lock (sync)
            {
                switch (command)
                {
                    case "STATUS":
                        reply.Add(Status);
                        break;
                    case "ADD":
                        var parts = argument.Split('|');
                        if (parts.Length < 2 || parts[0].Length == 0 || parts[1].Length == 0)
                            error = ErrMissingParameter;
                        else if (!File.Exists(parts[0]))
                            error = ErrFileNotFound;
                        else if (!speakers.TryGetValue(parts[1], out var topics) || (parts.Length > 2 && !topics.Contains(parts[2], StringComparer.OrdinalIgnoreCase)))
                            error = ErrSpeakerNotFound;
                        else if (queue.Any(q => string.Equals(q[0], parts[0], StringComparison.OrdinalIgnoreCase)))
                            error = ErrFileAlreadyAdded;
                        else
                            queue.Add(parts);
                        break;
                    case "REMOVE":
                        if (queue.RemoveAll(q => string.Equals(q[0], argument, StringComparison.OrdinalIgnoreCase)) == 0)
                            error = ErrFileNotFound;
                        break;
                    case "LIST":
                        reply.AddRange(queue.Select(q => string.Join("|", q)));
                        break;
                    case "GETSPEAKERS":
                        reply.AddRange(speakers.Keys);
                        break;
                    case "GETSPEAKERSWITHTOPICS":
                        reply.AddRange(speakers.Select(s => string.Join("|", new[] { s.Key }.Concat(s.Value))));
                        break;
                    case "SUBSCRIBE":
                        Subscriber = long.TryParse(argument, out var hwnd) ? new IntPtr(hwnd) : IntPtr.Zero;
                        break;
                    case "UNSUBSCRIBE":
                        Subscriber = IntPtr.Zero;
                        break;
                    case "STARTQUEUE":
                        if (lockedPause)
                        {
                            error = ErrNotReady;
                            break;
                        }
                        Status = "TRANSCRIBING";
                        foreach (var q in queue)
                            Completed.Add(q[0] + "|" + q[1]);
                        queue.Clear();
                        Status = "READY";
                        break;
                    case "PAUSEQUEUE":
                        Status = "PAUSED";
                        break;
                    case "LOCKPAUSEQUEUE":
                        Status = "PAUSED";
                        lockedPause = true;
                        break;
                    case "RELEASEDRAGON":
                        lockedPause = false;
                        break;
                    case "CLEARQUEUE":
                        queue.Clear();
                        break;
                    case "SHUTDOWN":
                        stopped = true;
                        break;
                    default:
                        error = ErrUnknownCommand;
                        break;
                }
            }
            return reply;
        }

        public void Dispose()
        {
            if (stopped)
                return;
            stopped = true;
            // wakes the listener waiting for a connection
            try
            {
                using (var client = new NamedPipeClientStream(PipeName))
                    client.Connect(500);
            }
            catch
            {
            }
        }
    }

    internal static class Program
    {
        /// <summary>BgndTranscriptionServer [speaker[|topic...]]...: serves until SHUTDOWN or Enter.</summary>
        private static void Main(string[] args)
        {
            using (var server = new TranscriptionServer(args.Length > 0 ? args : new[] { "Speaker|General" }))
            {
                server.Start();
                Console.WriteLine("listening on pipe " + server.PipeName);
                Console.ReadLine();
            }
        }
    }
}
