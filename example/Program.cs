/*
 * Shows the server picker modally and prints the chosen server name only when the dialog returns
 * OK.
 */
using System;
using System.Windows.Forms;
using DatabaseManager;

namespace Example
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			using (frmServerList oServerList = new frmServerList())
			{
				if (oServerList.ShowDialog() == DialogResult.OK)
				{
					Console.WriteLine(oServerList.SelectedServerName);
				}
			}
		}
	}
}
