// Stand-in, for Mono only, for the WScript.Shell COM object: CreateShortcut returns a shortcut whose
// Save() writes its target, working folder, icon and description to the .lnk path as plain text.
using System.IO;
using System.Runtime.InteropServices;

[ProgId("WScript.Shell")]
public class WScriptShell
{
    public Shortcut CreateShortcut(string ruta)
    {
        return new Shortcut(ruta);
    }
}

public class Shortcut
{
    readonly string ruta;

    public Shortcut(string ruta)
    {
        this.ruta = ruta;
    }

    public string TargetPath { get; set; }
    public string WorkingDirectory { get; set; }
    public string IconLocation { get; set; }
    public string Description { get; set; }

    public void Save()
    {
        File.WriteAllLines(ruta, new string[]
        {
            "TargetPath=" + TargetPath,
            "WorkingDirectory=" + WorkingDirectory,
            "IconLocation=" + IconLocation,
            "Description=" + Description
        });
    }
}
