/*
 * Checks that IdleTime takes the clock from the HTTP Date header of the server named in the
 * TIME_SERVER_URL environment variable. It also checks that IdleTime reports no time set when that
 * variable is empty or nothing answers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class IdleTimeTests
{
    /// <summary>
    /// A local web server that answers every request with this Date header.
    /// </summary>
    public static string StartTimeServer(string date)
    {
        // Port 0 lets the system pick a free port, which is read back below to build the returned
        // address.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // The request is read once and ignored; every connection gets the same fixed
                    // reply, with an empty body and Connection: close, before the client is
                    // disposed.
                    _ = stream.Read(new byte[4096], 0, 4096);
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: " + date + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                }
            }
        });
        return "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
    }

    [Fact]
    public void TakesTheTimeFromTheServersDateHeader()
    {
        Environment.SetEnvironmentVariable("TIME_SERVER_URL", StartTimeServer("Tue, 01 Jan 2030 12:00:00 GMT"));
        try
        {
            Assert.True(IdleTime.SetTime());
            Assert.True(IdleTime.TimeSet());
            // The offset may be up to five seconds, which leaves room for time that passes between
            // the reply and this check.
            TimeSpan offset = IdleTime.GetTime().ToUniversalTime() - new DateTime(2030, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            Assert.InRange(offset.TotalSeconds, 0, 5);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TIME_SERVER_URL", null);
        }
    }

    [Fact]
    public void WithoutAServerSettingOrAnAnswerTheTimeIsNotSet()
    {
        Environment.SetEnvironmentVariable("TIME_SERVER_URL", null);
        Assert.False(IdleTime.SetTime());
        Assert.False(IdleTime.TimeSet());

        // Starting and then stopping a listener yields a port that nothing listens on, so the
        // request fails instead of getting an answer.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        Environment.SetEnvironmentVariable("TIME_SERVER_URL", "http://localhost:" + port + "/");
        try
        {
            Assert.False(IdleTime.SetTime());
            Assert.False(IdleTime.TimeSet());
        }
        finally
        {
            Environment.SetEnvironmentVariable("TIME_SERVER_URL", null);
        }
    }
}
