// Stand-in for Managed DirectX (Microsoft.DirectX.Direct3D), a Windows device API that does not
// run here. It holds only the members the launcher calls. The adapters and their display modes
// are read from adapters.txt in the working directory:
//   adapter <device name> <description>   starts an adapter
//   <width> <height> <format>             adds a display mode to the last adapter
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
	public enum Format { R5G6B5, X8R8G8B8 }

	public struct DisplayMode
	{
		public int Width;
		public int Height;
		public Format Format;
	}

	public class AdapterDetails
	{
		public string DeviceName;
		public string Description;
	}

	public class AdapterInformation
	{
		public int Adapter;
		public AdapterDetails Information = new AdapterDetails();
		public List<DisplayMode> SupportedDisplayModes = new List<DisplayMode>();
	}

	public class AdapterList : IEnumerable
	{
		private List<AdapterInformation> m_Adapters = new List<AdapterInformation>();

		public AdapterList(string sFile)
		{
			foreach ( string sLine in File.ReadAllLines(sFile) )
			{
				string[] saWords = sLine.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if ( saWords.Length == 3 && saWords[0] == "adapter" )
				{
					AdapterInformation oAdapter = new AdapterInformation();
					oAdapter.Adapter = m_Adapters.Count;
					oAdapter.Information.DeviceName = saWords[1];
					oAdapter.Information.Description = saWords[2];
					m_Adapters.Add(oAdapter);
				}
				else if ( saWords.Length == 3 )
				{
					DisplayMode oMode = new DisplayMode();
					oMode.Width = int.Parse(saWords[0]);
					oMode.Height = int.Parse(saWords[1]);
					oMode.Format = (Format)Enum.Parse(typeof(Format), saWords[2]);
					m_Adapters[m_Adapters.Count-1].SupportedDisplayModes.Add(oMode);
				}
			}
		}

		public int Count { get { return m_Adapters.Count; } }

		public AdapterInformation this[int iIndex] { get { return m_Adapters[iIndex]; } }

		public IEnumerator GetEnumerator() { return m_Adapters.GetEnumerator(); }
	}

	public static class Manager
	{
		public const string csAdapterFile = "adapters.txt";

		// Read on every call, as the real list reflects the hardware present at that moment.
		public static AdapterList Adapters { get { return new AdapterList(csAdapterFile); } }
	}
}
