using System.Data;

namespace DRAVEVIO.PCM.DRCommCon
{
	/// <summary>
	/// A recording's information as it fills a table of recordings.
	/// </summary>
	public interface IRecordingInformation
	{
		/// <summary>
		/// Adds the table's columns.
		/// </summary>
		void CreateDataTableColumns(DataTable dataTable);

		/// <summary>
		/// Adds or updates this recording's row.
		/// </summary>
		void CreateDataTableRows(DataTable dataTable);
	}
}
