/*
 * Assist point: an id, a physical location and an ordering number.
 */
namespace TelsaDex.Model
{
    public interface IAssistPoint
    {
        string Id { get; set; }

        IPhysical2DPoint Location { get; set; }

        int Sequence { get; set; }
    }
}
