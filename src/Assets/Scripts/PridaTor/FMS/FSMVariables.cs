/*
 * Variable for the state machine that stores its value untyped as an object.
 */
namespace PridaTor.FSM.Variables
{
    public interface IFSMVariable
    {
        object Value { get; set; }
    }
}
