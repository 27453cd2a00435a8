// Stand-in for the Adobe Reader DC installer, served by the download server stand-in
// (adobe-host, adobe-server.py). It installs nothing: it shows that it was started, on standard
// output and in a file beside itself, NAME.started.
using System;
using System.IO;

static class Installer
{
    static void Main()
    {
        string self = typeof(Installer).Assembly.Location;
        Console.WriteLine("Adobe Reader DC installer stand-in started: " + self);
        File.WriteAllText(self + ".started", DateTime.Now.ToString("o"));
    }
}
