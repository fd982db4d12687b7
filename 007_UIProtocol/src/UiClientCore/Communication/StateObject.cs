/*
 * Bundles a socket with a fixed 32768-byte buffer and a StringBuilder, so socket read state
 * travels as one object.
 */
using System;
using System.Text;
using System.Net.Sockets;

namespace UIProtocol.UiClientCore.Communication
{
    public class StateObject
    {
        public Socket WorkSocket;
        public const int BufferSize = 32768;
        public byte[] Buffer = new byte[StateObject.BufferSize];
        public StringBuilder Sb = new StringBuilder();
    }
}
