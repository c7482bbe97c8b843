using System;
using System.Collections;
using System.IO;
using DRAVEVIO.PCM.Communication;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.DRCON.Tests
{
	/// <summary>
	/// A relay folder that a test writes, and the host's tree whose IED points at it.
	/// </summary>
	public class TestRelay
	{
		public string							Folder;
		public NavigatorStructureObject			Ied;

		/// <summary>
		/// A relay with 16 analog channels AI1.. (225M60-75, multiplier 1000), 16 digital
		/// channels DI1.. (225M40-55), two digital channels used, channel 1 in A and the others
		/// in kV, 1000 Hz sampling, 50 Hz line, room for 5 recordings.
		/// </summary>
		public TestRelay()
		{
			Folder = Path.Combine(Path.GetTempPath(), "medrec16-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			ArrayList	lines	= new ArrayList(new string[] { "F=MEDREC16", "225M3=5", "225V3=1", "225V1=1", "225M13=2", "225M14=3", "225M15=1000",
				"225M18=REC-7", "225M19=50", "225M20=Feeder 1", "225V5=25", "225M11=0", "225M12=0", "225M100=1", "LEDs=1" });
			for (int i = 0; i < 16; i++)
			{
				lines.Add("225M" + (40 + i) + "=DI" + (i + 1));
				lines.Add("225M" + (60 + i) + "=AI" + (i + 1));
				lines.Add("225M" + (80 + i) + "=1000");
			}
			File.WriteAllLines(Path.Combine(Folder, "parameters.txt"), (string[])lines.ToArray(typeof(string)));

			Kernel					kernel	= new Kernel();
			kernel.AddToolDescriptorInstance("UMS", new UserManagement("tester"));
			DataStructureObject		dso		= new DataStructureObject((DataStructureObjectType)210);
			dso.SetPropertyValue(PCMCommunicationWrapper.RELAY_FOLDER_PROPERTY, Folder);
			NavigatorStructureObject	project	= new NavigatorStructureObject("Project", new DataStructureObject(DataStructureObjectType.Project), kernel, null);
			NavigatorStructureObject	station	= new NavigatorStructureObject("North Station", new DataStructureObject(DataStructureObjectType.Station), kernel, project);
			Ied = new NavigatorStructureObject("Relay", dso, kernel, station);
		}

		/// <summary>
		/// Stores recording number with a 40-byte header and the data words. The header holds the
		/// analog trigger mask, task samples, pre-trigger blocks, blocks, the analog channel mask
		/// and the trigger time 24/12/2023 00:00 plus ms milliseconds.
		/// </summary>
		public void AddRecording(int number, int analogTrigger, int taskSamples, int preTrigger, int blocks, int analogMask, int ms, params int[] words)
		{
			byte[]		header	= new byte[40];
			int[]		fields	= { 2, analogTrigger, 14, taskSamples, 18, preTrigger, 22, blocks, 30, ms, 38, analogMask };
			for (int i = 0; i < fields.Length; i += 2)
				Put(header, fields[i], fields[i + 1]);
			header[33] = 23;
			header[34] = 12;
			header[35] = 24;
			byte[]		data	= new byte[words.Length * 2];
			for (int i = 0; i < words.Length; i++)
				Put(data, i * 2, words[i]);
			string		path	= Path.Combine(Folder, number.ToString("0000"));
			File.WriteAllBytes(path + ".hdr", header);
			File.WriteAllBytes(path + ".dat", data);
		}

		private static void Put(byte[] bytes, int offset, int word)
		{
			bytes[offset]		= (byte)(word >> 8);
			bytes[offset + 1]	= (byte)word;
		}

		/// <summary>
		/// The numbers of the recordings the relay holds, oldest first.
		/// </summary>
		public string Recordings()
		{
			string[]	files	= Directory.GetFiles(Folder, "*.hdr");
			Array.Sort(files);
			for (int i = 0; i < files.Length; i++)
				files[i] = Path.GetFileNameWithoutExtension(files[i]);
			return String.Join(",", files);
		}

		/// <summary>
		/// The relay's value of the named parameter.
		/// </summary>
		public string Parameter(string name)
		{
			string[]	lines	= File.ReadAllLines(Path.Combine(Folder, "parameters.txt"));
			for (int i = 0; i < lines.Length; i++)
				if (lines[i].StartsWith(name + "="))
					return lines[i].Substring(name.Length + 1);
			return null;
		}
	}
}
