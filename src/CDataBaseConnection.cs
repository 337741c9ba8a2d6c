using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DatabaseManager
{
	public class CDataBaseConnection
	{
		/// <summary>
		/// Asks the SQL Server Browsers (UDP 1434) at SQLBrowserAddress, the broadcast address when unset,
		/// for their instances: SERVER for the default instance, else SERVER\INSTANCE, each once.
		/// </summary>
		public static string[] GetSQLServerList()
		{
			List<string> oServerList = new List<string>();
			string sAddress = ConfigurationManager.AppSettings["SQLBrowserAddress"];
			IPAddress oAddress = String.IsNullOrEmpty(sAddress) ? IPAddress.Broadcast : IPAddress.Parse(sAddress);

			using (UdpClient oClient = new UdpClient())
			{
				oClient.EnableBroadcast = true;
				oClient.Client.ReceiveTimeout = 1000;
				try
				{
					// CLNT_BCAST_EX; answers are collected until none comes within the timeout.
					oClient.Send(new byte[] { 0x02 }, 1, new IPEndPoint(oAddress, 1434));
					while (true)
					{
						IPEndPoint oRemote = null;
						byte[] bResponse = oClient.Receive(ref oRemote);
						// SVR_RESP, a 2-byte little-endian length, then the records
						if (bResponse.Length < 3 || bResponse[0] != 0x05)
						{
							continue;
						}
						int iLength = Math.Min(bResponse[1] | (bResponse[2] << 8), bResponse.Length - 3);
						string sText = Encoding.ASCII.GetString(bResponse, 3, iLength);
						foreach (string sRecord in sText.Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
						{
							string sServerName = null;
							string sInstanceName = null;
							string[] sFields = sRecord.Split(';');
							for (int i = 0; i + 1 < sFields.Length; i += 2)
							{
								if (sFields[i] == "ServerName")
								{
									sServerName = sFields[i + 1];
								}
								else if (sFields[i] == "InstanceName")
								{
									sInstanceName = sFields[i + 1];
								}
							}
							if (sServerName == null)
							{
								continue;
							}
							string sName = (sInstanceName == null || sInstanceName == "MSSQLSERVER") ? sServerName : sServerName + "\\" + sInstanceName;
							if (!oServerList.Contains(sName))
							{
								oServerList.Add(sName);
							}
						}
					}
				}
				catch (SocketException) { }
			}
			return oServerList.ToArray();
		}
	}
}
