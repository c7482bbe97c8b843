// Stand-in for the host framework's COMTRADE writer: it collects a recording's channels, samples
// and time stamps and writes them as IEEE C37.111-1999 files, a .cfg and a binary .dat.

namespace DRAVEVIO.PCM.Common.IO
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.IO;
	using DRAVEVIO.PCM.Communication;

	/// <summary>
	/// The format of the .dat file.
	/// </summary>
	public enum DataFileType
	{
		Binary,
	}

	/// <summary>
	/// An analog channel and its samples.
	/// </summary>
	public class AnalogChannel
	{
		/// <summary>
		/// The channel's name.
		/// </summary>
		public string		ChannelID;

		/// <summary>
		/// The channel's number, from 1.
		/// </summary>
		public int			ChannelNumber;

		/// <summary>
		/// The factor from a sample to the value in Unit.
		/// </summary>
		public double		ChannelMultiplier;

		/// <summary>
		/// The unit of the values.
		/// </summary>
		public string		Unit;

		internal ArrayList	Samples				= new ArrayList();
	}

	/// <summary>
	/// A digital channel and its samples.
	/// </summary>
	public class DigitalChannel
	{
		/// <summary>
		/// The channel's name.
		/// </summary>
		public string		ChannelID;

		/// <summary>
		/// The channel's number, from 1.
		/// </summary>
		public int			ChannelNumber;

		internal ArrayList	Samples				= new ArrayList();
	}

	/// <summary>
	/// A recording to be written as COMTRADE files.
	/// </summary>
	public class COMTRADEData
	{
		/// <summary>
		/// The format of the .dat file.
		/// </summary>
		public DataFileType		COMTRADEDataFileType;

		/// <summary>
		/// The station's name.
		/// </summary>
		public string			StationName			= "";

		/// <summary>
		/// The recording device's id.
		/// </summary>
		public string			DeviceID			= "";

		/// <summary>
		/// The name of the software that made the files.
		/// </summary>
		public string			SoftwareName		= "";

		/// <summary>
		/// The version of the software that made the files.
		/// </summary>
		public string			SoftwareVersion		= "";

		/// <summary>
		/// The line frequency in Hz.
		/// </summary>
		public double			LineFrequency;

		/// <summary>
		/// The time of the trigger.
		/// </summary>
		public TimeStamp		TriggerPointTimeStamp;

		/// <summary>
		/// The time of the first sample.
		/// </summary>
		public TimeStamp		DataValueTimeStamp;

		/// <summary>
		/// The number of the analog channel that triggered.
		/// </summary>
		public int				TriggeringChannelA;

		/// <summary>
		/// The number of the digital channel that triggered.
		/// </summary>
		public int				TriggeringChannelD;

		private double			samplingRate;
		private ArrayList		analogChannels		= new ArrayList();
		private ArrayList		digitalChannels		= new ArrayList();

		/// <summary>
		/// Sets the sampling rate in Hz.
		/// </summary>
		public void AddSamplingRate(double rate)
		{
			samplingRate = rate;
		}

		/// <summary>
		/// Adds an analog channel after the others.
		/// </summary>
		public void AddChannel(AnalogChannel channel)
		{
			analogChannels.Add(channel);
		}

		/// <summary>
		/// Adds a digital channel after the others.
		/// </summary>
		public void AddChannel(DigitalChannel channel)
		{
			digitalChannels.Add(channel);
		}

		/// <summary>
		/// The number of analog channels.
		/// </summary>
		public int AnalogChannelCount
		{
			get
			{
				return analogChannels.Count;
			}
		}

		/// <summary>
		/// The number of digital channels.
		/// </summary>
		public int DigitalChannelCount
		{
			get
			{
				return digitalChannels.Count;
			}
		}

		/// <summary>
		/// Adds the next sample of the analog channel at the index.
		/// </summary>
		public void AddAnalogSample(int index, int sample)
		{
			((AnalogChannel)analogChannels[index]).Samples.Add(sample);
		}

		/// <summary>
		/// Adds the next sample, 0 or 1, of the digital channel at the index.
		/// </summary>
		public void AddDigitalSample(int index, int sample)
		{
			((DigitalChannel)digitalChannels[index]).Samples.Add(sample);
		}

		/// <summary>
		/// Writes name.cfg and name.dat into the folder.
		/// </summary>
		public void Write(string folder, string name)
		{
			StreamWriter	cfg			= new StreamWriter(Path.Combine(folder, name + ".cfg"));
			BinaryWriter	dat			= new BinaryWriter(File.Create(Path.Combine(folder, name + ".dat")));
			ArrayList		first		= analogChannels.Count > 0 ? ((AnalogChannel)analogChannels[0]).Samples : ((DigitalChannel)digitalChannels[0]).Samples;
			int				i, k;

			cfg.WriteLine(StationName + "," + DeviceID + ",1999");
			cfg.WriteLine((analogChannels.Count + digitalChannels.Count) + "," + analogChannels.Count + "A," + digitalChannels.Count + "D");
			for (k = 0; k < analogChannels.Count; k++)
			{
				AnalogChannel	a	= (AnalogChannel)analogChannels[k];
				cfg.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0},{1},,,{2},{3},0,0,-32767,32767,1,1,P", a.ChannelNumber, a.ChannelID, a.Unit, a.ChannelMultiplier));
			}
			for (k = 0; k < digitalChannels.Count; k++)
			{
				DigitalChannel	d	= (DigitalChannel)digitalChannels[k];
				cfg.WriteLine(d.ChannelNumber + "," + d.ChannelID + ",,,0");
			}
			cfg.WriteLine(LineFrequency.ToString(CultureInfo.InvariantCulture));
			cfg.WriteLine("1");
			cfg.WriteLine(samplingRate.ToString(CultureInfo.InvariantCulture) + "," + first.Count);
			cfg.WriteLine(FormatTime(DataValueTimeStamp));
			cfg.WriteLine(FormatTime(TriggerPointTimeStamp));
			cfg.WriteLine(COMTRADEDataFileType.ToString().ToUpperInvariant());
			cfg.WriteLine("1");
			cfg.Close();

			for (i = 0; i < first.Count; i++)
			{
				dat.Write(i + 1);
				dat.Write((int)(i * 1000000L / (long)samplingRate));
				for (k = 0; k < analogChannels.Count; k++)
					dat.Write((short)Math.Max(-32767, Math.Min(32767, (int)((AnalogChannel)analogChannels[k]).Samples[i])));
				int		word	= 0;
				for (k = 0; k < digitalChannels.Count; k++)
				{
					word |= (int)((DigitalChannel)digitalChannels[k]).Samples[i] << (k % 16);
					if (k % 16 == 15 || k == digitalChannels.Count - 1)
					{
						dat.Write((ushort)word);
						word = 0;
					}
				}
			}
			dat.Close();
		}

		private static string FormatTime(TimeStamp t)
		{
			return String.Format(CultureInfo.InvariantCulture, "{0:00}/{1:00}/{2:0000},{3:00}:{4:00}:{5:00.000000}", t.Day, t.Month, t.Year, t.Hour, t.Minutes, t.Seconds);
		}
	}
}
