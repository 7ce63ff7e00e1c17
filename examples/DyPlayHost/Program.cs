// Example host for the DyPlay control: a window holding DyPlay, doing the host's part only.
// Usage: DyPlayHost.exe <licence plate> <SIM or terminal number> <server IP> <server port> [capture picture folder]
using System;
using System.Windows.Forms;
using Melvilix.weldeTo.DyPlayControl;

namespace DyPlayHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 4 && args.Length != 5)
            {
                Console.Error.WriteLine("usage: DyPlayHost.exe <licence plate> <SIM or terminal number> <server IP> <server port> [capture picture folder]");
                return 2;
            }
            Application.EnableVisualStyles();
            Form form = new Form();
            form.Text = "DyPlay - " + args[0];
            form.ClientSize = new System.Drawing.Size(800, 600);
            DyPlay dyPlay = new DyPlay();
            dyPlay.Dock = DockStyle.Fill;
            form.Controls.Add(dyPlay);

            dyPlay.LicencePlate = args[0];
            dyPlay.SimOrNumber = args[1];
            dyPlay.ServerIP = args[2];
            dyPlay.ServerPort = int.Parse(args[3]);
            if (args.Length == 5)
            {
                dyPlay.CapturePicturePath = args[4];
                dyPlay.IsCapturePictureSave = true;
            }
            form.Shown += (sender, e) => dyPlay.StartConn();
            form.FormClosing += (sender, e) => dyPlay.DyPlayClose();
            Application.Run(form);
            return 0;
        }
    }
}
