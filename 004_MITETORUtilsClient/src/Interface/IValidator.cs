/*
 * Contract for any check that reports pass or fail as a boolean.
 */
namespace MITETOR.Utils.Client.Interface
{
    public interface IValidator
    {
        bool Validate();
    }
}
