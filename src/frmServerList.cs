/*
 * Shows a fixed dialog that lists the SQL Server names returned by
 * CDataBaseConnection.GetSQLServerList and lets the user pick one. The constructor sets
 * right-to-left layout for such cultures, applies localized captions and builds the delegate that
 * the Load handler posts to fill the list. Select, or a double-click on an item, stores the
 * trimmed name and closes with OK. Close returns Cancel. The caller reads SelectedServerName after
 * the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace DatabaseManager
{
	public class frmServerList : Form
	{
		/// <summary>
		/// Null until UpdateServerList clears it to empty; it holds a name only after
		/// btnSelect_Click succeeds.
		/// </summary>
		private string sSelectedServerName;
		private delegate void UpdateServerListDelegate();
		private UpdateServerListDelegate UpdateServerListDG;
		private IContainer components;
		private Button btnSelect;
		private Button btnClose;
		private GroupBox grpServerList;
		private ListView lstServerList;

		public frmServerList()
		{
			InitializeComponent();

            // Update according to the current language
            if (Thread.CurrentThread.CurrentCulture.TextInfo.IsRightToLeft) { RightToLeft = RightToLeft.Yes; }

            UpdateLayoutResource();
            UpdateServerListDG = new UpdateServerListDelegate(UpdateServerList);
        }
		private void UpdateLayoutResource()
		{
			ResourceManager rscManager;
            
			rscManager = new ResourceManager("DatabaseManager.Properties.DatabaseManager", System.Reflection.Assembly.GetExecutingAssembly());
            rscManager.IgnoreCase = false;
            // Captions are looked up by control Name. A missing key makes ToString throw, the
            // catch swallows it and the designer text stays. The title has its own try so its
            // absence does not skip the others.
            try
            {
                Text = rscManager.GetObject(this.Name).ToString();
            }
            catch { }
            try
            {
                grpServerList.Text = rscManager.GetObject(grpServerList.Name).ToString();
                btnSelect.Text = rscManager.GetObject(btnSelect.Name).ToString();
                btnClose.Text = rscManager.GetObject(btnClose.Name).ToString();
            }
            catch { }

		}
		public string SelectedServerName { get { return sSelectedServerName; } }
		private void UpdateServerList()
		{
			bool bIsUpdateSuccessful = false;
			Cursor oCurrentCursor = Cursor.Current;

			// The previous cursor is restored in finally, even if fetching the list throws.
			Cursor = Cursors.WaitCursor;
			Application.DoEvents();

			try
			{
				Application.DoEvents();
				sSelectedServerName = "";
				// Select stays disabled unless at least one name is loaded, so a null or empty
				// result leaves it off.
				btnSelect.Enabled = false;

				string[] sServerList = CDataBaseConnection.GetSQLServerList();
				if (sServerList != null)
				{
					if (sServerList.Length > 0)
					{
						bIsUpdateSuccessful = true;

						// Items are cleared only when new names arrived, so a failed refresh
						// leaves earlier entries shown.
						lstServerList.Items.Clear();
						foreach (string sServerName in sServerList)
						{
							Application.DoEvents();
							lstServerList.Items.Add(sServerName.Trim());
						}

						btnSelect.Enabled = true;
					}
				}

				// Covers both a null and an empty server list.
				if (!bIsUpdateSuccessful)
				{
					ResourceManager rscManager;

					rscManager = new ResourceManager("DatabaseManager.Properties.DatabaseManager", System.Reflection.Assembly.GetExecutingAssembly());
                    rscManager.IgnoreCase = false;
                    try
                    {
                        MessageBox.Show(rscManager.GetObject("message_no_sql_server_found").ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch { }
				}

			}
			catch { }
			finally
			{
				Cursor = oCurrentCursor;
			}
		}
		private void frmServerList_Load(object sender, EventArgs e)
		{
			// BeginInvoke queues the refresh so the Load handler returns before the slow server
			// lookup starts.
			BeginInvoke(UpdateServerListDG);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btnSelect_Click(object sender, EventArgs e)
		{
			// MultiSelect is false, so the count is 0 or 1 and 0 shows the prompt below.
			if (lstServerList.SelectedItems.Count == 1)
			{
				sSelectedServerName = lstServerList.SelectedItems[0].Text.Trim();
				DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				ResourceManager rscManager;

				rscManager = new ResourceManager("DatabaseManager.Properties.DatabaseManager", System.Reflection.Assembly.GetExecutingAssembly());
                rscManager.IgnoreCase = false;
                try
                {
                    MessageBox.Show(rscManager.GetObject("message_please_select_one_sql_server").ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch { }
			}
		}

		/// <summary>
		/// A double-click follows the same path as the Select button.
		/// </summary>
		private void lstServerList_DoubleClick(object sender, EventArgs e) { btnSelect_Click(sender, e); }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnSelect = new Button();
			this.btnClose = new Button();
			this.grpServerList = new GroupBox();
			this.lstServerList = new ListView();
			this.grpServerList.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnSelect
			// 
			this.btnSelect.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnSelect.Location = new Point(148, 196);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new Size(95, 30);
			this.btnSelect.TabIndex = 4;
			this.btnSelect.Text = "&Select";
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new EventHandler(this.btnSelect_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Location = new Point(47, 196);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(95, 30);
			this.btnClose.TabIndex = 3;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// grpServerList
			// 
			this.grpServerList.Controls.Add(this.lstServerList);
			this.grpServerList.Location = new Point(12, 3);
			this.grpServerList.Name = "grpServerList";
			this.grpServerList.Size = new Size(270, 187);
			this.grpServerList.TabIndex = 5;
			this.grpServerList.TabStop = false;
			this.grpServerList.Text = "Server List";
			// 
			// lstServerList
			// 
			this.lstServerList.FullRowSelect = true;
			this.lstServerList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.lstServerList.Location = new Point(9, 19);
			this.lstServerList.MultiSelect = false;
			this.lstServerList.Name = "lstServerList";
			this.lstServerList.Size = new Size(252, 162);
			this.lstServerList.TabIndex = 0;
			this.lstServerList.UseCompatibleStateImageBehavior = false;
			this.lstServerList.View = View.List;
			this.lstServerList.DoubleClick += new EventHandler(this.lstServerList_DoubleClick);
			// 
			// frmServerList
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(292, 234);
			this.ControlBox = false;
			this.Controls.Add(this.grpServerList);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmServerList";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Server List";
			this.Load += new EventHandler(this.frmServerList_Load);
			this.grpServerList.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
