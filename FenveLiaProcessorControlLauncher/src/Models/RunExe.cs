using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    public static class RunExe
    {
	    /// <summary>
	    /// Legacy programs get only the address and port. Newer ones also get --option, when it is
	    /// non-blank, and --name, both quoted.
	    /// </summary>
	    private static string CreateArguments(GuiStartupConfiguration info, ArgVersionId argVersion)
	    {
		    var argument = $"--address {info.Address} --port {info.ControlPort}";

		    if (argVersion != ArgVersionId.Legacy)
		    {
			    if (!string.IsNullOrWhiteSpace(info.Arguments))
			    {
				    argument += " --option " + Quote(info.Arguments);
			    }

			    argument += " --name " + Quote(info.DisplayName);
		    }

		    return argument;
		}

	    //引数を1つの値として渡すためのエスケープ
	    private static string Quote(string value)
	    {
		    // Backslashes just before a quote are doubled and the quote is escaped, e.g. a\"b
		    // becomes a\\\"b, so the quoted value is read back unchanged.
		    var escaped = Regex.Replace(value ?? "", @"(\\*)""", "$1$1\\\"");
		    // Trailing backslashes are doubled so they do not escape the closing quote that is
		    // added next.
		    escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
		    return "\"" + escaped + "\"";
	    }

	    public static void RunCommand(string path, GuiStartupConfiguration current, ArgVersionId argVersion)
        {
            // A unit that already has an open program is ignored.
            if (current.State == UnitState.GuiOpen) return;

            Process process = null;

			try
			{
				process = new Process
				{
					StartInfo = new ProcessStartInfo
					{
						FileName = path,
						UseShellExecute = false,
						WorkingDirectory = Path.GetDirectoryName(path) ?? Directory.GetCurrentDirectory(),
						Arguments = CreateArguments(current, argVersion)
					},
					EnableRaisingEvents = true	//プロセス終了後の呼出しを許可
				};

				//非同期
				// The unit is set back to Active when the program exits. Exited is raised on a
				// worker thread, not the UI thread.
				process.Exited += (sender, e) =>
				{
					//ここで状態を戻す
					current.State = UnitState.Active;
					process.Dispose();
				};
				
				//ウィンドウを開く
				current.State = UnitState.GuiOpen;
				// If Start throws, the process is disposed and the unit is set back to Active, so
				// the program can be started again.
				process.Start();
			}
			catch
			{
				process?.Dispose();
				current.State = UnitState.Active;
			}
		}
    }
}
