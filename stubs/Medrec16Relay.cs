// Stand-in for the MEDREC16 disturbance recorder inside a protection relay. Its state lives in a
// folder, so that separate runs see the same relay: the parameter values in parameters.txt
// (name=value lines) and each stored recording as a 40-byte header file NNNN.hdr and a data file
// NNNN.dat, oldest first by number.

namespace DRAVEVIO.PCM.Communication
{
	using System;
	using System.Collections;
	using System.IO;

	/// <summary>
	/// The relay's parameters, recordings and files, kept in a folder.
	/// </summary>
	internal class Medrec16Relay
	{
		private const	int			HEADER_LENGTH		= 40;
		private const	int			RECORDING_PERIODS	= 10;

		private static	object		storeLock			= new object();
		private			string		folder;

		public Medrec16Relay(string folder)
		{
			this.folder = folder;
		}

		/// <summary>
		/// 225M16 is the number of stored recordings and 225V32 is 1 while one is stored, else 0;
		/// any other name is a stored value, and a name the relay doesn't hold throws.
		/// </summary>
		public string ReadParameter(string name)
		{
			lock (storeLock)
			{
				int			stored		= Recordings().Length;

				if (name == "225M16")
					return stored.ToString();
				if (name == "225V32")
					return stored > 0 ? "1" : "0";

				Hashtable	values		= ReadValues();
				if (!values.ContainsKey(name))
					throw new ArgumentException("The relay holds no parameter " + name);
				return (string)values[name];
			}
		}

		/// <summary>
		/// Stores the value. 225M1 = 1 triggers a recording; a 0 written after a 1 releases
		/// 225M2 (deletes all recordings), 225V33 (deletes the oldest, which a 1 locked for
		/// transfer) and 1V11 (acknowledges the LEDs).
		/// </summary>
		public void WriteParameter(string name, string value)
		{
			lock (storeLock)
			{
				Hashtable	values		= ReadValues();
				string[]	recordings	= Recordings();
				bool		released	= value == "0" && (string)values[name] == "1";

				if (name == "225M1" && value == "1")
					Trigger(values, recordings);
				for (int i = 0; i < recordings.Length; i++)
				{
					if ((name == "225M2" && released) || (name == "225V33" && released && i == 0))
					{
						File.Delete(recordings[i]);
						File.Delete(Path.ChangeExtension(recordings[i], ".dat"));
					}
				}
				if (name == "1V11" && released)
					values["LEDs"] = "0";
				values[name] = value;
				WriteValues(values);
			}
		}

		/// <summary>
		/// File "26" is the oldest recording's header (zeros when none is stored); file "27" is
		/// its data, cut to the bytes asked where more than 0.
		/// </summary>
		public byte[] ReadFile(string name, int bytes)
		{
			lock (storeLock)
			{
				string[]	recordings	= Recordings();

				if (name == "26" && recordings.Length == 0)
					return new byte[HEADER_LENGTH];
				if (name == "26")
					return File.ReadAllBytes(recordings[0]);
				if (name != "27")
					throw new ArgumentException("The relay holds no file " + name);

				byte[]		data		= File.ReadAllBytes(Path.ChangeExtension(recordings[0], ".dat"));
				if (bytes > 0 && bytes < data.Length)
					Array.Resize(ref data, bytes);
				return data;
			}
		}

		/// <summary>
		/// Stores a new recording: an external trigger now, of RECORDING_PERIODS line periods of
		/// quiet samples on the analog channels that 225M13 counts, with the pre-trigger share
		/// 225V5.
		/// </summary>
		private void Trigger(Hashtable values, string[] recordings)
		{
			int			taskSamples		= int.Parse((string)values["225M15"]) / int.Parse((string)values["225M19"]);
			int			analogChannels	= int.Parse((string)values["225M13"]);
			int			words			= taskSamples * analogChannels + 2 + (taskSamples * analogChannels % 2);
			byte[]		header			= new byte[HEADER_LENGTH];
			DateTime	now				= DateTime.Now;
			int			number			= 1;

			if (recordings.Length > 0)
				number = int.Parse(Path.GetFileNameWithoutExtension(recordings[recordings.Length - 1])) + 1;

			header[11] = 1;
			PutWord(header, 14, taskSamples);
			PutWord(header, 18, RECORDING_PERIODS * int.Parse((string)values["225V5"]) / 100);
			PutWord(header, 22, RECORDING_PERIODS);
			header[28] = (byte)now.Hour;
			header[29] = (byte)now.Minute;
			PutWord(header, 30, now.Second * 1000 + now.Millisecond);
			header[33] = (byte)(now.Year - 2000);
			header[34] = (byte)now.Month;
			header[35] = (byte)now.Day;
			PutWord(header, 38, (1 << analogChannels) - 1);

			string		path			= Path.Combine(folder, number.ToString("0000"));
			File.WriteAllBytes(path + ".hdr", header);
			File.WriteAllBytes(path + ".dat", new byte[RECORDING_PERIODS * words * 2]);
		}

		private static void PutWord(byte[] bytes, int offset, int value)
		{
			bytes[offset]		= (byte)(value >> 8);
			bytes[offset + 1]	= (byte)value;
		}

		private string[] Recordings()
		{
			string[]	recordings	= Directory.GetFiles(folder, "*.hdr");
			Array.Sort(recordings, StringComparer.Ordinal);
			return recordings;
		}

		private Hashtable ReadValues()
		{
			Hashtable	values		= new Hashtable();
			string[]	lines		= File.ReadAllLines(Path.Combine(folder, "parameters.txt"));

			for (int i = 0; i < lines.Length; i++)
			{
				int		at			= lines[i].IndexOf('=');
				if (at > 0)
					values[lines[i].Substring(0, at).Trim()] = lines[i].Substring(at + 1).Trim();
			}
			return values;
		}

		private void WriteValues(Hashtable values)
		{
			ArrayList	names		= new ArrayList(values.Keys);
			string[]	lines		= new string[names.Count];

			names.Sort(StringComparer.Ordinal);
			for (int i = 0; i < names.Count; i++)
				lines[i] = names[i] + "=" + values[names[i]];
			File.WriteAllLines(Path.Combine(folder, "parameters.txt"), lines);
		}
	}
}
