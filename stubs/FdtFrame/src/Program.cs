// Stand-in for the FDT frame application (the host of the DTMs), run as a console program.
using System;

namespace FdtFrame
{
    /// <summary>
    /// Entry point of the frame stand-in: loads a DTM, creates its device model for a device type
    /// with a device stand-in on the bus, then runs one frame command per line of standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the frame.
        /// </summary>
        /// <param name="args">DTM assembly, device type name, device data file, bus address.</param>
        /// <returns>0, or 1 when the DTM cannot be created.</returns>
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: FdtFrame <DTM assembly> <device type name> <device data file> <bus address>");
                Console.Error.WriteLine("  e.g. FdtFrame Brasatra.ModbusDevice.Dtm.dll PEM-1000 devices/pem-1000.txt 1");
                return 1;
            }

            FrameHost host;
            try
            {
                host = FrameHost.Create(args[0], args[1], args[2], args[3]);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("error: cannot create the DTM: " + ConsoleLogger.Describe(exception));
                return 1;
            }

            Console.WriteLine("DTM " + host.DeviceModel.GetType().FullName + " created for " + args[1] + " at bus address " + args[3]);
            var commands = new FrameCommands(host, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!commands.Execute(line))
                {
                    break;
                }
            }

            return 0;
        }
    }
}
