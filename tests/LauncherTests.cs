/*
 * Exercises the launcher's main form end to end inside a fresh temporary working folder, reaching
 * its private controls through reflection. The constructor writes an adapters.txt listing two
 * display adapters and their modes, AddLanguages plants satellite folders, and Start builds and
 * shows a new form so that it reads those files. Saved reads attributes back from the XML file the
 * form writes, while Get and Raise reach private fields and protected On* handlers. All tests
 * share the process current directory and the thread UI culture, so they run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using RAW_Launcher;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LauncherTests : IDisposable
{
	/// <summary>
	/// Captured before any test moves the current directory, so Dispose can return here and build
	/// outputs such as the satellite dll and the runtime executable can be copied from it.
	/// </summary>
	static readonly string sBin = AppDomain.CurrentDomain.BaseDirectory;
	readonly string m_sDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	frmMain m_oForm;

	public LauncherTests()
	{
		Directory.CreateDirectory(m_sDir);
		Environment.CurrentDirectory = m_sDir;
		// Each "adapter" line starts a new adapter and the width height format lines after it are
		// its modes; the first adapter has a 16-bit R5G6B5 mode and a repeated 1920 1080, which
		// the display mode test expects to be dropped.
		File.WriteAllText("adapters.txt", "adapter \\\\.\\DISPLAY1 First\n640 480 X8R8G8B8\n800 600 R5G6B5\n1280 720 X8R8G8B8\n"
			+ "1680 1050 X8R8G8B8\n1366 768 X8R8G8B8\n1920 1080 X8R8G8B8\n1920 1080 X8R8G8B8\n1600 1200 X8R8G8B8\n"
			+ "adapter \\\\.\\DISPLAY2 Second\n800 600 X8R8G8B8\n1024 768 X8R8G8B8\n");
	}

	public void Dispose()
	{
		if ( m_oForm != null )
			m_oForm.Dispose();
		// Restores the invariant UI culture in case the form switched it while translating, so the
		// next test starts from the same culture.
		Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
		// Moves out of the temporary folder first so it isn't the working folder while being
		// deleted.
		Environment.CurrentDirectory = sBin;
		Directory.Delete(m_sDir, true);
	}

	void AddLanguages(params string[] saCultures)
	{
		// Only the satellite file's presence makes a language; the form reads its texts from the build's folders.
		foreach ( string sCulture in saCultures )
		{
			Directory.CreateDirectory(sCulture);
			// The source path is absolute, but the target is relative to the temporary folder,
			// which is the current directory.
			File.Copy(Path.Combine(sBin, "ru", "RAW_Launcher.resources.dll"), Path.Combine(sCulture, "RAW_Launcher.resources.dll"));
		}
	}

	void Start()
	{
		// Disposing the previous form lets a test restart the launcher and check that the new
		// instance reads back what the earlier one saved.
		if ( m_oForm != null )
			m_oForm.Dispose();
		// Reset here too, so a culture left by the previous instance can't affect the new one.
		Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
		m_oForm = new frmMain();
		m_oForm.Show();
	}

	T Get<T>(string sName)
	{
		// A misspelled field name makes GetField return null, so this throws
		// NullReferenceException rather than returning a default.
		return (T)typeof(frmMain).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_oForm);
	}

	static void Raise(Control oControl, string sEvent, EventArgs e)
	{
		// Calling the protected On<Event> method runs the form's handlers as if the user acted,
		// without real input.
		typeof(Control).GetMethod("On" + sEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oControl, new object[] { e });
	}

	string[] Items(string sCombo)
	{
		return Get<ComboBox>(sCombo).Items.Cast<object>().Select(o => o.ToString()).ToArray();
	}

	string Saved(string sPath)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(Path.Combine(m_sDir, frmMain.csSaveFilename));
		// sPath is an XPath below the root ending in an attribute, such as "Language/@code", so
		// Value is that attribute's text.
		return doc.SelectSingleNode("/Configuration/" + sPath).Value;
	}

	[Fact]
	public void Start_OpensWindowFillsAdaptersAndSavesConfig()
	{
		AddLanguages("en");
		Start();
		Assert.NotNull(m_oForm.BackgroundImage);
		Assert.True(Get<Button>("bton_play").Visible && Get<Button>("bton_config").Visible && Get<Button>("bton_quit").Visible);
		Assert.False(Get<Panel>("pnl_config").Visible);
		Assert.Equal(new[] { "0 - First", "1 - Second" }, Items("cbo_videoadapter"));
		Assert.Equal("en", Saved("Language/@code"));
		// The default mode picked for the first adapter is saved at startup without pressing OK.
		Assert.Equal("1080", Saved("DisplayMode/@height"));
	}

	[Fact]
	public void Play_StartsRuntimeWithSavedSettingsAndCloses()
	{
		AddLanguages("en");
		File.Copy(Path.Combine(sBin, "ShRuntime_PC_Release.exe"), "ShRuntime_PC_Release.exe");
		Start();
		Get<Button>("bton_play").PerformClick();
		Assert.True(m_oForm.IsDisposed);
		Stopwatch oWatch = Stopwatch.StartNew();
		// The runtime runs as its own process after the form has closed, so this polls up to 30
		// seconds for its log, then waits 200 ms more so writing can finish.
		while ( !File.Exists("runtime.log") && oWatch.Elapsed.TotalSeconds < 30 )
			Thread.Sleep(100);
		Thread.Sleep(200);
		Assert.Equal("language=en mode=1920x1080 fullscreen=true quality=High\n", File.ReadAllText("runtime.log"));
	}

	[Fact]
	public void Play_WithoutRuntime_OnlyCloses()
	{
		Start();
		Get<Button>("bton_play").PerformClick();
		Assert.True(m_oForm.IsDisposed);
		Assert.False(File.Exists("runtime.log"));
	}

	[Fact]
	public void Quit_ShowsHoverImageAndCloses()
	{
		Start();
		Button oQuit = Get<Button>("bton_quit");
		Raise(oQuit, "MouseEnter", EventArgs.Empty);
		// Compares one pixel rather than the bitmaps themselves, because Bitmap equality is
		// reference equality.
		Assert.Equal(RAW_Launcher.Properties.Resources.launcher_close_o.GetPixel(0, 0), ((Bitmap)oQuit.BackgroundImage).GetPixel(0, 0));
		Raise(oQuit, "MouseLeave", EventArgs.Empty);
		Assert.Equal(RAW_Launcher.Properties.Resources.launcher_close_n.GetPixel(0, 0), ((Bitmap)oQuit.BackgroundImage).GetPixel(0, 0));
		oQuit.PerformClick();
		// Only hidden is checked here; Start then disposes this form and builds a fresh one for
		// the Escape path.
		Assert.False(m_oForm.Visible);

		Start();
		// (char)Keys.Escape is 27, the ESC character a key press delivers.
		Raise(m_oForm, "KeyPress", new KeyPressEventArgs((char)Keys.Escape));
		Assert.True(m_oForm.IsDisposed);
	}

	[Fact]
	public void Drag_MovesWindowAndButtonsHover()
	{
		Start();
		// A move with no button records the anchor (10, 10); the left-button move to (30, 25) must
		// then shift the window by (20, 15).
		Raise(m_oForm, "MouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
		Point oStart = m_oForm.Location;
		Raise(m_oForm, "MouseMove", new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0));
		Assert.Equal(new Point(oStart.X + 20, oStart.Y + 15), m_oForm.Location);

		Button oPlay = Get<Button>("bton_play");
		Raise(oPlay, "MouseEnter", EventArgs.Empty);
		Assert.Equal(Get<Color>("m_colMouseOver"), oPlay.ForeColor);
		Raise(oPlay, "MouseLeave", EventArgs.Empty);
		Assert.Equal(Get<Color>("m_colMouseOff"), oPlay.ForeColor);
	}

	[Fact]
	public void Config_ShowsSettingsPanel()
	{
		AddLanguages("en", "ru");
		Start();
		Get<Button>("bton_config").PerformClick();
		// The message names whichever control failed; with two languages the language row is
		// expected to show.
		foreach ( string sName in new[] { "pnl_config", "cbo_language", "cbo_videoadapter", "cbo_displayMode", "chk_fullscreen", "cbo_renderQuality" } )
			Assert.True(Get<Control>(sName).Visible, sName);
	}

	[Fact]
	public void DisplayModes_AreLabelledFilteredAndPreselectedPerAdapter()
	{
		Start();
		ComboBox oModes = Get<ComboBox>("cbo_displayMode");
		// 1366 x 768 gets no ratio because 1366/768 is about 1.7786, not exactly 16:9; the R5G6B5
		// 800 x 600 is dropped and the repeated 1920 x 1080 appears once, with file order kept.
		Assert.Equal(new[] { "640 x 480 (4:3)", "1280 x 720 (16:9)", "1680 x 1050 (16:10)", "1366 x 768", "1920 x 1080 (16:9)", "1600 x 1200 (4:3)" }, Items("cbo_displayMode"));
		Assert.Equal("1920 x 1080 (16:9)", oModes.SelectedItem);

		// Changing adapter rebuilds the list from that adapter's modes and preselects one of them.
		Get<ComboBox>("cbo_videoadapter").SelectedIndex = 1;
		Assert.Equal(new[] { "800 x 600 (4:3)", "1024 x 768 (4:3)" }, Items("cbo_displayMode"));
		Assert.Equal("1024 x 768 (4:3)", oModes.SelectedItem);
	}

	[Fact]
	public void Ok_SavesChoicesAndHidesPanel()
	{
		Start();
		Get<Button>("bton_config").PerformClick();
		Get<ComboBox>("cbo_videoadapter").SelectedIndex = 1;
		Get<ComboBox>("cbo_displayMode").SelectedIndex = 0;
		Get<CheckBox>("chk_fullscreen").Checked = false;
		Get<ComboBox>("cbo_renderQuality").SelectedIndex = 1;
		Get<Button>("bton_ok").PerformClick();
		Assert.False(Get<Panel>("pnl_config").Visible);
		// The adapter is saved as its index, and quality index 1 as the name "Medium".
		Assert.Equal(new[] { "1", "800", "600", "false", "Medium" }, new[] { Saved("VideoAdapter/@id"),
			Saved("DisplayMode/@width"), Saved("DisplayMode/@height"), Saved("DisplayMode/@fullscreen"), Saved("Quality/@value") });
	}

	[Fact]
	public void CancelAndRestart_ReadSavedChoicesBack()
	{
		File.WriteAllText(frmMain.csSaveFilename, "<Configuration><VideoAdapter id=\"1\" />"
			+ "<DisplayMode width=\"800\" height=\"600\" fullscreen=\"false\" /><Quality value=\"Low\" /></Configuration>");
		Start();
		Get<Button>("bton_config").PerformClick();
		Get<ComboBox>("cbo_videoadapter").SelectedIndex = 0;
		Get<ComboBox>("cbo_renderQuality").SelectedIndex = 2;
		// Cancel discards the unsaved combo changes and restores adapter 1, 800 x 600 windowed,
		// and Low at quality index 0 from the file.
		Get<Button>("bton_cancel").PerformClick();
		Assert.False(Get<Panel>("pnl_config").Visible);
		Assert.Equal(1, Get<ComboBox>("cbo_videoadapter").SelectedIndex);
		Assert.Equal("800 x 600 (4:3)", Get<ComboBox>("cbo_displayMode").SelectedItem);
		Assert.False(Get<CheckBox>("chk_fullscreen").Checked);
		Assert.Equal(0, Get<ComboBox>("cbo_renderQuality").SelectedIndex);
	}

	[Fact]
	public void Load_FallsBackToLastEntries_AndOverwritesUnreadableFile()
	{
		// An unparseable id, a mode absent from the list and an unknown quality each fall back to
		// the last entry: adapter 1, its last mode 1024 x 768, quality index 2.
		File.WriteAllText(frmMain.csSaveFilename, "<Configuration><VideoAdapter id=\"x\" />"
			+ "<DisplayMode width=\"1234\" height=\"567\" /><Quality value=\"Ultra\" /></Configuration>");
		Start();
		Assert.Equal(1, Get<ComboBox>("cbo_videoadapter").SelectedIndex);
		Assert.Equal("1024 x 768 (4:3)", Get<ComboBox>("cbo_displayMode").SelectedItem);
		Assert.Equal(2, Get<ComboBox>("cbo_renderQuality").SelectedIndex);

		Get<Button>("bton_config").PerformClick();
		Get<ComboBox>("cbo_renderQuality").SelectedIndex = 0;
		// Cancel can't read the corrupt file back, so it is expected to rewrite it from the shown
		// selection, Low at index 0.
		File.WriteAllText(frmMain.csSaveFilename, "not xml");
		Get<Button>("bton_cancel").PerformClick();
		Assert.Equal("Low", Saved("Quality/@value"));
	}

	[Fact]
	public void Language_TranslatesFormKeepsPanelAndIsChosenAtNextStart()
	{
		AddLanguages("en", "ru", "ja");
		Start();
		Get<Button>("bton_config").PerformClick();
		// The combo's order follows caLanguageISO, so the index for "ru" is looked up there.
		Get<ComboBox>("cbo_language").SelectedIndex = Get<List<string>>("caLanguageISO").IndexOf("ru");
		Assert.True(Get<Panel>("pnl_config").Visible);
		// Switching language retranslates button texts and combo items in place while the panel
		// stays open.
		Assert.Equal("Играть", Get<Button>("bton_play").Text);
		Assert.Equal("Низкое", Get<ComboBox>("cbo_renderQuality").Items[0]);
		Get<Button>("bton_ok").PerformClick();

		Start();
		Assert.Equal("ru", Get<List<string>>("caLanguageISO")[Get<ComboBox>("cbo_language").SelectedIndex]);
		Assert.Equal("Настройки", Get<Button>("bton_config").Text);
	}

	[Fact]
	public void Languages_NeedDllAndCultureName_UnknownCodeFallsBackToEn()
	{
		// "ja" has a folder but no dll and "notaculture" has a dll but isn't a culture name, so
		// only en and ru count; the saved "de" isn't available, so en is chosen.
		AddLanguages("ru", "en", "notaculture");
		Directory.CreateDirectory("ja");
		File.WriteAllText(frmMain.csSaveFilename, "<Configuration><Language code=\"de\" /></Configuration>");
		Start();
		List<string> oLanguages = Get<List<string>>("caLanguageISO");
		// Sorted before comparing so the test doesn't rely on the order folders are found in.
		Assert.Equal(new[] { "en", "ru" }, oLanguages.OrderBy(s => s));
		Assert.Equal("en", oLanguages[Get<ComboBox>("cbo_language").SelectedIndex]);
	}

	[Fact]
	public void OneLanguage_HidesLanguageRow()
	{
		AddLanguages("en");
		Start();
		Get<Button>("bton_config").PerformClick();
		// With a single language both the combo and its label are hidden.
		Assert.False(Get<ComboBox>("cbo_language").Visible);
		Assert.False(Get<Label>("lbl_lang").Visible);
	}
}
