/*
 * Clinic contact details, all plain strings with no format enforced here.
 */
namespace TelsaDex.Model
{
    public interface IClinic
    {
        string Id { get; set; }

        string Name { get; set; }

        string Telephone { get; set; }

        string Address { get; set; }

        string Web { get; set; }
    }
}
