/*
 * Declares a contract for objects exposing a settable string Path.
 */
namespace FenteTro
{
    public interface ICanSetPathProperty
    {
        string Path { get; set; }
    }
}
