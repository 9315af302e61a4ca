// Stand-in for the game runtime that the launcher's Play starts. It reads the config.xml that the
// launcher saved in the working directory and writes the settings it found to runtime.log there.
using System.IO;
using System.Xml;

static class Program
{
	static string Read(XmlDocument doc, string sPath)
	{
		XmlNode oNode = doc.SelectSingleNode("/Configuration/" + sPath);
		return oNode == null ? "" : oNode.Value;
	}

	static void Main()
	{
		XmlDocument doc = new XmlDocument();
		doc.Load("config.xml");
		File.WriteAllText("runtime.log", "language=" + Read(doc, "Language/@code")
			+ " mode=" + Read(doc, "DisplayMode/@width") + "x" + Read(doc, "DisplayMode/@height")
			+ " fullscreen=" + Read(doc, "DisplayMode/@fullscreen")
			+ " quality=" + Read(doc, "Quality/@value") + "\n");
	}
}
