/*
 * Windows Installer custom action that reads deferred CustomActionData holding a shortcut path and
 * a working directory, then sets that shortcut's working directory through the WSH shortcut COM
 * object. Any parsing or save error is logged to the session and returned as ActionResult.Failure.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller;
using IWshRuntimeLibrary;
using File = System.IO.File;

namespace FixShortcutWorkingDirectory
{
	public class CustomActions
	{
		[CustomAction]
		public static ActionResult FixShortcutWorkingDirectory(Session session)
		{
			session.Log($@"Begin {nameof(FixShortcutWorkingDirectory)}");
			try
			{
				var customActionData = session.CustomActionData.ToString();

				// Paremetererna ges i ordningen "path=E:\Abc\Def.exe|workingDirectory=E:\Abc"
				var paramsList = customActionData.Split('|');
				if (paramsList.Length == 2)
				{
					// Regex.Split on the key leaves an empty first element and the value second,
					// so "path=C:\a.lnk" gives "C:\a.lnk"; a part lacking the key yields one
					// element and [1] throws, which the catch below turns into Failure.
					var path = Regex.Split(paramsList[0], "path=", RegexOptions.IgnoreCase)[1];
					var workingDirectory = Regex.Split(paramsList[1], "workingDirectory=", RegexOptions.IgnoreCase)[1];
					if (IsNotEmpty(path) && IsNotEmpty(workingDirectory))
					{
						// A missing shortcut file is skipped without logging and still ends in
						// Success.
						if (File.Exists(path))
						{
							var shell = new WshShell();
							var shortcut = (IWshShortcut)shell.CreateShortcut(path);

							shortcut.WorkingDirectory = workingDirectory;
							shortcut.Save();
						}
					}
					else
					{
						session.Log("Parameters could not be parsed.");
						return ActionResult.Failure;
					}
				}
				else
				{
					session.Log("Incorrect number of parameters " + customActionData);
					return ActionResult.Failure;
				}
			}
			catch (Exception e)
			{
				session.Log("Error occurred in " + nameof(FixShortcutWorkingDirectory) + ": " + e.Message);
				return ActionResult.Failure;
			}

			session.Log($@"End {nameof(FixShortcutWorkingDirectory)}");
			return ActionResult.Success;
		}

		public static bool IsNotEmpty(string stringValue)
		{
			if (stringValue != null && stringValue != string.Empty)
			{
				return true;
			}

			return false;
		}
	}
}
