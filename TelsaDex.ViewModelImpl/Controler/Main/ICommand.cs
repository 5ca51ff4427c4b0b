/*
 * A command contract: run it, reverse it, and report whether it can be reversed.
 */
namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal interface ICommand
    {
        bool IsSupportUnExecute { get; }
        void Execute();
        void UnExecute();
    }
}
