/*
 * Starts the launcher by running its main form on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace RAW_Launcher
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new frmMain());
		}
	}
}
