// Stand-in for LumiSoft.Net (core types): event arguments, async-op state, memory stream and the
// connection rules of LumiSoft's TCP client (trusted certificates only). Written from RalviDor's calls.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace LumiSoft.Net
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; }
    }

    public enum AsyncOP_State { WaitingForStart, Active, Completed }
}

namespace LumiSoft.Net.TCP
{
    /// <summary>Shared connection helpers of the IMAP and SMTP clients.</summary>
    internal static class TcpRules
    {
        /// <summary>LumiSoft's rule: a certificate passes when the chain is trusted; a host-name mismatch alone is accepted.</summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None || errors == SslPolicyErrors.RemoteCertificateNameMismatch;
        }

        /// <summary>Opens the TCP connection itself, so the local and remote end points are known.</summary>
        public static Socket OpenSocket(string host, int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IPAddress address;
                if (!IPAddress.TryParse(host, out address))
                    address = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork) ?? throw new SocketException((int)SocketError.HostNotFound);
                socket.Connect(new IPEndPoint(address, port));
                return socket;
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }
    }
}

namespace LumiSoft.Net.IO
{
    public class MemoryStreamEx : MemoryStream
    {
        public MemoryStreamEx() { }
        /// <summary>
        /// memSize is only the starting capacity here, and all data stays in memory. LumiSoft's
        /// MemoryStreamEx moves the data to a file once it grows past memSize.
        /// </summary>
        public MemoryStreamEx(int memSize) : base(memSize) { }
    }
}
