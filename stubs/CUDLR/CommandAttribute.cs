// Stands in for CUDLR's CommandAttribute, which marks a method as a command of the in-game web console.
using System;

namespace CUDLR
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }
}
