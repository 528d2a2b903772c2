using System;

namespace MainApp
{
    public static class ResolverCommands
    {
        public static int Run(string[] args)
        {
            Console.Error.WriteLine("not yet available");
            return 2;
        }
    }
}
