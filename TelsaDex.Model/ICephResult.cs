/*
 * Stored analysis result: an identifier plus a free-text conclusion.
 */
namespace TelsaDex.Model
{
    public interface ICephResult
    {
        //ID
        string Id { get; set; }

        string Conclusion { get; set; }
    }
}
