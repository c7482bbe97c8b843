using System;
using System.Collections;
using System.IO;
using System.Threading;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using Xunit;

namespace DRAVEVIO.PCM.DRCON.Tests
{
	/// <summary>
	/// An upload, whose events come after its call returns, through a new connector; the
	/// connector waits about 15 s a recording.
	/// </summary>
	public class UploadRun
	{
		public TestRelay					Relay		= new TestRelay();
		public string						Folder		= Path.Combine(Path.GetTempPath(), "medrec16-up-" + Guid.NewGuid().ToString("N"));
		public DRCommDispatcherMedrec16		Connector	= new DRCommDispatcherMedrec16();
		public ArrayList					Ids			= new ArrayList();
		private Semaphore					uploaded	= new Semaphore(0, 10);

		public UploadRun()
		{
			Directory.CreateDirectory(Folder);
			Connector.onUploadIEDRecording += new UploadIEDRecordingHandler(Uploaded);
		}

		private void Uploaded(IPCMNavigatorStructureObject nso, string recordId)
		{
			Ids.Add(recordId);
			uploaded.Release();
		}

		/// <summary>
		/// Waits for the given number of upload events.
		/// </summary>
		public void WaitFor(int events)
		{
			for (int i = 0; i < events; i++)
				Assert.True(uploaded.WaitOne(120000), "no upload event");
		}

		/// <summary>
		/// The lines of name.cfg.
		/// </summary>
		public string[] Cfg(string name)
		{
			return File.ReadAllLines(Path.Combine(Folder, name + ".cfg"));
		}

		/// <summary>
		/// Each record of name.dat: sample number, time in µs, the analog values, the digital word.
		/// </summary>
		public string Dat(string name, int analogChannels)
		{
			BinaryReader	r		= new BinaryReader(File.OpenRead(Path.Combine(Folder, name + ".dat")));
			ArrayList		values	= new ArrayList();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				values.Add(r.ReadInt32() + " " + r.ReadInt32());
				for (int k = 0; k < analogChannels; k++)
					values.Add(r.ReadInt16());
				values.Add(r.ReadUInt16());
			}
			r.Close();
			return String.Join(",", (object[])values.ToArray());
		}
	}

	public class UploadSelectedTests
	{
		[Fact]
		public void UploadSelectedWritesTheRecordingAsCOMTRADE()
		{
			UploadRun	run		= new UploadRun();
			// Analog channels 1 and 3 (mask 101), 2 task samples, 1 of 2 blocks before the
			// trigger at 00:00:00.001. A block: 2 x 2 samples, the spare word, the digital word.
			run.Relay.AddRecording(1, 0, 2, 1, 2, 5, 1,
				0xA000, 0xA800, 0xB400, 0xAC00, 0x7777, 0x0001,
				0xA000, 0xA000, 0xA000, 0xA000, 0x7777, 0x0002);

			run.Connector.UploadIEDRecordings(run.Relay.Ied, new ArrayList(new int[] { 1 }), run.Folder);
			run.WaitFor(1);

			Assert.Equal("1", run.Ids[0]);
			string[]	cfg		= run.Cfg("20231224_000000_001");
			Assert.Equal("North Station,REC-7,1999", cfg[0]);
			Assert.Equal("4,2A,2D", cfg[1]);
			// Channel 1 is in A, channel 3 in kV; multiplier 1000 x sqrt 2 / 1000.
			Assert.StartsWith("1,AI1,,,A,1.41421356", cfg[2]);
			Assert.StartsWith("2,AI3,,,kV,1.41421356", cfg[3]);
			Assert.Equal("1,DI1,,,0", cfg[4]);
			Assert.Equal("2,DI2,,,0", cfg[5]);
			Assert.Equal("50", cfg[6]);
			Assert.Equal("1000,4", cfg[8]);
			// The first sample lies 1 block x 2 samples / 1000 Hz before the trigger.
			Assert.Equal("23/12/2023,23:59:59.999000", cfg[9]);
			Assert.Equal("24/12/2023,00:00:00.001000", cfg[10]);
			Assert.Equal("BINARY", cfg[11]);
			// The digital word of a block stands for each of its task samples.
			Assert.Equal("1 0,1000,-2000,1,2 1000,3000,-1500,1,3 2000,1000,1000,2,4 3000,1000,1000,2", run.Dat("20231224_000000_001", 2));
			Assert.Equal("", run.Relay.Recordings());
		}
	}

	public class UploadAllTests
	{
		[Fact]
		public void UploadAllWritesEachRecordingAndEmptiesTheRelay()
		{
			UploadRun	run		= new UploadRun();
			// One analog channel and 1 task sample: odd, so a filler word follows the spare word.
			run.Relay.AddRecording(1, 0, 1, 0, 2, 1, 100,
				0xA000, 0x7777, 0x7777, 0x0001,
				0xA800, 0x7777, 0x7777, 0x0002);
			// One analog channel and 2 task samples: even, no filler word.
			run.Relay.AddRecording(2, 0, 2, 0, 1, 1, 200,
				0xB400, 0xAC00, 0x7777, 0x0003);

			run.Connector.UploadIEDRecordings(run.Relay.Ied, run.Folder);
			run.WaitFor(2);

			Assert.Equal("1 0,1000,1,2 1000,-2000,2", run.Dat("20231224_000000_100", 1));
			Assert.Equal("1 0,3000,3,2 1000,-1500,3", run.Dat("20231224_000000_200", 1));
			Assert.Equal("", run.Relay.Recordings());
		}
	}
}
