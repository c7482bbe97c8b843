using System.Collections;
using System.Data;
using DRAVEVIO.PCM.DRCommCon;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// The recordings' information that makes a table of recordings.
	/// </summary>
	public class RecordingInformationCollection
	{
		private ArrayList		items		= new ArrayList();

		/// <summary>
		/// Adds a recording's information.
		/// </summary>
		public void Add(IRecordingInformation recordingInformation)
		{
			items.Add(recordingInformation);
		}

		/// <summary>
		/// Removes all recordings' information.
		/// </summary>
		public void Clear()
		{
			items.Clear();
		}

		/// <summary>
		/// A table with the first recording's columns and a row from each recording; a table
		/// with no columns when there is none.
		/// </summary>
		public DataTable GetDataTable()
		{
			DataTable	dataTable	= new DataTable();

			for (int i = 0; i < items.Count; i++)
			{
				IRecordingInformation	recordingInformation	= (IRecordingInformation)items[i];
				if (i == 0)
					recordingInformation.CreateDataTableColumns(dataTable);
				recordingInformation.CreateDataTableRows(dataTable);
			}
			return dataTable;
		}
	}
}
