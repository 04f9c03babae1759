/*
 * Pairs a socket with a 256-byte buffer and a StringBuilder.
 */
using System.Net.Sockets;
using System.Text;

public class StateObject
{
    public Socket workSocket = null;
    public const int BufferSize = 256;
    public byte[] buffer = new byte[BufferSize];
    public StringBuilder sb = new StringBuilder();
}
