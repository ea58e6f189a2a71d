/*
 * Chooses what to do from its arguments and its own location. If the first argument is
 * "/desinstalar", it uninstalls. A copy running from anywhere other than the per-user install path
 * installs itself there, and the installed copy opens the web app. Installing copies the running
 * executable, writes two shortcuts and a current-user uninstall entry whose command calls the
 * installed copy back with "/desinstalar". Every path derives from NOMBRE through the Carpeta, Exe
 * and shortcut properties, so installing and uninstalling use the same locations.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Microsoft.Win32;

internal static class Programa
{
    const string URL = "https://aplicacion.example";
    const string NOMBRE = "BELDATIX";
    const string CLAVE_DESINSTALAR = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\BELDATIX";

    /// <summary>
    /// Resolved on each read from the current user's LocalApplicationData, so installing needs no
    /// administrator rights and each user gets a separate folder.
    /// </summary>
    static string Carpeta
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), NOMBRE);
        }
    }

    static string Exe
    {
        get { return Path.Combine(Carpeta, NOMBRE + ".exe"); }
    }

    static string AccesoEscritorio
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), NOMBRE + ".lnk"); }
    }

    static string AccesoInicio
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), NOMBRE + ".lnk"); }
    }

    /// <summary>
    /// Single-threaded apartment, as the Windows Forms message boxes and the late-bound COM shell
    /// object in CrearAcceso expect.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        try
        {
            // Checked first because the uninstall command runs from the installed path, which
            // would otherwise fall through to Abrir.
            if (args.Length > 0 && args[0] == "/desinstalar")
            {
                Desinstalar();
                return;
            }
            string origen = Assembly.GetExecutingAssembly().Location;
            // Both paths are normalized and compared case-insensitively, as Windows paths are; a
            // copy launched from a downloads folder differs and installs, while a shortcut launch
            // matches and opens.
            if (!string.Equals(Path.GetFullPath(origen), Path.GetFullPath(Exe), StringComparison.OrdinalIgnoreCase))
            {
                Instalar(origen);
                return;
            }
            Abrir();
        }
        catch (Exception error)
        {
            // Any failure in installing, uninstalling or launching ends here as one error box
            // instead of an unhandled exception.
            MessageBox.Show("Ocurrió un error: " + error.Message, NOMBRE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    static void Instalar(string origen)
    {
        DialogResult r = MessageBox.Show(
            "Se instalará " + NOMBRE + " en este equipo con accesos directos en el Escritorio y en el menú Inicio.\n\n¿Continuar?",
            "Instalar " + NOMBRE,
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);
        if (r != DialogResult.Yes)
        {
            return;
        }
        Directory.CreateDirectory(Carpeta);
        // Overwrite is true so reinstalling replaces an existing copy; the copy throws if the
        // installed executable is running.
        File.Copy(origen, Exe, true);
        CrearAcceso(AccesoEscritorio);
        CrearAcceso(AccesoInicio);
        // CreateSubKey opens the key when it already exists, so a reinstall rewrites the same
        // entry rather than adding another.
        using (RegistryKey clave = Registry.CurrentUser.CreateSubKey(CLAVE_DESINSTALAR))
        {
            clave.SetValue("DisplayName", NOMBRE);
            clave.SetValue("DisplayIcon", Exe);
            clave.SetValue("DisplayVersion", "1.0");
            clave.SetValue("Publisher", NOMBRE);
            clave.SetValue("InstallLocation", Carpeta);
            // Exe is quoted so a path with spaces stays one token before the "/desinstalar"
            // argument.
            clave.SetValue("UninstallString", "\"" + Exe + "\" /desinstalar");
            clave.SetValue("NoModify", 1, RegistryValueKind.DWord);
            clave.SetValue("NoRepair", 1, RegistryValueKind.DWord);
        }
        MessageBox.Show(
            NOMBRE + " quedó instalado.\n\nÁbrelo desde el ícono del Escritorio o del menú Inicio.",
            NOMBRE,
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);
        // Launches the installed copy, whose path matches Exe in Main and so goes straight to
        // Abrir.
        Process.Start(Exe);
    }

    static void CrearAcceso(string ruta)
    {
        // Late binding through the WScript.Shell ProgID needs no compile-time COM reference; each
        // shortcut property is set by name.
        Type tipoShell = Type.GetTypeFromProgID("WScript.Shell");
        object shell = Activator.CreateInstance(tipoShell);
        object acceso = tipoShell.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { ruta });
        Type t = acceso.GetType();
        t.InvokeMember("TargetPath", BindingFlags.SetProperty, null, acceso, new object[] { Exe });
        t.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, acceso, new object[] { Carpeta });
        // ",0" selects the first icon resource inside the executable.
        t.InvokeMember("IconLocation", BindingFlags.SetProperty, null, acceso, new object[] { Exe + ",0" });
        t.InvokeMember("Description", BindingFlags.SetProperty, null, acceso, new object[] { NOMBRE + " - Ventas y facturación" });
        t.InvokeMember("Save", BindingFlags.InvokeMethod, null, acceso, null);
    }

    static void Abrir()
    {
        // Preferimos Edge en modo "aplicación": ventana propia, sin barra de navegación.
        string[] candidatos = new string[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Microsoft\Edge\Application\msedge.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Microsoft\Edge\Application\msedge.exe")
        };
        // The x86 Program Files path is tried first, and the first msedge.exe found is used.
        foreach (string edge in candidatos)
        {
            if (File.Exists(edge))
            {
                Process.Start(edge, "--app=" + URL);
                return;
            }
        }
        // Without Edge, the shell opens the address in the default browser.
        Process.Start(URL);
    }

    static void Desinstalar()
    {
        DialogResult r = MessageBox.Show(
            "¿Quitar " + NOMBRE + " de este equipo?\n\nTus datos no se borran: están guardados en la nube.",
            NOMBRE,
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);
        if (r != DialogResult.Yes)
        {
            return;
        }
        // Missing shortcuts are skipped, so a partly removed install can still be uninstalled.
        foreach (string acceso in new string[] { AccesoEscritorio, AccesoInicio })
        {
            if (File.Exists(acceso))
            {
                File.Delete(acceso);
            }
        }
        // false makes a missing key not throw.
        Registry.CurrentUser.DeleteSubKeyTree(CLAVE_DESINSTALAR, false);
        MessageBox.Show(NOMBRE + " se quitó de este equipo.", NOMBRE, MessageBoxButtons.OK, MessageBoxIcon.Information);
        // No se puede borrar un .exe mientras está en uso, así que se hace al cerrar.
        ProcessStartInfo borrar = new ProcessStartInfo("cmd.exe", "/c timeout /t 2 /nobreak >nul & rmdir /s /q \"%CARPETA_BORRAR%\"");
        // UseShellExecute must be false for the EnvironmentVariables set below to reach cmd.
        borrar.UseShellExecute = false;
        // cmd expands %CARPETA_BORRAR% itself, so the path is never spliced into the command text;
        // the two-second timeout lets this process exit before rmdir runs.
        borrar.EnvironmentVariables["CARPETA_BORRAR"] = Carpeta;
        borrar.WindowStyle = ProcessWindowStyle.Hidden;
        borrar.CreateNoWindow = true;
        // Not awaited: Desinstalar returns and Main ends, releasing the executable before the
        // folder is deleted.
        Process.Start(borrar);
    }
}
