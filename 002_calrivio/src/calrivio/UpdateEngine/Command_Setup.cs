using System;
using calrivio.Common;

namespace calrivio.UpdateEngine
{
	/// <summary>
	/// Console command "setup": unpacks a package into a folder under the work directory on a
	/// background thread.
	/// </summary>
	public class Command_Setup : Command
	{
		private UpdateFlow_Execute m_hProcess = null;
		private string m_szWorkDir = null;

		public Command_Setup():base("setup", Api._GT("解压MPK包"))
		{
			DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
			DeclareStrParam("", "", false, "dir", Api._GT("目标路径."));
			DeclareStrParam("", "", false, "overwrite", Api._GT("是否覆盖."));

			// The work directory, where the download engine puts the packages. Ends with "/"
			// because the second argument is empty, so the later joins produce a double slash.
			m_szWorkDir = string.Format("{0}/{1}", Api.GetWorkDir(), "");
		}

		public override bool Execute()
		{
			string packfile = string.Empty;
			string dir = string.Empty;
			string overwrite = string.Empty;

			if (GetStrParam("unnamed0", ref packfile) == false)
            {
				Help_Update.ErrorLn("Command_Setup unnamed0 Error");
				return false;
			}
			FilloutPath(ref packfile);
			packfile = string.Format("{0}/{1}", m_szWorkDir, packfile);

			if (GetStrParam("unnamed1", ref dir) == false)
            {
				Help_Update.ErrorLn("Command_Setup unnamed1 Error");
				return false;
			}

			// Overwrite defaults to on: only a parsed value of 1 enables it, and a non-numeric
			// value leaves it at 0.
			int noOver = 1;
			if (GetStrParam("unnamed2", ref overwrite))
            {
				int.TryParse(overwrite, out noOver);
			}

			FilloutPath(ref dir);
			dir = string.Format("{0}{1}{2}", m_szWorkDir, "/", dir);

			SetupMPK setup = new SetupMPK();
			setup.SetProcessHandle(m_hProcess);
			// Returns true once the thread starts; unpacking failures are not reported through
			// this return value.
			setup.StartSetupThread(packfile, dir, noOver == 1);

			return true;
		}

		public void SetProcessHandle(UpdateFlow_Execute Handle)
		{
			m_hProcess = Handle;
		}

		public object GetProcessHandle()
		{
			return m_hProcess;
		}

		/// <summary>
		/// The clone does not carry the process handle over.
		/// </summary>
		public override ICommand Clone()
		{
			return new Command_Setup();
		}
	}
}
