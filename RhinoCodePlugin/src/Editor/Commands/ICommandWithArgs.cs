/*
 * A command taking a struct argument, either passed to Execute or held in nullable Arguments.
 */
namespace RhinoCodePlugin.Editor.Commands
{
  interface ICommandWithArgs<TArgType> where TArgType : struct
  {
    TArgType? Arguments { get; set; }

    void Execute(TArgType args);
  }
}
