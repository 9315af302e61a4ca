/*
 * A borderless launcher window that starts a game executable, closes, or opens a settings panel
 * for language, video adapter, display mode, fullscreen and render quality. On load it builds a
 * custom font from embedded resources, finds language subfolders that hold a satellite resource
 * DLL, and fills the combo boxes from Direct3D adapter data. It then restores settings from
 * config.xml and writes them straight back. Changing the language reapplies localized resources to
 * every open form and swaps the button font. Changing the adapter rebuilds the display-mode items
 * together with a parallel list of DisplayMode objects, and saving and loading both depend on
 * those two lists staying index-aligned.
 */
#region Using Directives

using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
using System.Globalization;
using System.Threading;

using Microsoft.Win32;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

#endregion

namespace RAW_Launcher 
{
	public class frmMain : Form 
	{
		
		#region Declarations
		/// <summary>
		/// Relative path, so the file is read and written in the current working directory, the
		/// same directory DetectValidLanguages scans.
		/// </summary>
		public const string csSaveFilename = "config.xml";
		
		/// <summary>
		/// Font currently set on the four text buttons; ApplyCulture replaces it on every language
		/// change.
		/// </summary>
		private Font m_fntCustomFont = null;
		// Memory of each font handed to a PrivateFontCollection, which reads it until the form is gone
		private List<IntPtr> m_caFontMemory = new List<IntPtr>();

		private IContainer components = null;
		private Button bton_play;
		private Button bton_config;
		private Button bton_quit;
		private Panel pnl_config;
		private CheckBox chk_fullscreen;
		private Button bton_cancel;
		private Button bton_ok;
		private ComboBox cbo_renderQuality;
		private Label lbl_qual;
		private ComboBox cbo_displayMode;
		private Label lbl_disp;
		private ComboBox cbo_videoadapter;
		private Label lbl_vid;
		private ComboBox cbo_language;
		private Label lbl_lang;

		/// <summary>
		/// Manifest resource names for GetFontFromResources: the second is used at load and for
		/// "ru", the third for "ja", and the first for any other culture.
		/// </summary>
		private string m_sCustomFontName = "RAW_Launcher.Resources.IMMORTAL.ttf";
		private string m_sCustomFontName2 = "RAW_Launcher.Resources.Fritz Quadrata Cyrillic Regular.ttf";
		private string m_sCustomFontName3 = "RAW_Launcher.Resources.TT_NewRodin-B.TTF";

		/// <summary>
		/// Hover and resting text colours for the text buttons; the resting colour matches the
		/// designer ForeColor.
		/// </summary>
		private Color m_colMouseOver = Color.FromArgb(255, 249, 179);
		private Color m_colMouseOff = Color.FromArgb(168, 108, 20);

		/// <summary>
		/// Last cursor and form positions in screen coordinates, refreshed on every mouse move so a
		/// drag only adds the movement since the previous event.
		/// </summary>
		private Point m_oLastMousePos = new Point();
		private Point m_oLastFormPos = new Point();

		/// <summary>
		/// Tried in order by StartGame; only the first one that exists relative to the working
		/// directory is launched.
		/// </summary>
		private string[] casRuntimeFile =
		{
			"Realms Of Ancient War.exe",
			"ShRuntime_PC_Release.exe",
		};

		/// <summary>
		/// Parallel to cbo_displayMode.Items: entry i is the mode shown as item i, so both are
		/// always cleared and appended together.
		/// </summary>
		private List<DisplayMode> m_DisplayModeCollection = new List<DisplayMode>();

		/// <summary>
		/// Culture codes found by DetectValidLanguages, in the same order as the cbo_language
		/// items.
		/// </summary>
		private List<string> caLanguageISO = new List<string>();
		private string csDefaultLanguage = "en";

		/// <summary>
		/// File name a subfolder must contain to count as a language.
		/// </summary>
		private string sLanguageResourceName = "RAW_Launcher.resources.dll";

		#region Quality
		/// <summary>
		/// Language-neutral values written to the Quality element; the index matches
		/// cbo_renderQuality item order, whose text is localized.
		/// </summary>
		private string[] caQuality =
		{
			"Low",
			"Medium",
			"High",
		};
		#endregion

		#endregion

		#region Constructor
		public frmMain() 
		{
			InitializeComponent();
			pnl_config.Visible = false;
		}
		#endregion
		
		#region Events
		#region cbo_videoadapter_SelectedIndexChanged
		/// <summary>
		/// Rebuilds the display modes for the chosen adapter. 1280x720 is selected if present, but
		/// any later 16:9 or 16:10 mode at least as tall as the best so far overrides it. If
		/// neither rule matched, the last item is selected.
		/// </summary>
		private void cbo_videoadapter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int VideoAdapterId = cbo_videoadapter.SelectedIndex;
			if ( VideoAdapterId >= Manager.Adapters.Count || VideoAdapterId < 0 )
			{
				Trace.TraceError("Adapter Id invalid ! ("+VideoAdapterId+")");
				return;
			}

			Trace.WriteLine("Adapter "+Manager.Adapters[VideoAdapterId].Information.DeviceName+" selected.");

			cbo_displayMode.Items.Clear();
			m_DisplayModeCollection.Clear();
			int iMaxHeight = 0;

			AdapterInformation oAdapter = Manager.Adapters[VideoAdapterId];
				
			foreach ( DisplayMode oDisplayMode in oAdapter.SupportedDisplayModes )
			{
				// Only X8R8G8B8 modes are kept; the remaining repeats, which differ only in
				// refresh rate, are dropped further down.
				if ( oDisplayMode.Format != Format.X8R8G8B8 )
					continue;

				int iTempWidth = oDisplayMode.Width;
				int iTempHeight = oDisplayMode.Height;
						
				// Reduces the size to its aspect ratio: 1920x1080 has GCD 120, giving 16:9;
				// 1280x800 has GCD 160, giving 8:5, which is rewritten as 16:10.
				int GCD = ComputeGCD(iTempWidth,iTempHeight);
				int iRatioH = iTempHeight/GCD;
				int iRatioW = iTempWidth/GCD;
						
				if ( iRatioW == 8 && iRatioH == 5 )
				{
					iRatioW = 16;
					iRatioH = 10;
				}

				string sTempRatio = "";
				// The ratio is shown only when its height term is at most 10: 1366x768 has GCD 2,
				// giving 683:384, so its item reads just "1366 x 768".
				if ( iRatioH <= 10 )
					sTempRatio = " ("+iRatioW+":"+iRatioH+")";

				string decoratedName = oDisplayMode.Width.ToString()+" x "+oDisplayMode.Height.ToString()+sTempRatio;

				// Modes with the same size produce the same text; skipping a repeat before adding
				// to m_DisplayModeCollection keeps both lists aligned.
				if ( cbo_displayMode.Items.Contains(decoratedName) )
					continue;
						
				int iItemAdded = cbo_displayMode.Items.Add( decoratedName );
				m_DisplayModeCollection.Add(oDisplayMode);
		
				if ( oDisplayMode.Width == 1280 && oDisplayMode.Height == 720 )
				{
					cbo_displayMode.SelectedIndex = iItemAdded;
				}

				// With 1280x720 and then 1920x1080 both at 16:9, the second ends up selected;
				// because the test is >=, the later of two equally tall widescreen modes wins.
				if ( oDisplayMode.Height >= iMaxHeight && iRatioW == 16 && ( iRatioH == 9 || iRatioH == 10 ) )
				{
					iMaxHeight = oDisplayMode.Height;
					cbo_displayMode.SelectedIndex = iItemAdded;
				}
			}

			// With no items at all this assigns -1 again, leaving nothing selected.
			if ( cbo_displayMode.SelectedIndex == -1 )
				cbo_displayMode.SelectedIndex = cbo_displayMode.Items.Count-1;

		}
		#endregion

		#region ComputeGCD
		/// <summary>
		/// Euclid's algorithm by remainders: for (1920,1080) the remainders are 840, 240, 120 and
		/// 0, so it returns 120.
		/// </summary>
		private int ComputeGCD(int a, int b)
		{
			int temp = 0;
			while(true)
			{
				temp = a % b;
				if ( temp == 0 ) 
					return b;
				a = b;
				b = temp;
			}
		}
		#endregion

		#region cbo_language_SelectedIndexChanged
		private void cbo_language_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Resources are reapplied to every control below, so the panel's visibility is
			// captured first and restored afterwards.
			bool bWasPanelVisible = pnl_config.Visible;

			// Retrieve the cultureInfo object using the selected item from combo-box.
			// Combo items were added in caLanguageISO order, so the index maps straight to the
			// code. An index of -1 would throw here.
			System.Globalization.CultureInfo oSelectedCulture = new System.Globalization.CultureInfo(caLanguageISO[cbo_language.SelectedIndex]);
			ApplyCulture(sender, oSelectedCulture);

			pnl_config.Visible = bWasPanelVisible;
		}
		#endregion

		#region frmMain_MouseMove / Drag
		/// <summary>
		/// Moves the borderless form while any mouse button is held. Screen coordinates are used
		/// because client coordinates shift with the form. Example: form at (100,100), previous
		/// cursor (300,200), current cursor (310,205) gives a new location of (110,105).
		/// </summary>
		private void frmMain_MouseMove(object sender, MouseEventArgs e)
		{

			Point oPos = this.PointToScreen(e.Location);
			
			if ( e.Button != MouseButtons.None )
			{
				Point oFormOffset = new Point();
				oFormOffset.X += m_oLastFormPos.X + (oPos.X - m_oLastMousePos.X);
				oFormOffset.Y += m_oLastFormPos.Y + (oPos.Y - m_oLastMousePos.Y);
				Location = oFormOffset;
			}

			// Updated even with no button down, so the first drag step starts from the current
			// cursor position.
			m_oLastMousePos = oPos;
			m_oLastFormPos = Location;
		}
		#endregion

		#region StartGame
		/// <summary>
		/// If no candidate exists, nothing starts and no message is shown; main_button_Click still
		/// closes the form.
		/// </summary>
		private void StartGame()
		{
			foreach( string sRuntimeFile in casRuntimeFile )
			{
				if( File.Exists(sRuntimeFile) )
				{
					Process tempProc = new Process();
					tempProc.StartInfo.FileName = sRuntimeFile;
					tempProc.Start();
					break;
				}
			}
		}
		#endregion

		#region main_button_Click
		private void main_button_Click(object sender, System.EventArgs e)
		{
			StartGame();

			Close();
		}
		#endregion

		#region bton_exit_Click
		private void bton_exit_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#endregion

		#region bton_config_Click
		private void bton_config_Click(object sender, System.EventArgs e)
		{
			pnl_config.Show();
		}
		#endregion

		#region button_MouseEnter
		/// <summary>
		/// Shared by the play, config, ok and cancel buttons; the exact type check leaves any other
		/// sender unchanged.
		/// </summary>
		private void button_MouseEnter(object sender, System.EventArgs e)
		{
			if ( sender.GetType() == typeof(Button) )
			{
				Button OverButton = (Button)sender;
				OverButton.ForeColor = m_colMouseOver;
			}
		}
		#endregion

		#region button_MouseLeave
		private void button_MouseLeave(object sender, System.EventArgs e)
		{
			if ( sender.GetType() == typeof(Button) )
			{
				Button OverButton = (Button)sender;
				OverButton.ForeColor = m_colMouseOff;
			}
		}
		#endregion

		#region frmMain_KeyPress
		private void frmMain_KeyPress(object sender, KeyPressEventArgs e)
		{
			// KeyPreview lets the form see Escape before the focused control does.
			if ( e.KeyChar == (char)Keys.Escape )
			{
				// Marking it handled keeps the Escape key from reaching the focused control.
				e.Handled = true;
				Close();
			}
		}
		#endregion

		#region frmMain_Load
		/// <summary>
		/// The steps run in order: font, language detection, then the language combo, whose
		/// selection localizes the form. Next comes the adapter list, whose selection fills the
		/// display modes. The saved file is applied only after those lists exist, so stored indices
		/// and sizes can be matched against them.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{

			// Create our custom font
			m_fntCustomFont = GetFontFromResources( m_sCustomFontName2 );
			ApplyCustomFont();
			
			// Detect all valid language resources to jig in
			DetectValidLanguages();

			bton_quit.BackgroundImage = RAW_Launcher.Properties.Resources.launcher_close_n;

			// Try to match language combo-box items with local language resources available
			cbo_language.Items.Clear();

            // Each item is the culture's native name, added in caLanguageISO order.
            foreach ( string sISOLanguage in caLanguageISO )
			{
				System.Globalization.CultureInfo oCurrentCulture = new System.Globalization.CultureInfo(sISOLanguage);
				string sNativeLanguage = oCurrentCulture.NativeName;
				cbo_language.Items.Add(sNativeLanguage);
			}
			// Find the system default language...
			// The OS UI language is preferred, then "en", then (via SafeSelect) the last entry.
			// Selecting fires cbo_language_SelectedIndexChanged, so the form is localized at this
			// point.
			int iSysDefItemId = FindStringIndexFromStringArray(System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName, caLanguageISO.ToArray());
			if ( iSysDefItemId == -1 )
                iSysDefItemId = FindStringIndexFromStringArray(csDefaultLanguage, caLanguageISO.ToArray());
			SafeSelect(ref cbo_language, iSysDefItemId);

			// Setup video adapter list
			cbo_displayMode.Items.Clear();
			cbo_videoadapter.Items.Clear();

			foreach ( AdapterInformation ai in Manager.Adapters )
			{
				cbo_videoadapter.Items.Add(ai.Adapter.ToString()+" - "+ai.Information.Description);
			}
			// Raises cbo_videoadapter_SelectedIndexChanged, which fills cbo_displayMode and
			// m_DisplayModeCollection before LoadConfiguration reads them.
			cbo_videoadapter.SelectedIndex = 0;

			// Defaults to the last quality item; a saved value may replace it next.
			cbo_renderQuality.SelectedIndex = cbo_renderQuality.Items.Count-1;

			LoadConfiguration();

			// Hide input boxes if there is only one choice
			if ( caLanguageISO.Count <= 1 )
			{
				cbo_language.Visible = false;
				lbl_lang.Visible = false;
			}

			// If we automatically loaded setup file, save it in case new local language resources were added
			SaveConfiguration();
		}
		#endregion

		#region GetFontFromResources
		/// <summary>
		/// Returns a 20-point Font from the first family of an embedded font resource, or null when
		/// the resource is missing or yields no family. If creating the regular style throws, it
		/// retries in Bold. Every call allocates new unmanaged memory that is kept until Dispose.
		/// </summary>
		Font GetFontFromResources(string _sFontName)
		{
			Font fntRes = null;

			// Load the font found in the resources
			PrivateFontCollection oFontCollection = null;

			if ( oFontCollection == null )
			{	
				System.IO.Stream streamPointer = null;
				try
				{
					streamPointer = Assembly.GetExecutingAssembly().GetManifestResourceStream(_sFontName);
				}
				catch ( Exception ex ) 
				{
					Trace.TraceError(ex.Message);
				}

				if ( streamPointer != null )
				{
					// Reads the whole embedded font. AddFontMemResourceEx registers it with GDI,
					// and the PrivateFontCollection gives GDI+ a family to build the Font from. The
					// collection keeps reading the copied memory, so it is freed only in Dispose.
					byte[] Bytes=new byte[streamPointer.Length];
					streamPointer.Read(Bytes,0,Bytes.Length);
					streamPointer.Close();

					uint dummy = 0;
					AddFontMemResourceEx(Bytes, Bytes.Length, IntPtr.Zero, out dummy);

					IntPtr ip = Marshal.AllocCoTaskMem(Bytes.Length);				
					Marshal.Copy(Bytes, 0, ip, Bytes.Length);

					oFontCollection = new PrivateFontCollection();
					oFontCollection.AddMemoryFont(ip, Bytes.Length);

					// Recorded so Dispose can free the block.
					m_caFontMemory.Add(ip);
				}				
			}

			if ( oFontCollection != null && oFontCollection.Families.Length > 0 )
			{
				try 
				{
					fntRes = new Font( oFontCollection.Families[0], 20);
				}
				catch ( Exception )
				{
					fntRes = new Font( oFontCollection.Families[0], 20, FontStyle.Bold);
				}
			}			
			return fntRes;
		}
		#endregion

		#region ApplyCustomFont
		/// <summary>
		/// Only these four buttons get the custom font; labels and combo boxes keep their designer
		/// fonts.
		/// </summary>
		void ApplyCustomFont()
		{
			if ( m_fntCustomFont == null )
				return;
			
			bton_config.Font = m_fntCustomFont;
			bton_play.Font = m_fntCustomFont;
			bton_ok.Font = m_fntCustomFont;
			bton_cancel.Font = m_fntCustomFont;			
		}
		#endregion

		#region bton_quit_Click
		private void bton_quit_Click(object sender, System.EventArgs e)
		{
			// Ends the application's message loop rather than only closing this form.
			Application.Exit();
		}
		#endregion

		#region bton_quit_MouseEnter
		private void bton_quit_MouseEnter(object sender, System.EventArgs e)
		{
			bton_quit.BackgroundImage = RAW_Launcher.Properties.Resources.launcher_close_o;
		}
		#endregion

		#region bton_quit_MouseLeave
		private void bton_quit_MouseLeave(object sender, System.EventArgs e)
		{
			bton_quit.BackgroundImage = RAW_Launcher.Properties.Resources.launcher_close_n;
		}
		#endregion
		#region SaveConfiguration
		/// <summary>
		/// Builds a new document each time and overwrites the whole file. A setting whose combo has
		/// no selection is left out entirely, so a later load keeps the current value for it.
		/// </summary>
		private void SaveConfiguration()
		{
			Trace.WriteLine("Saving...");
			XmlDocument doc = new XmlDocument();
			XmlElement ConfigurationElement = doc.CreateElement("Configuration");
			doc.AppendChild(ConfigurationElement);

			XmlElement IdTempElement = null;

			// Language
			if ( cbo_language.SelectedIndex != -1)
			{
				IdTempElement = doc.CreateElement("Language");
				IdTempElement.SetAttribute("code",caLanguageISO[cbo_language.SelectedIndex]);
				ConfigurationElement.AppendChild(IdTempElement);
			}

			// Video adapter
			if ( cbo_videoadapter.SelectedIndex != -1 )
			{
				IdTempElement = doc.CreateElement("VideoAdapter");
				// The adapter is stored by its list position, which is the Direct3D adapter order
				// enumerated at load.
				IdTempElement.SetAttribute("id",cbo_videoadapter.SelectedIndex.ToString());
				ConfigurationElement.AppendChild(IdTempElement);

				// Display mode
				if ( cbo_displayMode.SelectedIndex != -1 )
				{
					IdTempElement = doc.CreateElement("DisplayMode");
					// Width and height come from the parallel mode list, not from the item text,
					// which may carry a ratio suffix.
					IdTempElement.SetAttribute("width",m_DisplayModeCollection[cbo_displayMode.SelectedIndex].Width.ToString());
					IdTempElement.SetAttribute("height",m_DisplayModeCollection[cbo_displayMode.SelectedIndex].Height.ToString());
					IdTempElement.SetAttribute("fullscreen", chk_fullscreen.CheckState == CheckState.Checked ? "true" : "false" );
					ConfigurationElement.AppendChild(IdTempElement);
				}
			}

			// Render quality
			if ( cbo_renderQuality.SelectedIndex != -1 )
			{
				IdTempElement = doc.CreateElement("Quality");
				IdTempElement.SetAttribute("value",caQuality[cbo_renderQuality.SelectedIndex]);
				ConfigurationElement.AppendChild(IdTempElement);
			}
			
			doc.Save(frmMain.csSaveFilename);
			Trace.WriteLine("Save operation complete!");
		}
		#endregion

		#region bton_ok_Click
		private void bton_ok_Click(object sender, System.EventArgs e)
		{
			SaveConfiguration();
			pnl_config.Visible = false;
		}
		#endregion

		#region LoadConfiguration
		/// <summary>
		/// Pushes each element present in config.xml into its control; missing elements leave the
		/// current selection. The adapter is applied before the display mode, so
		/// m_DisplayModeCollection already holds that adapter's modes when sizes are matched.
		/// </summary>
		private void LoadConfiguration()
		{
			if ( !File.Exists(frmMain.csSaveFilename) )
				return;
			
			Trace.WriteLine("Loading...");
			
			XmlDocument doc = new XmlDocument();
			try 
			{
				doc.Load(frmMain.csSaveFilename);
			}
			catch ( Exception ex )
			{
				Trace.TraceError(ex.Message);
				// A file that fails to parse is overwritten with the current control values.
				SaveConfiguration();
				return;
			}
			
			// We have a setup file
			XmlNode rootConfigEl = doc.DocumentElement;
			if ( rootConfigEl == null )
				Trace.TraceError("Configuration node not found in \""+csSaveFilename+"\"");

			// Language
			XmlNode oDumpNode = rootConfigEl.SelectSingleNode("Language");
			if ( oDumpNode != null )
			{
				int iTempValue = -1;
				foreach ( XmlAttribute oAttrib in oDumpNode.Attributes )
				{
					if ( oAttrib.Name == "code" )
					{
						iTempValue = FindStringIndexFromStringArray(oAttrib.Value,caLanguageISO.ToArray());
						break;
					}
				}

				// An unknown or missing code falls back to "en"; if that is also absent,
				// SafeSelect picks the last language.
				if ( iTempValue == -1 )
					iTempValue = FindStringIndexFromStringArray(csDefaultLanguage,caLanguageISO.ToArray());
				SafeSelect(ref cbo_language, iTempValue);
			}

			// Video Adapter
			oDumpNode = rootConfigEl.SelectSingleNode("VideoAdapter");
			if ( oDumpNode != null )
			{
				int iTempValue = -1;
				foreach ( XmlAttribute oAttrib in oDumpNode.Attributes )
				{
					if ( oAttrib.Name == "id" )
					{
						// A non-numeric id leaves -1, which SafeSelect turns into the last
						// adapter.
						GetIntValueFromString(ref iTempValue, oAttrib.Value);
						break;
					}
				}
				SafeSelect(ref cbo_videoadapter, iTempValue);
			}

			// Display Mode
			oDumpNode = rootConfigEl.SelectSingleNode("DisplayMode");
			if ( oDumpNode != null )
			{
				XmlAttributeCollection oAttribs = oDumpNode.Attributes;
				int iTempWidth = 0;
				int iTempHeight = 0;
				// Fullscreen defaults to on when the attribute is missing; any value other than
				// exactly "true" turns it off.
				bool bTempFullscreen = true;
				foreach ( XmlAttribute oAttrib in oAttribs )
				{
					if ( oAttrib.Name == "width" )
					{
						GetIntValueFromString(ref iTempWidth, oAttrib.InnerText);
					}
					else if ( oAttrib.Name == "height" )
					{
						GetIntValueFromString(ref iTempHeight, oAttrib.InnerText);
					}
					else if ( oAttrib.Name == "fullscreen" )
					{
						bTempFullscreen = GetBoolValueFromString(oAttrib.InnerText);
					}
				}

				// Select the Display mode
				cbo_displayMode.SelectedIndex = -1;
				int iDisplayModeIndex = 0;
				foreach ( DisplayMode oMode in m_DisplayModeCollection )
				{
					if ( oMode.Width == iTempWidth && oMode.Height == iTempHeight )
					{
						cbo_displayMode.SelectedIndex = iDisplayModeIndex;
						break;
					}
					iDisplayModeIndex++;
				}
				// No mode of the saved size falls back to the last item. For example, a saved
				// 2560x1440 on an adapter that lists nothing above 1920x1080 selects whatever mode
				// is last.
				if ( cbo_displayMode.SelectedIndex == -1 )
					SafeSelect(ref cbo_displayMode, -1);

				chk_fullscreen.CheckState = bTempFullscreen?CheckState.Checked:CheckState.Unchecked;
			}

			// Quality
			oDumpNode = rootConfigEl.SelectSingleNode("Quality");
			if ( oDumpNode != null )
			{
				int iTempValue = -1;
				foreach ( XmlAttribute oAttrib in oDumpNode.Attributes )
				{
					if ( oAttrib.Name == "value" )
					{
						// Matched against the neutral caQuality values, not the localized item
						// text.
						iTempValue = FindStringIndexFromStringArray(oAttrib.Value, caQuality);
						break;
					}
				}
				SafeSelect(ref cbo_renderQuality, iTempValue);
			}


			Trace.WriteLine("Load operation complete!");
		}
		#endregion
		#region FindStringIndexFromStringArray
		/// <summary>
		/// Linear, case-sensitive search that returns the first matching index, or -1.
		/// </summary>
		private int FindStringIndexFromStringArray( string _strSearched, string[] _aStrArray )
		{
			int iCurId = 0;
			foreach ( string str in _aStrArray )
			{
				if ( str == _strSearched )
					return iCurId;
				++iCurId;
			}
			return -1;
		}
		#endregion

		#region SafeSelect
		/// <summary>
		/// Out-of-range ids, including -1, become the last item; on an empty box that is -1, which
		/// clears the selection.
		/// </summary>
		private void SafeSelect(ref ComboBox _cboBox, int _iId )
		{
			if ( _iId < 0 || _iId >= _cboBox.Items.Count )
				_iId = _cboBox.Items.Count-1;
			_cboBox.SelectedIndex = _iId;
		}
		#endregion

		#region GetIntValueFromString
		/// <summary>
		/// On a failed conversion the target keeps its value, so callers preset their default
		/// before calling.
		/// </summary>
		private void GetIntValueFromString(ref int _iReadInt, string _str)
		{
			try
			{
				_iReadInt = Convert.ToInt32(_str);
			}
			catch ( Exception ex )
			{
				Trace.TraceError(ex.Message);
			}
		}
		#endregion
		
		#region GetBoolValueFromString
		/// <summary>
		/// Exact and case-sensitive: "True" or "1" give false.
		/// </summary>
		private bool GetBoolValueFromString(string _str)
		{
			if ( _str == "true" )
				return true;
			return false;
		}
		#endregion
		
		#region ApplyCulture
		private void ApplyCulture(object sender, System.Globalization.CultureInfo _culture)
		{
			foreach( Form oTempForm in Application.OpenForms )
				LocalizeForm(oTempForm, sender, _culture);

			// Process quality count
			UpdateComboBoxContent(ref cbo_renderQuality, new System.ComponentModel.ComponentResourceManager(this.GetType()));
			
			// Compares the whole tag, so a specific culture such as "ru-RU" would take the default
			// font branch.
			if ( _culture.IetfLanguageTag == "ru" )
			{	
				m_fntCustomFont = GetFontFromResources( m_sCustomFontName2 );
				ApplyCustomFont();
			}
			else if ( _culture.IetfLanguageTag == "ja" )
			{	
				m_fntCustomFont = GetFontFromResources( m_sCustomFontName3 );
				ApplyCustomFont();
			}
			else
			{	
				m_fntCustomFont = GetFontFromResources( m_sCustomFontName );
				ApplyCustomFont();
			}
		
		}
		#endregion

		#region ApplyResources
		/// <summary>
		/// Recurses so nested controls, such as those inside pnl_config, also receive their
		/// localized properties keyed by control Name.
		/// </summary>
		private void ApplyResources(Control.ControlCollection _controlCol, ComponentResourceManager _resources)
		{
			foreach( Control oCurControl in _controlCol )
			{
				_resources.ApplyResources(oCurControl, oCurControl.Name);
				ApplyResources(oCurControl.Controls, _resources);
			}
		}

		#endregion

		#region LocalizeForm
		/// <summary>
		/// Localizes one form from its own resources. The thread UI culture is set first because
		/// the resource manager resolves strings against it; the change also persists for the rest
		/// of the thread. The triggering combo box is skipped, so its items are not rewritten.
		/// </summary>
		public void LocalizeForm(Form oForm, object sender,CultureInfo _culture)
		{
			// Process controls...
			Thread.CurrentThread.CurrentUICulture = _culture;

			ComponentResourceManager resources = new ComponentResourceManager(oForm.GetType());
			
			// Process controls sub-controls
			ApplyResources(oForm.Controls, resources);

			// Process Combo-Box items
			foreach( Control oCtrl in oForm.Controls )
			{
				if ( oCtrl.GetType() == typeof(ComboBox) )
				{
					ComboBox cbo = (ComboBox)oCtrl;
					if ( cbo != sender )
						UpdateComboBoxContent( ref cbo, resources);
				}
			}

			// Process current form's properties
			resources.ApplyResources(oForm, "$this", _culture);
		}

		#endregion

		#region UpdateComboBoxContent
		/// <summary>
		/// Keys follow the designer pattern: item 0 is "&lt;name&gt;.Items" and item n is
		/// "&lt;name&gt;.Items" followed by n, so the third quality item uses
		/// "cbo_renderQuality.Items2". Items without a string keep their text, and replacing them
		/// in place keeps SelectedIndex.
		/// </summary>
		private void UpdateComboBoxContent(ref ComboBox _cbo, ComponentResourceManager _res)
		{
			if ( _cbo.Items == null )
				return;

			for ( int ic = 0 ; ic < _cbo.Items.Count ; ic++ )
			{	
				string str = _res.GetString(_cbo.Name+".Items"+(ic>0?ic.ToString():""));

				if ( str != null )
					_cbo.Items[ic] = str;
			}
		}
		#endregion

		#region bton_cancel_Click
		/// <summary>
		/// Discards edits made in the panel by rereading the saved file; when no file exists,
		/// nothing is reverted.
		/// </summary>
		private void bton_cancel_Click(object sender, System.EventArgs e)
		{
			LoadConfiguration();
			pnl_config.Visible = false;
		}
		#endregion
		#region DetectValidLanguages
		/// <summary>
		/// A subfolder counts as a language when it directly holds the resource DLL and its name is
		/// a culture name CultureInfo accepts; otherwise the constructor throws and the folder is
		/// skipped. The order follows GetDirectories.
		/// </summary>
		private void DetectValidLanguages()
		{
			// Get folder structure
			DirectoryInfo rootDir = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory());
			// Get all subfolders (on the current working directory)
			foreach ( DirectoryInfo di in rootDir.GetDirectories() )
			{
				FileInfo[] fileList = di.GetFiles( sLanguageResourceName, SearchOption.TopDirectoryOnly);
				foreach ( FileInfo fi in fileList )
				{
					string chosenISO  = di.Name;
					try
					{
						System.Globalization.CultureInfo ci = new CultureInfo(chosenISO);
						Trace.TraceInformation("Language resource found : \""+ci.NativeName+"\"");

						caLanguageISO.Add(chosenISO);
					}
					catch
					{}					
				}
			}
		}
		#endregion
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if ( disposing && components != null )
				components.Dispose();
			base.Dispose(disposing);
			// Freed after base disposal, once the form and its controls are released.
			foreach( IntPtr ip in m_caFontMemory )
				Marshal.FreeCoTaskMem(ip);
			m_caFontMemory.Clear();
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
			this.bton_play = new Button();
			this.bton_config = new Button();
			this.bton_quit = new Button();
			this.pnl_config = new Panel();
			this.chk_fullscreen = new CheckBox();
			this.bton_cancel = new Button();
			this.bton_ok = new Button();
			this.cbo_renderQuality = new ComboBox();
			this.lbl_qual = new Label();
			this.cbo_displayMode = new ComboBox();
			this.lbl_disp = new Label();
			this.cbo_videoadapter = new ComboBox();
			this.lbl_vid = new Label();
			this.cbo_language = new ComboBox();
			this.lbl_lang = new Label();
			this.pnl_config.SuspendLayout();
			this.SuspendLayout();
			// 
			// bton_play
			// 
			this.bton_play.AccessibleDescription = null;
			this.bton_play.AccessibleName = null;
			resources.ApplyResources(this.bton_play, "bton_play");
			this.bton_play.BackColor = Color.Transparent;
			this.bton_play.BackgroundImage = null;
			this.bton_play.FlatAppearance.BorderSize = 0;
			this.bton_play.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.bton_play.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.bton_play.Font = null;
			this.bton_play.ForeColor = Color.FromArgb(168, 108, 20);
			this.bton_play.Name = "bton_play";
			this.bton_play.TabStop = false;
			this.bton_play.UseVisualStyleBackColor = false;
			this.bton_play.MouseLeave += new EventHandler(this.button_MouseLeave);
			this.bton_play.Click += new EventHandler(this.main_button_Click);
			this.bton_play.MouseEnter += new EventHandler(this.button_MouseEnter);
			// 
			// bton_config
			// 
			this.bton_config.AccessibleDescription = null;
			this.bton_config.AccessibleName = null;
			resources.ApplyResources(this.bton_config, "bton_config");
			this.bton_config.BackColor = Color.Transparent;
			this.bton_config.BackgroundImage = null;
			this.bton_config.FlatAppearance.BorderSize = 0;
			this.bton_config.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.bton_config.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.bton_config.Font = null;
			this.bton_config.ForeColor = Color.FromArgb(168, 108, 20);
			this.bton_config.Name = "bton_config";
			this.bton_config.TabStop = false;
			this.bton_config.UseVisualStyleBackColor = false;
			this.bton_config.MouseLeave += new EventHandler(this.button_MouseLeave);
			this.bton_config.Click += new EventHandler(this.bton_config_Click);
			this.bton_config.MouseEnter += new EventHandler(this.button_MouseEnter);
			// 
			// bton_quit
			// 
			this.bton_quit.AccessibleDescription = null;
			this.bton_quit.AccessibleName = null;
			resources.ApplyResources(this.bton_quit, "bton_quit");
			this.bton_quit.BackColor = Color.Transparent;
			this.bton_quit.BackgroundImage = RAW_Launcher.Properties.Resources.launcher_close_n;
			this.bton_quit.DialogResult = DialogResult.Cancel;
			this.bton_quit.FlatAppearance.BorderSize = 0;
			this.bton_quit.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.bton_quit.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.bton_quit.Font = null;
			this.bton_quit.Name = "bton_quit";
			this.bton_quit.TabStop = false;
			this.bton_quit.UseVisualStyleBackColor = false;
			this.bton_quit.MouseLeave += new EventHandler(this.bton_quit_MouseLeave);
			this.bton_quit.Click += new EventHandler(this.bton_quit_Click);
			this.bton_quit.MouseEnter += new EventHandler(this.bton_quit_MouseEnter);
			// 
			// pnl_config
			// 
			this.pnl_config.AccessibleDescription = null;
			this.pnl_config.AccessibleName = null;
			resources.ApplyResources(this.pnl_config, "pnl_config");
			this.pnl_config.BackgroundImage = RAW_Launcher.Properties.Resources.launcher_configbox;
			this.pnl_config.Controls.Add(this.chk_fullscreen);
			this.pnl_config.Controls.Add(this.bton_cancel);
			this.pnl_config.Controls.Add(this.bton_ok);
			this.pnl_config.Controls.Add(this.cbo_renderQuality);
			this.pnl_config.Controls.Add(this.lbl_qual);
			this.pnl_config.Controls.Add(this.cbo_displayMode);
			this.pnl_config.Controls.Add(this.lbl_disp);
			this.pnl_config.Controls.Add(this.cbo_videoadapter);
			this.pnl_config.Controls.Add(this.lbl_vid);
			this.pnl_config.Controls.Add(this.cbo_language);
			this.pnl_config.Controls.Add(this.lbl_lang);
			this.pnl_config.Font = null;
			this.pnl_config.Name = "pnl_config";
			// 
			// chk_fullscreen
			// 
			this.chk_fullscreen.AccessibleDescription = null;
			this.chk_fullscreen.AccessibleName = null;
			resources.ApplyResources(this.chk_fullscreen, "chk_fullscreen");
			this.chk_fullscreen.BackColor = Color.Transparent;
			this.chk_fullscreen.BackgroundImage = null;
			this.chk_fullscreen.Checked = true;
			this.chk_fullscreen.CheckState = CheckState.Checked;
			this.chk_fullscreen.ForeColor = Color.White;
			this.chk_fullscreen.Name = "chk_fullscreen";
			this.chk_fullscreen.UseVisualStyleBackColor = false;
			// 
			// bton_cancel
			// 
			this.bton_cancel.AccessibleDescription = null;
			this.bton_cancel.AccessibleName = null;
			resources.ApplyResources(this.bton_cancel, "bton_cancel");
			this.bton_cancel.BackColor = Color.Transparent;
			this.bton_cancel.BackgroundImage = null;
			this.bton_cancel.DialogResult = DialogResult.Cancel;
			this.bton_cancel.FlatAppearance.BorderColor = Color.White;
			this.bton_cancel.FlatAppearance.BorderSize = 0;
			this.bton_cancel.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.bton_cancel.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.bton_cancel.Font = null;
			this.bton_cancel.ForeColor = Color.FromArgb(168, 108, 20);
			this.bton_cancel.Name = "bton_cancel";
			this.bton_cancel.TabStop = false;
			this.bton_cancel.UseVisualStyleBackColor = false;
			this.bton_cancel.MouseLeave += new EventHandler(this.button_MouseLeave);
			this.bton_cancel.Click += new EventHandler(this.bton_cancel_Click);
			this.bton_cancel.MouseEnter += new EventHandler(this.button_MouseEnter);
			// 
			// bton_ok
			// 
			this.bton_ok.AccessibleDescription = null;
			this.bton_ok.AccessibleName = null;
			resources.ApplyResources(this.bton_ok, "bton_ok");
			this.bton_ok.BackColor = Color.Transparent;
			this.bton_ok.BackgroundImage = null;
			this.bton_ok.DialogResult = DialogResult.OK;
			this.bton_ok.FlatAppearance.BorderColor = Color.White;
			this.bton_ok.FlatAppearance.BorderSize = 0;
			this.bton_ok.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.bton_ok.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.bton_ok.Font = null;
			this.bton_ok.ForeColor = Color.FromArgb(168, 108, 20);
			this.bton_ok.Name = "bton_ok";
			this.bton_ok.TabStop = false;
			this.bton_ok.UseVisualStyleBackColor = false;
			this.bton_ok.MouseLeave += new EventHandler(this.button_MouseLeave);
			this.bton_ok.Click += new EventHandler(this.bton_ok_Click);
			this.bton_ok.MouseEnter += new EventHandler(this.button_MouseEnter);
			// 
			// cbo_renderQuality
			// 
			this.cbo_renderQuality.AccessibleDescription = null;
			this.cbo_renderQuality.AccessibleName = null;
			resources.ApplyResources(this.cbo_renderQuality, "cbo_renderQuality");
			this.cbo_renderQuality.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.cbo_renderQuality.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.cbo_renderQuality.BackgroundImage = null;
			this.cbo_renderQuality.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbo_renderQuality.Font = null;
			this.cbo_renderQuality.Items.AddRange(new object[] {
				resources.GetString("cbo_renderQuality.Items"),
				resources.GetString("cbo_renderQuality.Items1"),
				resources.GetString("cbo_renderQuality.Items2")});
			this.cbo_renderQuality.Name = "cbo_renderQuality";
			// 
			// lbl_qual
			// 
			this.lbl_qual.AccessibleDescription = null;
			this.lbl_qual.AccessibleName = null;
			resources.ApplyResources(this.lbl_qual, "lbl_qual");
			this.lbl_qual.BackColor = Color.Transparent;
			this.lbl_qual.ForeColor = Color.White;
			this.lbl_qual.Name = "lbl_qual";
			// 
			// cbo_displayMode
			// 
			this.cbo_displayMode.AccessibleDescription = null;
			this.cbo_displayMode.AccessibleName = null;
			resources.ApplyResources(this.cbo_displayMode, "cbo_displayMode");
			this.cbo_displayMode.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.cbo_displayMode.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.cbo_displayMode.BackgroundImage = null;
			this.cbo_displayMode.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbo_displayMode.DropDownWidth = 199;
			this.cbo_displayMode.Font = null;
			this.cbo_displayMode.Name = "cbo_displayMode";
			// 
			// lbl_disp
			// 
			this.lbl_disp.AccessibleDescription = null;
			this.lbl_disp.AccessibleName = null;
			resources.ApplyResources(this.lbl_disp, "lbl_disp");
			this.lbl_disp.BackColor = Color.Transparent;
			this.lbl_disp.ForeColor = Color.White;
			this.lbl_disp.Name = "lbl_disp";
			// 
			// cbo_videoadapter
			// 
			this.cbo_videoadapter.AccessibleDescription = null;
			this.cbo_videoadapter.AccessibleName = null;
			resources.ApplyResources(this.cbo_videoadapter, "cbo_videoadapter");
			this.cbo_videoadapter.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.cbo_videoadapter.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.cbo_videoadapter.BackgroundImage = null;
			this.cbo_videoadapter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbo_videoadapter.Font = null;
			this.cbo_videoadapter.Name = "cbo_videoadapter";
			this.cbo_videoadapter.SelectedIndexChanged += new EventHandler(this.cbo_videoadapter_SelectedIndexChanged);
			// 
			// lbl_vid
			// 
			this.lbl_vid.AccessibleDescription = null;
			this.lbl_vid.AccessibleName = null;
			resources.ApplyResources(this.lbl_vid, "lbl_vid");
			this.lbl_vid.BackColor = Color.Transparent;
			this.lbl_vid.ForeColor = Color.White;
			this.lbl_vid.Name = "lbl_vid";
			// 
			// cbo_language
			// 
			this.cbo_language.AccessibleDescription = null;
			this.cbo_language.AccessibleName = null;
			resources.ApplyResources(this.cbo_language, "cbo_language");
			this.cbo_language.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.cbo_language.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.cbo_language.BackgroundImage = null;
			this.cbo_language.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbo_language.Font = null;
			this.cbo_language.Name = "cbo_language";
			this.cbo_language.SelectedIndexChanged += new EventHandler(this.cbo_language_SelectedIndexChanged);
			// 
			// lbl_lang
			// 
			this.lbl_lang.AccessibleDescription = null;
			this.lbl_lang.AccessibleName = null;
			resources.ApplyResources(this.lbl_lang, "lbl_lang");
			this.lbl_lang.BackColor = Color.Transparent;
			this.lbl_lang.ForeColor = Color.White;
			this.lbl_lang.Name = "lbl_lang";
			// 
			// frmMain
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			this.AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.BackColor = Color.Black;
			this.BackgroundImage = RAW_Launcher.Properties.Resources.launcher_bg;
			this.ControlBox = false;
			this.Controls.Add(this.bton_quit);
			this.Controls.Add(this.pnl_config);
			this.Controls.Add(this.bton_config);
			this.Controls.Add(this.bton_play);
			this.Font = null;
			this.FormBorderStyle = FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.Load += new EventHandler(this.frmMain_Load);
			this.KeyPress += new KeyPressEventHandler(this.frmMain_KeyPress);
			this.MouseMove += new MouseEventHandler(this.frmMain_MouseMove);
			this.pnl_config.ResumeLayout(false);
			this.pnl_config.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		#region Win32 Dll Imports
		/// <summary>
		/// Registers the font bytes with GDI for this process; the returned handle and font count
		/// are not kept.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "AddFontMemResourceEx", ExactSpelling = true)]
		static extern IntPtr AddFontMemResourceEx(byte[] pbFont, int cbFont, IntPtr pdv, out uint pcFonts);
		#endregion
	
	}
}
