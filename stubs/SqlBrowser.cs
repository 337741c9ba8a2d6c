// Stand-in for the SQL Server Browser service, which can't be had here: it binds UDP 127.0.0.1:1434 and
// answers each CLNT_BCAST_EX (0x02) or CLNT_UCAST_EX (0x03) request with one SVR_RESP listing the
// instances it was given (SERVER for the default instance, SERVER\INSTANCE for a named one).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class SqlBrowser : IDisposable
{
	private UdpClient oServer;
	private byte[] bResponse;

	public SqlBrowser(params string[] sInstances)
	{
		StringBuilder oText = new StringBuilder();
		foreach (string sInstance in sInstances)
		{
			string[] sParts = sInstance.Split('\\');
			oText.Append("ServerName;" + sParts[0] + ";InstanceName;" + (sParts.Length > 1 ? sParts[1] : "MSSQLSERVER") + ";IsClustered;No;Version;15.0.2000.5;tcp;1433;;");
		}
		byte[] bText = Encoding.ASCII.GetBytes(oText.ToString());
		bResponse = new byte[bText.Length + 3];
		bResponse[0] = 0x05;
		bResponse[1] = (byte)bText.Length;
		bResponse[2] = (byte)(bText.Length >> 8);
		bText.CopyTo(bResponse, 3);

		oServer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
		new Thread(Serve) { IsBackground = true }.Start();
	}

	private void Serve()
	{
		try
		{
			while (true)
			{
				IPEndPoint oRemote = null;
				byte[] bRequest = oServer.Receive(ref oRemote);
				if (bRequest.Length > 0 && (bRequest[0] == 0x02 || bRequest[0] == 0x03))
				{
					oServer.Send(bResponse, bResponse.Length, oRemote);
				}
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	public void Dispose()
	{
		oServer.Close();
	}

	public static void Main(string[] args)
	{
		using (new SqlBrowser(args))
		{
			Console.WriteLine("SQL Server Browser stand-in on 127.0.0.1:1434 (Ctrl+C stops it)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
