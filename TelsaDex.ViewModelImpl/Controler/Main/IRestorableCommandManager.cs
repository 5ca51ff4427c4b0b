/*
 * An undo/redo history of ICommand objects, with availability flags and a full reset.
 */
namespace TelsaDex.ViewModelImpl.Controler.Main
{
    internal interface IRestorableCommandManager
    {
        bool CanUndo { get; }
        bool CanRedo { get; }
        void Undo();
        void Redo();
        void AddCommand(ICommand command);
        void ClearAll();
    }
}
