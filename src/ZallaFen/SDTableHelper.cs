using System.Data;

namespace ZallaFen
{
	public class SDTableHelper
	{
		/// <summary>
		/// New table with the columns of dtSource and the rows the filter selects; an empty filter selects all.
		/// </summary>
		public static DataTable Select(DataTable dtSource, string sFilter)
		{
			DataTable dtRet = dtSource.Clone();
			foreach (DataRow row in dtSource.Select(sFilter))
			{
				dtRet.ImportRow(row);
			}
			return dtRet;
		}
	}
}
