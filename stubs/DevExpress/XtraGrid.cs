// Stand-in for DevExpress.XtraGrid (DevExpress is not served by any registry): a grid control on the Windows Forms
// DataGridView, with the view, column and option members VelviDor's forms call.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	public class ViewCollection : List<BaseView>
	{
	}

	public class GridControl : DataGridView
	{
		public GridControl()
		{
			ViewCollection = new ViewCollection();
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			MultiSelect = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		}
		public BaseView MainView { get; set; }
		public ViewCollection ViewCollection { get; private set; }
		public void BeginUpdate() { SuspendLayout(); }
		public void EndUpdate() { ResumeLayout(); }

		/// <summary>Enter reaches the KeyDown handlers instead of moving to the next row.</summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if ((keyData & Keys.KeyCode) == Keys.Enter)
			{
				KeyEventArgs e = new KeyEventArgs(keyData);
				OnKeyDown(e);
				if (e.Handled)
					return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}

namespace DevExpress.XtraGrid.Columns
{
	public class OptionsColumn
	{
		private readonly DataGridViewColumn mColumn;

		public OptionsColumn(DataGridViewColumn column) { mColumn = column; }
		public bool AllowEdit
		{
			get { return !mColumn.ReadOnly; }
			set { mColumn.ReadOnly = !value; }
		}
	}

	/// <summary>A grid column, kept in the DataGridView's column.</summary>
	public class GridColumn
	{
		private readonly DataGridViewColumn mColumn;

		public GridColumn(DataGridViewColumn column)
		{
			mColumn = column;
			OptionsColumn = new OptionsColumn(column);
		}
		public OptionsColumn OptionsColumn { get; private set; }
		public bool Visible { get { return mColumn.Visible; } set { mColumn.Visible = value; } }
		public int Width { get { return mColumn.Width; } set { mColumn.Width = value; } }
		public string Caption { get { return mColumn.HeaderText; } set { mColumn.HeaderText = value; } }
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public class BaseView
	{
		public string Name { get; set; }
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public class OptionsCustomization
	{
		public bool AllowGroup { get; set; }
	}

	public class OptionsView
	{
		public bool ShowGroupPanel { get; set; }
	}

	public class GridColumnCollection
	{
		private readonly GridView mView;

		public GridColumnCollection(GridView view) { mView = view; }
		public GridColumn this[string fieldName]
		{
			get
			{
				DataGridViewColumn column = mView.GridControl.Columns[fieldName];
				return column == null ? null : new GridColumn(column);
			}
		}
	}

	public class GridView : BaseView, System.ComponentModel.ISupportInitialize
	{
		public GridView()
		{
			OptionsCustomization = new OptionsCustomization();
			OptionsView = new OptionsView();
			Columns = new GridColumnCollection(this);
		}
		public GridControl GridControl { get; set; }
		public OptionsCustomization OptionsCustomization { get; private set; }
		public OptionsView OptionsView { get; private set; }
		public GridColumnCollection Columns { get; private set; }
		/// <summary>
		/// BeginInit and EndInit do nothing in this stub, whereas DevExpress holds back the view's
		/// updates between them.
		/// </summary>
		public void BeginInit() { }
		public void EndInit() { }

		public int[] GetSelectedRows()
		{
			List<int> rows = new List<int>();
			foreach (DataGridViewRow row in GridControl.SelectedRows)
				rows.Add(row.Index);
			rows.Sort();
			return rows.ToArray();
		}

		/// <summary>The focused row is the current row, else the first selected one.</summary>
		public object GetFocusedRowCellValue(string fieldName)
		{
			// With no current cell this stub falls back to the first selected row, while
			// DevExpress reads the focused row handle.
			int row = GridControl.CurrentCellAddress.Y;
			if (row < 0)
			{
				int[] selected = GetSelectedRows();
				if (selected.Length == 0)
					return null;
				row = selected[0];
			}
			return GridControl.Rows[row].Cells[fieldName].Value;
		}

		/// <summary>Shows every column of the data source again, captioned with its name.</summary>
		public void PopulateColumns()
		{
			// In this stub PopulateColumns only makes the existing DataGridView columns visible
			// and captions them with their DataPropertyName, unlike DevExpress, where it builds
			// the view's columns from the data source.
			foreach (DataGridViewColumn column in GridControl.Columns)
			{
				column.Visible = true;
				column.HeaderText = column.DataPropertyName;
			}
		}

		public void SelectRow(int rowHandle)
		{
			GridControl.Rows[rowHandle].Selected = true;
		}
	}
}
