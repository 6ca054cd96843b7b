/*
 * Sends a command to a TCP server as one XML document and hands back the raw reply text.
 * SendCommand writes the argument pairs as child elements of a "command" root, and Send opens a
 * new connection for each call, writes the request, reads until the server closes its side, then
 * closes. TestConnection only opens and closes a connection. Send reports network failures as
 * false with an empty reply, but XML writing errors in SendCommand are not caught there.
 */
using System;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Xml;

namespace NAVConnector
{
    public class Provider
    {
        /// <summary>
        /// Replaced on every TestConnection and Send call, so it only ever refers to the latest
        /// connection.
        /// </summary>
        TcpClient _tcpClient;
    
        String _hostName;
        int _portNumber;

        public Provider()
        {
            _hostName = "localhost";
            _portNumber = 7777;
        }

        public Provider(String host, int port)
        {
            _hostName = host;
            _portNumber = port;
        }

        public bool TestConnection()
        {
            try
            {
                _tcpClient = new TcpClient(_hostName, _portNumber);
                _tcpClient.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        bool Send(String inMsg, out String outMsg)
        {
            try
            {
                _tcpClient = new TcpClient(_hostName, _portNumber);

                NetworkStream serverStream = _tcpClient.GetStream();

                // The request is encoded with the system default code page, which its XML
                // declaration names; the reply is decoded as UTF-8 below.
                byte[] outStream = Encoding.Default.GetBytes(inMsg);

                serverStream.Write(outStream, 0, outStream.Length);

                // The buffer is sized to the socket's receive buffer, and each pass appends only
                // the bytes actually read.
                byte[] readBuffer = new byte[_tcpClient.ReceiveBufferSize];

                MemoryStream reply = new MemoryStream();
                int read;
                // The loop ends only when Read returns 0, which happens when the server closes its
                // side; a server that keeps the connection open leaves this call blocked.
                do
                {
                    read = serverStream.Read(readBuffer, 0, _tcpClient.ReceiveBufferSize);
                    reply.Write(readBuffer, 0, read);
                } while (read != 0);

                // Decoded once the whole reply is in, so no character is split between reads.
                outMsg = Encoding.UTF8.GetString(reply.ToArray());

                _tcpClient.Close();

                return true;
            }
            catch
            {
                // The null check covers a first call where the TcpClient constructor throws before
                // the field is ever set.
                if (_tcpClient != null)
                    _tcpClient.Close();
                outMsg = String.Empty;
                return false;
            }
        }

        public bool SendCommand(Dictionary<String, String> args, out String resultXml)
        {
            MemoryStream xmlStream = new MemoryStream();

            XmlWriter xmlWriter = new XmlTextWriter(xmlStream, Encoding.Default);

            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("command");

            // Keys become element names and the writer escapes values, so type "userid" with a
            // user value produces <command><type>userid</type><user>…</user></command>.
            foreach (KeyValuePair<String, String> pair in args)
            {
                xmlWriter.WriteElementString(pair.Key, pair.Value);
            }

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();

            // Without rewinding, ReadToEnd would start at the end of the written data and return
            // an empty string.
            xmlStream.Position = 0;

            StreamReader sr = new StreamReader(xmlStream, Encoding.Default);
            String message = sr.ReadToEnd();

            return Send(message, out resultXml);
        }
    }
}
