using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>A minimal SMTP server for the tests: accepts every mail and keeps its text.</summary>
sealed class SmtpCapture : IDisposable
{
    private readonly TcpListener listener;
    public readonly List<string> Mails = new List<string>();

    public SmtpCapture(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        // A background thread, so the listener never keeps the test process alive.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        try
        {
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream());
                    var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 test");
                    string line;
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                    {
                        // Clients are served one at a time, and every command except DATA is
                        // simply acknowledged.
                        if (line != "DATA") { writer.WriteLine("250 ok"); continue; }
                        writer.WriteLine("354 go");
                        var mail = new StringBuilder();
                        while ((line = reader.ReadLine()) != ".") mail.AppendLine(line);
                        lock (Mails) Mails.Add(mail.ToString());
                        writer.WriteLine("250 ok");
                    }
                    writer.WriteLine("221 bye");
                }
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Stopping the listener makes AcceptTcpClient throw, and the catch ends the thread.
    /// </summary>
    public void Dispose() => listener.Stop();
}
