/*
 * Describes one MEDREC16 recording and writes it into a DataTable summary. Integer properties use
 * -1 to mean "not set", and string properties use the empty string. CreateDataTableColumns must
 * run on a table before CreateDataTableRows. CreateDataTableRows then finds or creates the row for
 * RecordingIdentity and copies in only the properties that have been set. Unset properties leave
 * the column default on a new row, or the earlier value on an existing row.
 */
using System;
using System.Data;
using DRAVEVIO.PCM.DRCommCon;

namespace DRAVEVIO.PCM.DRCON
{
	/// <summary>
	/// Recording information of a MEDREC16 recorder.
	/// </summary>
	public class RecordingInformationMedrec16 : IRecordingInformation
	{
		/// <summary>
		/// Sets every sentinel explicitly, so a new instance writes only RecordingIdentity and
		/// RecorderId until callers assign more. The channel counts are not touched here but keep
		/// their -1 initializers.
		/// </summary>
		public RecordingInformationMedrec16()
		{
			recordingIdentity = -1;
			samplingFrequency = -1;			
			systemFreq = -1;
			recorderId = "MEDREC16";
			trigDateTime = "";
			trigChannel = "";
			recordingNumber = "";			
			totalRecordingTime = "";
			preTriggeringTimeSetting = "";
			postTriggeringTimeSetting = "";
			preTriggeringTime = "";
			postTriggeringTime = "";
		    stationId = "";
			IEDNumber = "";
			iedName = ""; 
			iedType = "";
			objName = "";
		}

		/// <summary>
		/// Automatically called when using a using statement
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// This is the row key. CreateDataTableRows looks up and overwrites the row whose
		/// RecordingIdentity matches, so two instances with the same value share one row.
		/// </summary>
		private int recordingIdentity = -1;

		public int RecordingIdentity
		{
			get
			{
				return this.recordingIdentity;
			}
			set
			{
				this.recordingIdentity = value;
			}
		}
		private int samplingFrequency = -1;
		public int SamplingFrequency
		{
			get
			{
				return this.samplingFrequency;
			}
			set
			{
				this.samplingFrequency = value;
			}
		}


		/// <summary>
		/// A value of -1 means the count is unknown and leaves the AIChsUsed cell untouched; the
		/// same rule applies to the BI count below.
		/// </summary>
		private int aIChannelsUsed = -1;
		public int AIChannelsUsed
		{
			get
			{
				return this.aIChannelsUsed;
			}
			set
			{
				this.aIChannelsUsed = value;
			}
		}

		private int bIChannelsUsed = -1;
		public int BIChannelsUsed
		{
			get
			{
				return this.bIChannelsUsed;
			}
			set
			{
				this.bIChannelsUsed = value;
			}
		}



		/// <summary>
		/// Create columns for data table 
		/// </summary>
		public void CreateDataTableColumns(DataTable dataTable)
		{
			// Every column is typed as string, so numeric properties are stored as text. Adding a
			// column name that already exists in the table throws, so this runs once per table.
			DataColumn c1 = new DataColumn();
			c1.DataType = System.Type.GetType("System.String");
			// Only the key column rejects DBNull, so every row must carry a RecordingIdentity.
			c1.AllowDBNull = false;
			c1.Caption = "RecordingIdentity";
			c1.ColumnName = "RecordingIdentity";
			c1.DefaultValue = "No-value";
			dataTable.Columns.Add(c1);

			DataColumn c2 = new DataColumn();
			c2.DataType = System.Type.GetType("System.String");
			c2.AllowDBNull = true;
			c2.Caption = "AI chs used";
			c2.ColumnName = "AIChsUsed";
			c2.DefaultValue = "No-value";
			dataTable.Columns.Add(c2);

			DataColumn c3 = new DataColumn();
			c3.DataType = System.Type.GetType("System.String");
			c3.AllowDBNull = true;
			c3.Caption = "BI chs used";
			c3.ColumnName = "BIChsUsed";
			c3.DefaultValue = "No-value";
			dataTable.Columns.Add(c3);

			DataColumn c4 = new DataColumn();
			c4.DataType = System.Type.GetType("System.String");
			c4.AllowDBNull = true;
			c4.Caption = "Sampling Frequency";
			c4.ColumnName = "SamplingFrequency";
			c4.DefaultValue = "No-value";
			dataTable.Columns.Add(c4);

			DataColumn c5 = new DataColumn();
			c5.DataType = System.Type.GetType("System.String");
			c5.AllowDBNull = true;
			c5.Caption = "Line Frequency";
			c5.ColumnName = "SystemFreq";
			c5.DefaultValue = "No-value";
			dataTable.Columns.Add(c5);

            DataColumn c6 = new DataColumn();
            c6.DataType = System.Type.GetType("System.String");
            c6.AllowDBNull = true;
            c6.Caption = "Recorder ID";
            c6.ColumnName = "RecorderId";
            // This default differs from the usual "No-value", so a new row shows the recorder type
            // even when RecorderId is empty.
            c6.DefaultValue = "MEDREC16";
            dataTable.Columns.Add(c6);

			DataColumn c7 = new DataColumn();
			c7.DataType = System.Type.GetType("System.String");
			c7.AllowDBNull = true;
			c7.Caption = "Trigger Time";
			c7.ColumnName = "TrigDateTime";
			c7.DefaultValue = "No-value";
			dataTable.Columns.Add(c7);

			DataColumn c8 = new DataColumn();
			c8.DataType = System.Type.GetType("System.String");
			c8.AllowDBNull = true;
			c8.Caption = "Trigger Channel";
			c8.ColumnName = "TrigChannel";
			c8.DefaultValue = "No-value";
			dataTable.Columns.Add(c8);
			
			DataColumn c9 = new DataColumn();
			c9.DataType = System.Type.GetType("System.String");
			c9.AllowDBNull = true;
			c9.Caption = "Recording Number";
			c9.ColumnName = "RecordingNumber";
			// The default is "1" rather than "No-value", so a row with no RecordingNumber set
			// reads as recording 1.
			c9.DefaultValue = "1";
			dataTable.Columns.Add(c9);
			
			DataColumn c10 = new DataColumn();
			c10.DataType = System.Type.GetType("System.String");
			c10.AllowDBNull = true;
			c10.Caption = "total Recording Time";
			c10.ColumnName = "TotalRecordingTime";
			c10.DefaultValue = "No-value";
			dataTable.Columns.Add(c10);

			DataColumn c11 = new DataColumn();
			c11.DataType = System.Type.GetType("System.String");
			c11.AllowDBNull = true;
			c11.Caption = "Pre Trig Recording Time";
			c11.ColumnName = "PreTrigRecordingTime";
			c11.DefaultValue = "No-value";
			dataTable.Columns.Add(c11);

			DataColumn c12 = new DataColumn();
			c12.DataType = System.Type.GetType("System.String");
			c12.AllowDBNull = true;
			c12.Caption = "Post Fault Recording Time";
			c12.ColumnName = "PostFaultRecordingTime";
			c12.DefaultValue = "No-value";
			dataTable.Columns.Add(c12);

			DataColumn c13 = new DataColumn();
			c13.DataType = System.Type.GetType("System.String");
			c13.AllowDBNull = true;
			c13.Caption = "Pre Trig Recording Time Setting";
			c13.ColumnName = "PreTrigRecordingTimeSetting";
			c13.DefaultValue = "No-value";
			dataTable.Columns.Add(c13);

			DataColumn c14 = new DataColumn();
			c14.DataType = System.Type.GetType("System.String");
			c14.AllowDBNull = true;
			c14.Caption = "Post Fault Recording Time Setting";
			c14.ColumnName = "PostFaultRecordingTimeSetting";
			c14.DefaultValue = "No-value";
			dataTable.Columns.Add(c14);

			DataColumn c15 = new DataColumn();
			c15.DataType = System.Type.GetType("System.String");
			c15.AllowDBNull = true;
			c15.Caption = "Station Id";
			c15.ColumnName = "StationId";
			c15.DefaultValue = "No-value";
			dataTable.Columns.Add(c15);

			DataColumn c16 = new DataColumn();
			c16.DataType = System.Type.GetType("System.String");
			c16.AllowDBNull = true;
			c16.Caption = "IED Number";
			// Several column names differ from the property names, for example IEDNumber goes to
			// "IEDnumber" and IEDType to "IEDsourceType". CreateDataTableRows must use these exact
			// strings.
			c16.ColumnName = "IEDnumber";
			c16.DefaultValue = "No-value";
			dataTable.Columns.Add(c16);
			
			DataColumn c17 = new DataColumn();
			c17.DataType = System.Type.GetType("System.String");
			c17.AllowDBNull = true;
			c17.Caption = "IED Name";
			c17.ColumnName = "IEDname";
			c17.DefaultValue = "No-value";
			dataTable.Columns.Add(c17);

			DataColumn c18 = new DataColumn();
			c18.DataType = System.Type.GetType("System.String");
			c18.AllowDBNull = true;
			c18.Caption = "IED Type";
			c18.ColumnName = "IEDsourceType";
			c18.DefaultValue = "No-value";
			dataTable.Columns.Add(c18);

			DataColumn c19 = new DataColumn();
			c19.DataType = System.Type.GetType("System.String");
			c19.AllowDBNull = true;
			c19.Caption = "Object Name";
			c19.ColumnName = "ObjectId";
			c19.DefaultValue = "No-value";
			dataTable.Columns.Add(c19);


		}

		/// <summary>
		/// Create rows for data table
		/// </summary>
		public void CreateDataTableRows(DataTable dataTable)
		{
			DataRow row = null;

			// Search existing row
			string whereClause = String.Concat("RecordingIdentity=", this.recordingIdentity);
			// The filter is built from the integer. For example, identity 42 gives
			// "RecordingIdentity=42". This relies on the column made in CreateDataTableColumns;
			// without it, Select throws.
			DataRow[] rows = dataTable.Select(whereClause);
			if(rows.Length > 0)
			{
				
				// If several rows match, only the first is updated.
				row = rows[0];
			}
			else
			{
				// Create empty row
				row = dataTable.NewRow();
			}

			// All cell writes are grouped between BeginEdit and EndEdit, so the row is validated
			// once at EndEdit rather than after each assignment.
			row.BeginEdit();
			row["RecordingIdentity"] = this.RecordingIdentity.ToString();
			// Each integer is skipped when it still holds -1. For example, with SamplingFrequency
			// 4000 and SystemFreq -1, only the SamplingFrequency cell changes.
			if(AIChannelsUsed != -1)
				row["AIChsUsed"] = this.AIChannelsUsed.ToString();
			if(BIChannelsUsed != -1)
				row["BIChsUsed"] = this.BIChannelsUsed.ToString();
			if(SamplingFrequency != -1)
				row["SamplingFrequency"] = this.SamplingFrequency;
			if(SystemFreq != -1)
				row["SystemFreq"] = SystemFreq;
			// Each string is written only when non-empty. A null string property makes the Length
			// check throw, so callers should assign "" rather than null.
			if(RecorderId.Length > 0)
				row["RecorderId"] = this.RecorderId;
			if(TrigDateTime.Length > 0)
				row["TrigDateTime"] = this.TrigDateTime;
			if(RecordingNumber.Length > 0)
				row["RecordingNumber"] = this.RecordingNumber;
			if(SystemFreq != -1)
				row["SystemFreq"] = SystemFreq;
			if(TotalRecordingTime.Length > 0)
				row["TotalRecordingTime"] = this.TotalRecordingTime;
			if(TrigChannel.Length > 0)
				row["TrigChannel"] = TrigChannel;
			// The pre- and post-triggering values go to columns named "PreTrig..." and
			// "PostFault...". Their Setting variants go to the matching "...Setting" columns.
			if(PreTriggeringTime.Length > 0)
				row["PreTrigRecordingTime"] = this.PreTriggeringTime;
			if(PostTriggeringTime.Length > 0)
				row["PostFaultRecordingTime"] = this.PostTriggeringTime; 
		    if(PreTriggeringTimeSetting.Length  > 0)
				row["PreTrigRecordingTimeSetting"] = this.PreTriggeringTimeSetting;
			if(PostTriggeringTimeSetting.Length > 0)
				row["PostFaultRecordingTimeSetting"] = this.PostTriggeringTimeSetting; 
			if(StationId.Length > 0)
				row["StationId"] = this.StationId;
            if(IEDNumber.Length > 0)
				row["IEDnumber"] = this.IEDNumber;
			if(IEDName.Length > 0)
				row["IEDname"] = this.IEDName;
			if(IEDType.Length>0)
				row["IEDsourceType"] = this.IEDType;
			if(ObjectName.Length>0)
				row["ObjectId"] = this.ObjectName;
			
			row.EndEdit();
			// Only a row created above is added to the table. A row found by Select is already in
			// the table and is updated in place.
			if(rows.Length == 0)
			{
				// Add row to recorder summary
				dataTable.Rows.Add(row);
			}
		}

		/// <summary>
		/// The field starts as "MEDREC16", so the recorder id is written unless a caller sets it to
		/// "".
		/// </summary>
		private string recorderId = "MEDREC16";
		public string RecorderId
		{
			get
			{
				return this.recorderId;
			}
			set
			{
				this.recorderId = value;
			}
		}

		/// <summary>
		/// Stored as free text and written as given. No date parsing or formatting happens here.
		/// </summary>
		private string trigDateTime = "";
		public string TrigDateTime
		{
			get
			{
				return this.trigDateTime;
			}
			set
			{
				this.trigDateTime = value;
			}
		}

		private string trigChannel = "";
		public string TrigChannel
		{
			get
			{
				return this.trigChannel;
			}
			set
			{
				this.trigChannel = value;
			}
		}

		private string recordingNumber = "";
		public string RecordingNumber
		{
			get
			{
				return this.recordingNumber;
			}
			set
			{
				this.recordingNumber = value;
			}
		}

		/// <summary>
		/// Stored as an integer, unlike the other frequency-like text fields. -1 marks it as unset
		/// for CreateDataTableRows.
		/// </summary>
		private int systemFreq = -1;
		public int SystemFreq
		{
			get
			{
				return this.systemFreq;
			}
			set
			{
				this.systemFreq = value;
			}
		}

		private string totalRecordingTime = "";
		public string TotalRecordingTime
		{
			get
			{
				return this.totalRecordingTime;
			}
			set
			{
				this.totalRecordingTime = value;
			}
		}
		
		/// <summary>
		/// The two Setting values are kept apart from the measured PreTriggeringTime and
		/// PostTriggeringTime, and each goes to its own column.
		/// </summary>
		private string preTriggeringTimeSetting = "";
		public string PreTriggeringTimeSetting
		{
			get
			{
				return this.preTriggeringTimeSetting;
			}
			set
			{
				this.preTriggeringTimeSetting = value;
			}
		}

		private string postTriggeringTimeSetting = "";
		public string PostTriggeringTimeSetting
		{
			get
			{
				return this.postTriggeringTimeSetting;
			}
			set
			{
				this.postTriggeringTimeSetting = value;
			}
		}

		/// <summary>
		/// Written to the "PreTrigRecordingTime" column only when non-empty.
		/// </summary>
		private string preTriggeringTime = "";
		public string PreTriggeringTime
		{
			get
			{
				return this.preTriggeringTime;
			}
			set
			{
				this.preTriggeringTime = value;
			}
		}

		/// <summary>
		/// Written to the "PostFaultRecordingTime" column only when non-empty.
		/// </summary>
		private string postTriggeringTime = "";
		public string PostTriggeringTime
		{
			get
			{
				return this.postTriggeringTime;
			}
			set
			{
				this.postTriggeringTime = value;
			}
		}


		/// <summary>
		/// Written to the "StationId" column only when non-empty.
		/// </summary>
		private string stationId = "";
		public string StationId
		{
			get
			{
				return this.stationId;
			}
			set
			{
				this.stationId = value;
			}
		}

		/// <summary>
		/// Written to the "IEDnumber" column only when non-empty.
		/// </summary>
		private string iEDNumber = "";
		public string IEDNumber
		{
			get
			{
				return this.iEDNumber;
			}
			set
			{
				this.iEDNumber = value;
			}
		}

		/// <summary>
		/// Written to the "IEDsourceType" column only when non-empty.
		/// </summary>
		private string iedType = "";
		public string IEDType
		{
			get
			{
				return this.iedType;
			}
			set
			{
				this.iedType = value;
			}  
		}


		/// <summary>
		/// Written to the "ObjectId" column only when non-empty.
		/// </summary>
		private string objName = "";
		public string ObjectName
		{
			get
			{
				return this.objName;
			}
			set
			{
				this.objName = value;
			}
		}
		
		/// <summary>
		/// Written to the "IEDname" column only when non-empty. A null value here makes
		/// CreateDataTableRows throw.
		/// </summary>
		private string iedName = "";
		public string IEDName
		{
			get
			{
				return this.iedName;
			}
			set
			{
				this.iedName = value;
			} 
		}
		
	}
}
