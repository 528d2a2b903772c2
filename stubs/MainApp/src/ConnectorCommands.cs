using System;

namespace MainApp
{
    public static class ConnectorCommands
    {
        public static int Run(string[] args)
        {
            Console.Error.WriteLine("not yet available");
            return 2;
        }
    }
}
