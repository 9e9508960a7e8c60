// Stand-in for DevExpress.XtraEditors (DevExpress is not served by any registry): the members VelviDor's forms
// call, each on the Windows Forms control that does the work.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
	}

	public static class XtraMessageBox
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}
	}

	public class AppearanceOptions
	{
		public bool UseForeColor { get; set; }
	}

	/// <summary>Colours of a control; a colour set here is the control's own.</summary>
	public class AppearanceObject
	{
		private readonly Control mControl;

		public AppearanceObject(Control control)
		{
			mControl = control;
			Options = new AppearanceOptions();
		}
		public AppearanceOptions Options { get; private set; }
		public Color ForeColor
		{
			get { return mControl.ForeColor; }
			set { mControl.ForeColor = value; }
		}
	}

	public class LabelControl : Label
	{
		public LabelControl()
		{
			AutoSize = true;
			Appearance = new AppearanceObject(this);
		}
		public AppearanceObject Appearance { get; private set; }
	}

	public class SimpleButton : Button
	{
	}

	public class ComboBoxEdit : ComboBox
	{
		public ComboBoxEdit()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Properties = new RepositoryItemComboBox(this);
		}
		public RepositoryItemComboBox Properties { get; private set; }
	}
}

namespace DevExpress.XtraEditors.Repository
{
	public class RepositoryItemComboBox : ISupportInitialize
	{
		public RepositoryItemComboBox(ComboBox owner)
		{
			Items = new ComboBoxItemCollection(owner);
			Buttons = new EditorButtonCollection();
		}
		public ComboBoxItemCollection Items { get; private set; }
		public EditorButtonCollection Buttons { get; private set; }
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum ButtonPredefines { Combo }

	public class EditorButton
	{
		public EditorButton(ButtonPredefines kind)
		{
			Kind = kind;
		}
		public ButtonPredefines Kind { get; private set; }
	}

	public class EditorButtonCollection : List<EditorButton>
	{
	}

	/// <summary>The items of a combo box editor, kept in the Windows Forms combo box itself.</summary>
	public class ComboBoxItemCollection
	{
		private readonly ComboBox mOwner;

		public ComboBoxItemCollection(ComboBox owner)
		{
			mOwner = owner;
		}
		public int Add(object item) { return mOwner.Items.Add(item); }
		public void Clear() { mOwner.Items.Clear(); }
		public void BeginUpdate() { mOwner.BeginUpdate(); }
		public void EndUpdate() { mOwner.EndUpdate(); }
	}
}
