/*
 * Handles an exception in one of three modes: it ignores it, writes it to the trace, or shows it
 * in an error dialog titled with DialogTitle, optionally with the exception type and stack trace
 * appended. It also asks the user to confirm deleting a record.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ExceptionHandling
{
	/// <summary>
	/// Reports exceptions to the user in a dialog titled DialogTitle, or to the trace.
	/// </summary>
	public class ExHandler
	{
		public enum enuExHandling { ExIgnore = 0, Continue = 1, HandleDialog = 2 }

		#region Declarations
		private string msDialogTitle = "";
		private bool mbAdvancedErrorMessages = false;
		#endregion

		#region properties
		public string DialogTitle
		{
			get { return this.msDialogTitle; }
			set { this.msDialogTitle = value; }
		}
		public bool AdvancedErrorMessages
		{
			get { return this.mbAdvancedErrorMessages; }
			set { this.mbAdvancedErrorMessages = value; }
		}
		#endregion

		#region methods
		public void HandleException(Exception ex)
		{
			this.HandleException(ex, enuExHandling.HandleDialog);
		}
		public void HandleException(Exception ex, enuExHandling iOnEx)
		{
			switch (iOnEx)
			{
				case enuExHandling.ExIgnore:
					break;
				case enuExHandling.Continue:
					Trace.WriteLine(this.msDialogTitle + ": " + ex.Message);
					break;
				// Any value other than ExIgnore and Continue, including HandleDialog and undefined
				// casts, shows the dialog.
				default:
					this.ShowException(ex);
					break;
			}
		}
		public void ShowException(Exception ex)
		{
			string sMsg = ex.Message;
			// The type name and stack trace follow the message after a blank line.
			if (this.mbAdvancedErrorMessages)
			{
				sMsg = sMsg + Environment.NewLine + Environment.NewLine + ex.GetType().FullName + Environment.NewLine + ex.StackTrace;
			}
			MessageBox.Show(sMsg, this.msDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		public DialogResult DlgDeleteRecord(string sRecord)
		{
			// No is the default button, so pressing Enter declines the delete.
			return MessageBox.Show("Wollen Sie den Datensatz " + sRecord + " löschen?", this.msDialogTitle,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
		}
		#endregion
	}
}
