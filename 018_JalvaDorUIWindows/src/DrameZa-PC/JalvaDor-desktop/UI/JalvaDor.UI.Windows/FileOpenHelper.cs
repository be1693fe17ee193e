internal sealed partial class FileOpenHelper
{
    /// <summary>
    /// Looks up a command string in the registry for the given extension or key name. It returns
    /// null when the value is blank or absent, or when a registry call throws; in that case the
    /// exception message is traced as a warning.
    /// </summary>
    private string GetDefaultProgram(string extension)
    {
        string program = null;

        try
        {
            if (CanUseUserAssociations())
            {
                Microsoft.Win32.RegistryView view = Microsoft.Win32.RegistryView.Default;
                // On a 64-bit OS the 64-bit view is opened explicitly, so a 32-bit process reads
                // the same user key as a 64-bit one.
                if (System.Environment.Is64BitOperatingSystem)
                    view = Microsoft.Win32.RegistryView.Registry64;

                using (Microsoft.Win32.RegistryKey sk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, view).OpenSubKey(
                  ResourceStrings.GetString(1711099612)
                  + extension
                  + ResourceStrings.GetString(1711099539),
                  false))
                {
                    if (sk != null)
                    {
                        string progid = (string)sk.GetValue(
                          ResourceStrings.GetString(1711099557),
                          null);

                        // A non-blank value found under the user key replaces the extension as the
                        // name looked up under HKEY_CLASSES_ROOT below.
                        if (!string.IsNullOrWhiteSpace(progid))
                            extension = progid;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(program))
            {
                string keyPath = extension + ResourceStrings.GetString(1711099568);
                using (Microsoft.Win32.RegistryKey sk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyPath, false))
                {
                    if (sk != null)
                    {
                        // Reads the key's default (unnamed) value.
                        program = (string)sk.GetValue(
                          null,
                          null);
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(program))
                program = null;
        }
        catch (System.Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(e.Message);
        }

        return program;
    }

    /// <summary>
    /// Opens a target string. The text before its first colon is looked up with GetDefaultProgram,
    /// and the command it returns is split into an executable and arguments. For example "abc:xyz"
    /// looks up "abc", while a string with no colon goes straight to RunDefaultCommand.
    /// </summary>
    private void RunOpenCommand(string program)
    {
        try
        {
            int index;
            string file = null;

            index = program.IndexOf(':');
            if (index != -1)
                file = program.Substring(0, index);

            bool f = false;

            if (file != null)
            {
                string contents = GetDefaultProgram(file);

                if (!string.IsNullOrWhiteSpace(contents))
                {
                    // A leading quote ends at the closing quote, otherwise the executable ends at
                    // the first space. For "a b.exe" x in quotes, the closing quote is at 8 and
                    // index becomes 9, giving args x and executable a b.exe.
                    if (contents[0] == '"')
                        index = contents.IndexOf('"', 1);
                    else
                        index = contents.IndexOf(' ');

                    // With no separator the whole command is the executable and the args are
                    // empty.
                    if (index == -1)
                        index = contents.Length;
                    else ++index;

                    string args = contents.Substring(index).Trim();
                    contents = contents.Substring(0, index);
                    contents = contents.Trim('"');

                    string original = args;

                    // Double quotes in the target are written as %22 before it is substituted into
                    // the argument text.
                    args = args.Replace(
                      ResourceStrings.GetString(1711099738),
                      program.Replace("\"", "%22"));

                    // The resolved command runs only when the substitution changed the args and
                    // the executable exists on disk; otherwise the fallback runs.
                    if ((args != original) && System.IO.File.Exists(contents))
                    {
                        RunCommand(
                          contents,
                          args);

                        f = true;
                    }
                }
            }

            if (!f)
                RunDefaultCommand(program);
        }
        catch (System.Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(e.Message);
        }
    }

    private void RunDefaultCommand(string program)
    {
        try
        {
            System.Diagnostics.Process.Start(program);
        }
        catch (System.Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(e.Message);
        }
    }

    /// <summary>
    /// Like RunDefaultCommand, this logs a failed Process.Start as a trace warning instead of
    /// throwing.
    /// </summary>
    private void RunCommand(string program, string arguments)
    {
        try
        {
            System.Diagnostics.Process.Start(
              program,
              arguments);
        }
        catch (System.Exception e)
        {
            System.Diagnostics.Trace.TraceWarning(e.Message);
        }
    }
}
