using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DatabaseManager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ServerListTests
{
	private static T Field<T>(frmServerList oForm, string sName)
	{
		// GetField returns null for an unknown name, so a wrong field name surfaces here as a
		// NullReferenceException.
		return (T)typeof(frmServerList).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oForm);
	}

	// Shows the form and pumps messages until the search has filled the list, or for a few seconds.
	private static frmServerList ShowForm()
	{
		frmServerList oForm = new frmServerList();
		oForm.Show();
		Stopwatch oWatch = Stopwatch.StartNew();
		// This stops at the first listed item or after 3000 ms, so when nothing fills the list the
		// test waits the full three seconds.
		while (Field<ListView>(oForm, "lstServerList").Items.Count == 0 && oWatch.ElapsedMilliseconds < 3000)
		{
			// No Application.Run loop runs on this thread, so DoEvents is what lets the form
			// handle its pending messages.
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return oForm;
	}

	// Runs oAction while a timer closes any message box it opens; true when one was open.
	private static bool WarningShown(Action oAction)
	{
		bool bShown = false;
		// A Windows Forms timer ticks through this thread's message loop, so it still fires inside
		// the modal loop of a message box that oAction opens.
		using (System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 200 })
		{
			oTimer.Tick += delegate
			{
				foreach (Form oOpenForm in Application.OpenForms.Cast<Form>().ToList())
				{
					// Any open form other than the one under test counts as a warning and is
					// closed.
					if (!(oOpenForm is frmServerList))
					{
						bShown = true;
						oOpenForm.Close();
					}
				}
			};
			oTimer.Start();
			oAction();
			oTimer.Stop();
		}
		return bShown;
	}

	[Fact]
	public void ListsEachInstanceTheBrowserNames()
	{
		using (new SqlBrowser("MYPC", @"MYPC\SQLEXPRESS"))
		using (frmServerList oForm = ShowForm())
		{
			ListView lstServerList = Field<ListView>(oForm, "lstServerList");
			Assert.Equal(new[] { "MYPC", @"MYPC\SQLEXPRESS" }, lstServerList.Items.Cast<ListViewItem>().Select(oItem => oItem.Text));
			Assert.True(Field<Button>(oForm, "btnSelect").Enabled);
		}
	}

	[Fact]
	public void SelectHandsOnThePickedServer()
	{
		using (new SqlBrowser("MYPC", @"MYPC\SQLEXPRESS"))
		using (frmServerList oForm = ShowForm())
		{
			// Index 1 is MYPC\SQLEXPRESS, matching the order asserted in the first test.
			Field<ListView>(oForm, "lstServerList").Items[1].Selected = true;
			Field<Button>(oForm, "btnSelect").PerformClick();
			Assert.Equal(DialogResult.OK, oForm.DialogResult);
			Assert.Equal(@"MYPC\SQLEXPRESS", oForm.SelectedServerName);
		}
	}

	[Fact]
	public void EscapeCancels()
	{
		using (new SqlBrowser("MYPC"))
		using (frmServerList oForm = ShowForm())
		{
			// ProcessDialogKey is protected on Form, so reflection is used to send Escape without
			// a real key press.
			typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oForm, new object[] { Keys.Escape });
			Assert.Equal(DialogResult.Cancel, oForm.DialogResult);
			Assert.Equal("", oForm.SelectedServerName);
		}
	}

	[Fact]
	public void NoServerFoundWarnsAndKeepsSelectDisabled()
	{
		frmServerList oForm = null;
		// No SqlBrowser is started here, and the form is expected to warn while it loads.
		Assert.True(WarningShown(delegate { oForm = ShowForm(); }));
		using (oForm)
		{
			Assert.False(Field<Button>(oForm, "btnSelect").Enabled);
		}
	}

	[Fact]
	public void SelectWithNothingPickedWarnsAndStaysOpen()
	{
		using (new SqlBrowser("MYPC"))
		using (frmServerList oForm = ShowForm())
		{
			Assert.True(WarningShown(delegate { Field<Button>(oForm, "btnSelect").PerformClick(); }));
			// None means the dialog wasn't closed with a result.
			Assert.Equal(DialogResult.None, oForm.DialogResult);
			Assert.True(oForm.Visible);
		}
	}

	[Fact]
	public void RightToLeftCultureLaysTheDialogOutRightToLeft()
	{
		CultureInfo oCulture = Thread.CurrentThread.CurrentCulture;
		// Arabic (Saudi Arabia) is a right-to-left culture; the previous culture is restored in
		// finally so later tests don't inherit it.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("ar-SA");
		try
		{
			using (frmServerList oForm = new frmServerList())
			{
				Assert.Equal(RightToLeft.Yes, oForm.RightToLeft);
			}
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = oCulture;
		}
	}

	[Fact]
	public void GetSQLServerListIsEmptyWhenNothingAnswersAndNamesEachInstanceOnce()
	{
		// This is called before any SqlBrowser starts, expecting no reply within the one-second
		// receive timeout.
		Assert.Empty(CDataBaseConnection.GetSQLServerList());
		using (new SqlBrowser("MYPC", @"MYPC\SQLEXPRESS", "MYPC"))
		{
			// MYPC is reported twice but must appear once, since repeated names are skipped.
			Assert.Equal(new[] { "MYPC", @"MYPC\SQLEXPRESS" }, CDataBaseConnection.GetSQLServerList());
		}
	}
}
