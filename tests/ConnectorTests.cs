/*
 * Tests of DRCommDispatcherMedrec16 against a fresh relay folder. xUnit builds a new instance for
 * each test, so each test gets its own folder, connector and event count. A test stores recordings
 * or adds parameter lines, calls the connector, then checks the returned values, the number of
 * events raised and the recordings left in the folder.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using Xunit;

namespace DRAVEVIO.PCM.DRCON.Tests
{
	/// <summary>
	/// The jobs that end before their call returns, through a new connector on a relay folder.
	/// </summary>
	public class ConnectorTests
	{
		private TestRelay					relay		= new TestRelay();
		private DRCommDispatcherMedrec16	connector	= new DRCommDispatcherMedrec16();
		/// <summary>
		/// Counts every event the connector raises. A test expects 1 after an action that succeeds
		/// and 0 after one that is refused.
		/// </summary>
		private int							events		= 0;

		public ConnectorTests()
		{
			// All three events share Raised, so the count shows that an event fired but not which
			// one.
			connector.OnExecuteManualTrig	+= new ExecuteManualTrigHandler(Raised);
			connector.onClearLEDs			+= new ClearLEDsHandler(Raised);
			connector.onDeleteRecording		+= new DeleteRecordingHandler(Raised);
		}

		private void Raised(IPCMNavigatorStructureObject nso)
		{
			events++;
		}

		[Fact]
		public void CapabilitiesAreAnsweredWithoutAMapFile()
		{
			// Each call gets null for the object, so these answers must hold without any relay.
			Assert.True(connector.IsNumberOfRecordingsAvailable(null));
			Assert.True(connector.IsExecuteManualTrigPossible(null));
			Assert.True(connector.IsClearLEDsPossible(null));
			Assert.True(connector.IsUploadIEDRecordingSubsetPossible(null));
			Assert.True(connector.IsDeleteRecordingSubsetPossible(null));
			Assert.False(connector.IsMapFileAvailable(null));
			Assert.Null(connector.GetMapFile(null));
		}

		[Fact]
		public void CountIsTheStoredRecordingsAndOneLessInOverwriteMode()
		{
			bool		more		= true;
			// Recording 1 with no analog trigger, 1 task sample, no pre-trigger block, 1 block,
			// channel mask 1 and 0 ms, followed by four zero data words.
			relay.AddRecording(1, 0, 1, 0, 1, 1, 0, 0, 0, 0);
			relay.AddRecording(2, 0, 1, 0, 1, 1, 0, 0, 0, 0);

			Assert.Equal(2, connector.GetNumberOfRecordings(relay.Ied, ref more));
			Assert.False(more);
			File.AppendAllText(Path.Combine(relay.Folder, "parameters.txt"), "225V3=2\n");
			Assert.Equal(1, connector.GetNumberOfRecordings(relay.Ied, ref more));
		}

		[Fact]
		public void FailedJobsThrowToTheHost()
		{
			bool		more		= false;
			relay.AddRecording(1, 0, 1, 0, 1, 1, 0, 0, 0, 0);
			File.WriteAllText(Path.Combine(relay.Folder, "parameters.txt"), "F=MEDREC16\n");

			// 225V3, the mode, is missing: the count's second read fails.
			Assert.Throws<PCMToolException>(delegate { connector.GetNumberOfRecordings(relay.Ied, ref more); });

			// F is missing: the probe of a new connector fails.
			File.WriteAllText(Path.Combine(relay.Folder, "parameters.txt"), "225V3=1\n");
			PCMToolException	e	= Assert.Throws<PCMToolException>(delegate { new DRCommDispatcherMedrec16().GetNumberOfRecordings(relay.Ied, ref more); });
			Assert.Equal("Communication Error!", e.Message);
		}

		[Fact]
		public void ListGivesTheOldestRecordingsRowAndNoneWhenEmpty()
		{
			// With nothing stored the trigger is read from 225V1, and the row dropped.
			Assert.Empty(connector.GetAvailableRecordingsData(relay.Ied).Rows);
			// Analog channel 3 triggered; 20 task samples, 2 of 10 blocks before the trigger.
			relay.AddRecording(1, 0x0004, 20, 2, 10, 3, 30123);

			// TestRelay sets 1000 Hz sampling, so a block of 20 samples lasts 0.02 s. Ten blocks
			// make 0.2 s, and the 2 blocks before the trigger make 0.04 s.
			DataTable	table		= connector.GetAvailableRecordingsData(relay.Ied);

			Assert.Single(table.Rows);
			DataRow		row			= table.Rows[0];
			Assert.Equal("1", row["RecordingIdentity"]);
			Assert.Equal("AI3", row["TrigChannel"]);
			Assert.Equal("24/12/2023 00:00:30.123", row["TrigDateTime"]);
			Assert.Equal("0.2s", row["TotalRecordingTime"]);
			Assert.Equal("0.04s", row["PreTrigRecordingTime"]);
			Assert.Equal("0.16s", row["PostFaultRecordingTime"]);
			// The header gives 2 of 10 blocks, which is 20%, but the row shows 25%. That matches
			// 225V5=25, not the header.
			Assert.Equal("25%", row["PreTrigRecordingTimeSetting"]);
			Assert.Equal("75%", row["PostFaultRecordingTimeSetting"]);
			// "North Station" is the caption of the IED node's parent, while REC-7 and Feeder 1
			// are the 225M18 and 225M20 values.
			Assert.Equal("North Station", row["StationId"]);
			Assert.Equal("REC-7", row["RecorderId"]);
			Assert.Equal("Feeder 1", row["ObjectId"]);

			// A recording with an IED number has a column to write it to.
			RecordingInformationMedrec16	info	= new RecordingInformationMedrec16();
			info.RecordingIdentity	= 2;
			info.IEDNumber			= "7";
			info.CreateDataTableRows(table);
			Assert.Equal("7", table.Rows[1]["IEDnumber"]);
		}

		[Fact]
		public void ManualTrigStoresARecording()
		{
			connector.ExecuteManualTrig(relay.Ied);

			Assert.Equal(1, events);
			Assert.Equal("0001", relay.Recordings());
			Assert.Equal("External", connector.GetAvailableRecordingsData(relay.Ied).Rows[0]["TrigChannel"]);
		}

		[Fact]
		public void ManualTrigIsRefusedWhenTheMemoryIsFull()
		{
			// This line replaces 225M3=5, so the single recording stored next already fills the
			// memory.
			File.AppendAllText(Path.Combine(relay.Folder, "parameters.txt"), "225M3=1\n");
			relay.AddRecording(1, 0, 1, 0, 1, 1, 0, 0, 0, 0);

			Assert.Throws<PCMToolException>(delegate { connector.ExecuteManualTrig(relay.Ied); });

			Assert.Equal(0, events);
			Assert.Equal("0001", relay.Recordings());
		}

		[Fact]
		public void ClearLEDsAcknowledgesTheLEDs()
		{
			connector.ClearLEDs(relay.Ied);

			Assert.Equal(1, events);
			Assert.Equal("0", relay.Parameter("LEDs"));
		}

		[Fact]
		public void DeleteAllEmptiesTheRelay()
		{
			relay.AddRecording(1, 0, 1, 0, 1, 1, 0, 0, 0, 0);
			relay.AddRecording(2, 0, 1, 0, 1, 1, 0, 0, 0, 0);

			// The same rule applies to 225M2: a 0 written after a 1 deletes every recording, and
			// the empty list joins to "".
			connector.DeleteRecordings(relay.Ied);

			Assert.Equal(1, events);
			Assert.Equal("", relay.Recordings());
		}

		[Fact]
		public void DeleteSelectedReleasesTheOldestRecording()
		{
			relay.AddRecording(1, 0, 1, 0, 1, 1, 0, 0, 0, 0);
			relay.AddRecording(2, 0, 1, 0, 1, 1, 0, 0, 0, 0);

			// A 225V33 release deletes only the oldest recording, so selecting 1 leaves 0002.
			connector.DeleteRecordings(relay.Ied, new ArrayList(new int[] { 1 }));

			Assert.Equal(1, events);
			Assert.Equal("0002", relay.Recordings());
		}
	}
}
