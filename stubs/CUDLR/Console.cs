// Stands in for CUDLR's Console, the in-game web console that the CUDLRLog target of the game's logger writes to.
// No web server runs: the console keeps its lines in memory for the run.
using System.Collections.Generic;

namespace CUDLR
{
    public static class Console
    {
        private static readonly List<string> lines = new List<string>();

        public static void Log(string str)
        {
            lines.Add(str);
        }
    }
}
