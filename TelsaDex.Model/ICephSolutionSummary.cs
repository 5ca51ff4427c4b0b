/*
 * Minimal identity of a solution, an id and a name, extended by ICephSolution.
 */
namespace TelsaDex.Model
{
    public interface ICephSolutionSummary
    {
        string Id { get; set; }

        string Name { get; set; }
    }
}
