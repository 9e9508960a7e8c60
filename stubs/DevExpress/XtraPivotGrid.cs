// Stand-in for DevExpress.XtraPivotGrid (DevExpress is not served by any registry): a pivot control on Windows Forms
// that computes its cross table from the bound DataTable, with the members VelviDor's pivot window calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DevExpress.XtraPivotGrid
{
	public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }

	/// <summary>
	/// This stub knows only year, quarter and month besides Default, whereas DevExpress's
	/// PivotGroupInterval also has day, week, numeric, alphabetical and other intervals.
	/// </summary>
	public enum PivotGroupInterval { Default, DateYear, DateQuarter, DateMonth }

	public class PivotGridField
	{
		public PivotGridField(string fieldName, PivotArea area)
		{
			FieldName = fieldName;
			Caption = fieldName;
			Name = fieldName;
			Area = area;
			AreaIndex = int.MaxValue;
		}
		public string Name { get; set; }
		public string FieldName { get; set; }
		public string Caption { get; set; }
		public PivotArea Area { get; set; }
		public int AreaIndex { get; set; }
		public PivotGroupInterval GroupInterval { get; set; }
		public PivotGridGroup Group { get; internal set; }

		/// <summary>The value this field shows for a row of the data: the column's value or its date interval.</summary>
		internal object GetValue(DataRow row)
		{
			object value = row[FieldName];
			if (!(value is DateTime))
				return value;
			DateTime date = (DateTime)value;
			switch (GroupInterval)
			{
				case PivotGroupInterval.DateYear: return date.Year;
				case PivotGroupInterval.DateQuarter: return (date.Month - 1) / 3 + 1;
				case PivotGroupInterval.DateMonth: return date.Month;
				default: return value;
			}
		}
	}

	public class PivotGridFieldCollection : IEnumerable<PivotGridField>
	{
		private readonly PivotGridControl mOwner;
		private readonly List<PivotGridField> mFields = new List<PivotGridField>();

		internal PivotGridFieldCollection(PivotGridControl owner) { mOwner = owner; }
		public PivotGridField this[string name] { get { return mFields.FirstOrDefault(f => f.Name == name); } }
		public void Add(PivotGridField field)
		{
			mFields.Add(field);
			mOwner.RefreshData();
		}
		public IEnumerator<PivotGridField> GetEnumerator() { return mFields.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Fields that stand next to each other in one area and move together.</summary>
	public class PivotGridGroup
	{
		private readonly PivotGridControl mOwner;
		internal readonly List<PivotGridField> mFields = new List<PivotGridField>();

		internal PivotGridGroup(PivotGridControl owner) { mOwner = owner; }
		public IList<PivotGridField> Fields { get { return mFields.AsReadOnly(); } }

		/// <summary>Adds a field behind the group's last one, taking it out of any other group.</summary>
		public void Add(PivotGridField field)
		{
			if (field.Group != null)
				field.Group.Detach(field);
			PivotGridField last = mFields[mFields.Count - 1];
			field.Area = last.Area;
			field.AreaIndex = last.AreaIndex;
			mFields.Add(field);
			field.Group = this;
			mOwner.RefreshData();
		}

		public void Remove(PivotGridField field)
		{
			Detach(field);
			mOwner.RefreshData();
		}

		private void Detach(PivotGridField field)
		{
			mFields.Remove(field);
			field.Group = null;
			if (mFields.Count < 2)
			{
				foreach (PivotGridField rest in mFields)
					rest.Group = null;
				mFields.Clear();
				mOwner.Groups.Remove(this);
			}
		}
	}

	public class PivotGridGroupCollection : List<PivotGridGroup>
	{
		private readonly PivotGridControl mOwner;

		internal PivotGridGroupCollection(PivotGridControl owner) { mOwner = owner; }

		public PivotGridGroup Add(params PivotGridField[] fields)
		{
			PivotGridGroup group = new PivotGridGroup(mOwner);
			base.Add(group);
			group.mFields.Add(fields[0]);
			fields[0].Group = group;
			for (int i = 1; i < fields.Length; i++)
				group.Add(fields[i]);
			return group;
		}
	}

	public class PivotPopupMenuEventArgs : EventArgs
	{
		public PivotPopupMenuEventArgs(PivotGridField field, ContextMenuStrip menu)
		{
			Field = field;
			Menu = menu;
		}
		public PivotGridField Field { get; private set; }
		public ContextMenuStrip Menu { get; private set; }
	}

	/// <summary>
	/// Header areas (filter, column, row, data) above a grid with the cross table: a row per combination of row-field
	/// values, a column per combination of column-field values and data field, each cell the sum of a numeric data field
	/// (the count of values for other types), with grand totals.
	/// </summary>
	public class PivotGridControl : UserControl
	{
		/// <summary>
		/// The stub's area names and the grand total caption are fixed German texts, while
		/// DevExpress takes these from its localizer.
		/// </summary>
		private static readonly PivotArea[] cAreas = { PivotArea.FilterArea, PivotArea.ColumnArea, PivotArea.RowArea, PivotArea.DataArea };
		private static readonly string[] cAreaCaptions = { "Filterbereich", "Spaltenbereich", "Zeilenbereich", "Datenbereich" };
		public const string cGrandTotal = "Gesamtsumme";

		private readonly Dictionary<PivotArea, FlowLayoutPanel> mHeaderPanels = new Dictionary<PivotArea, FlowLayoutPanel>();
		private readonly DataGridView mGrid = new DataGridView();
		private DataTable mDataSource;
		private int miUpdateLevel;

		public event EventHandler<PivotPopupMenuEventArgs> PopupMenuShowing;

		public PivotGridControl()
		{
			Fields = new PivotGridFieldCollection(this);
			Groups = new PivotGridGroupCollection(this);
			mGrid.Dock = DockStyle.Fill;
			mGrid.ReadOnly = true;
			mGrid.AllowUserToAddRows = false;
			mGrid.RowHeadersVisible = false;
			Controls.Add(mGrid);
			for (int i = cAreas.Length - 1; i >= 0; i--)
			{
				FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, BorderStyle = BorderStyle.FixedSingle };
				panel.Controls.Add(new Label { Text = cAreaCaptions[i] + ":", AutoSize = true, Margin = new Padding(3, 8, 3, 3) });
				mHeaderPanels[cAreas[i]] = panel;
				Controls.Add(panel);
			}
		}

		public PivotGridFieldCollection Fields { get; private set; }
		public PivotGridGroupCollection Groups { get; private set; }
		/// <summary>
		/// DataSource is typed DataTable in this stub, whereas DevExpress's
		/// PivotGridControl.DataSource takes any object.
		/// </summary>
		public DataTable DataSource
		{
			get { return mDataSource; }
			set { mDataSource = value; RefreshData(); }
		}

		public void BeginUpdate() { miUpdateLevel++; }
		public void EndUpdate()
		{
			miUpdateLevel--;
			RefreshData();
		}

		/// <summary>Puts a field, with its group, at a place in an area.</summary>
		private void SetFieldArea(PivotGridField field, PivotArea area, int areaIndex)
		{
			foreach (PivotGridField member in field.Group != null ? field.Group.Fields : new[] { field })
			{
				member.Area = area;
				member.AreaIndex = areaIndex;
			}
			RefreshData();
		}

		/// <summary>The fields of an area in order; a group's fields follow its first one.</summary>
		private List<PivotGridField> FieldsIn(PivotArea area)
		{
			List<PivotGridField> ordered = new List<PivotGridField>();
			foreach (PivotGridField field in Fields.Where(f => f.Area == area).OrderBy(f => f.AreaIndex))
			{
				if (ordered.Contains(field))
					continue;
				if (field.Group == null)
					ordered.Add(field);
				else
					ordered.AddRange(field.Group.Fields);
			}
			for (int i = 0; i < ordered.Count; i++)
			{
				ordered[i].Area = area;
				ordered[i].AreaIndex = i;
			}
			return ordered;
		}

		public void RefreshData()
		{
			if (miUpdateLevel > 0)
				return;
			Dictionary<PivotArea, List<PivotGridField>> areas = cAreas.ToDictionary(a => a, FieldsIn);
			foreach (PivotArea area in cAreas)
			{
				FlowLayoutPanel panel = mHeaderPanels[area];
				while (panel.Controls.Count > 1)
					panel.Controls[1].Dispose();
				foreach (PivotGridField field in areas[area])
					panel.Controls.Add(CreateHeader(field));
			}
			FillGrid(areas[PivotArea.RowArea], areas[PivotArea.ColumnArea], areas[PivotArea.DataArea]);
		}

		private Button CreateHeader(PivotGridField field)
		{
			Button header = new Button { Text = field.Caption, AutoSize = true, Tag = field, ContextMenuStrip = new ContextMenuStrip() };
			header.ContextMenuStrip.Opening += (s, e) => BuildHeaderMenu(field, header.ContextMenuStrip);
			// Here a left click on a header opens a menu whose entries move the field between
			// areas, whereas DevExpress lets the user drag field headers between areas.
			header.Click += (s, e) => header.ContextMenuStrip.Show(header, new Point(0, header.Height));
			return header;
		}

		private void BuildHeaderMenu(PivotGridField field, ContextMenuStrip menu)
		{
			menu.Items.Clear();
			for (int i = 0; i < cAreas.Length; i++)
			{
				PivotArea area = cAreas[i];
				if (area != field.Area)
					menu.Items.Add(cAreaCaptions[i], null, (s, e) => SetFieldArea(field, area, int.MaxValue));
			}
			if (PopupMenuShowing != null)
				PopupMenuShowing(this, new PivotPopupMenuEventArgs(field, menu));
		}

		private static object[] KeyOf(DataRow row, List<PivotGridField> fields)
		{
			return fields.Select(f => f.GetValue(row)).ToArray();
		}

		private static int CompareKeys(object[] a, object[] b)
		{
			for (int i = 0; i < a.Length; i++)
			{
				int result = a[i] is DBNull || b[i] is DBNull
					? (a[i] is DBNull ? 0 : 1) - (b[i] is DBNull ? 0 : 1)
					: Comparer.Default.Compare(a[i], b[i]);
				if (result != 0)
					return result;
			}
			return 0;
		}

		private static string Text(object[] key)
		{
			return string.Join(" | ", key.Select(v => Convert.ToString(v)));
		}

		/// <summary>The summary of a data field over rows: the sum of numeric values, else the count of values.</summary>
		private object Summary(IEnumerable<DataRow> rows, PivotGridField dataField)
		{
			List<object> values = rows.Select(r => r[dataField.FieldName]).Where(v => !(v is DBNull)).ToList();
			Type type = mDataSource.Columns[dataField.FieldName].DataType;
			bool numeric = Type.GetTypeCode(type) >= TypeCode.SByte && Type.GetTypeCode(type) <= TypeCode.Decimal;
			if (!numeric)
				return values.Count;
			return values.Count == 0 ? (object)null : values.Sum(v => Convert.ToDecimal(v));
		}

		private void FillGrid(List<PivotGridField> rowFields, List<PivotGridField> columnFields, List<PivotGridField> dataFields)
		{
			mGrid.Rows.Clear();
			mGrid.Columns.Clear();
			if (mDataSource == null)
				return;
			List<DataRow> rows = mDataSource.Rows.Cast<DataRow>().ToList();
			List<object[]> rowKeys = Distinct(rows, rowFields);
			List<object[]> columnKeys = Distinct(rows, columnFields);

			foreach (PivotGridField field in rowFields)
				mGrid.Columns.Add(field.Name, field.Caption);
			if (rowFields.Count == 0)
				mGrid.Columns.Add("RowHeader", "");
			int iFirstCell = mGrid.Columns.Count;
			List<Func<DataRow, bool>> columnFilters = new List<Func<DataRow, bool>>();
			foreach (object[] columnKey in columnKeys)
			{
				foreach (PivotGridField dataField in dataFields)
				{
					string header = columnFields.Count == 0 ? dataField.Caption : Text(columnKey);
					if (columnFields.Count > 0 && dataFields.Count > 1)
						header += " - " + dataField.Caption;
					mGrid.Columns.Add("Cell" + mGrid.Columns.Count, header);
				}
				object[] key = columnKey;
				columnFilters.Add(r => CompareKeys(KeyOf(r, columnFields), key) == 0);
			}
			if (columnFields.Count > 0)
			{
				foreach (PivotGridField dataField in dataFields)
					mGrid.Columns.Add("Cell" + mGrid.Columns.Count, cGrandTotal + (dataFields.Count > 1 ? " - " + dataField.Caption : ""));
				columnFilters.Add(r => true);
			}

			foreach (object[] rowKey in rowKeys)
				AddRow(rowKey, rows.Where(r => CompareKeys(KeyOf(r, rowFields), rowKey) == 0).ToList(), columnFilters, dataFields, rowFields.Count);
			if (rowFields.Count > 0)
			{
				object[] totalKey = new object[rowFields.Count];
				totalKey[0] = cGrandTotal;
				AddRow(totalKey, rows, columnFilters, dataFields, rowFields.Count);
			}
		}

		private static List<object[]> Distinct(List<DataRow> rows, List<PivotGridField> fields)
		{
			List<object[]> keys = new List<object[]>();
			foreach (DataRow row in rows)
			{
				object[] key = KeyOf(row, fields);
				if (!keys.Any(k => CompareKeys(k, key) == 0))
					keys.Add(key);
			}
			keys.Sort(CompareKeys);
			return keys;
		}

		private void AddRow(object[] rowKey, List<DataRow> rows, List<Func<DataRow, bool>> columnFilters, List<PivotGridField> dataFields, int rowFieldCount)
		{
			List<object> cells = new List<object>(rowFieldCount == 0 ? new object[] { cGrandTotal } : rowKey);
			foreach (Func<DataRow, bool> filter in columnFilters)
			{
				List<DataRow> cellRows = rows.Where(filter).ToList();
				foreach (PivotGridField dataField in dataFields)
					cells.Add(cellRows.Count == 0 ? null : Summary(cellRows, dataField));
			}
			mGrid.Rows.Add(cells.ToArray());
		}

		/// <summary>Saves the area, place and group of each field.</summary>
		public void SaveLayoutToXml(string path)
		{
			new XElement("PivotGridLayout",
				Fields.Select(f => new XElement("Field", new XAttribute("Name", f.Name), new XAttribute("Area", f.Area), new XAttribute("AreaIndex", f.AreaIndex))),
				Groups.Select(g => new XElement("Group", g.Fields.Select(f => new XElement("FieldRef", new XAttribute("Name", f.Name))))))
				.Save(path);
		}

		/// <summary>Restores the areas, places and groups of the fields named in the file.</summary>
		public void RestoreLayoutFromXml(string path)
		{
			XElement layout = XElement.Load(path);
			BeginUpdate();
			foreach (PivotGridGroup group in Groups.ToList())
				foreach (PivotGridField field in group.Fields.ToList())
					group.Remove(field);
			foreach (XElement element in layout.Elements("Field"))
			{
				PivotGridField field = Fields[(string)element.Attribute("Name")];
				if (field == null)
					continue;
				field.Area = (PivotArea)Enum.Parse(typeof(PivotArea), (string)element.Attribute("Area"));
				field.AreaIndex = (int)element.Attribute("AreaIndex");
			}
			foreach (XElement element in layout.Elements("Group"))
			{
				PivotGridField[] members = element.Elements("FieldRef").Select(e => Fields[(string)e.Attribute("Name")]).Where(f => f != null).ToArray();
				if (members.Length > 1)
					Groups.Add(members);
			}
			EndUpdate();
		}
	}
}
