/*
 * Declares the Init and Dispose pair that a manager implements.
 */
namespace Managers
{
    public interface IManager
    {
        void Init();

        void Dispose();
    }
}
