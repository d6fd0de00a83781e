/*
 * Declares a contract for objects that can be shown and hidden.
 */
namespace Interfaces
{
    public interface IVisibilityState
    {
        void Show();
        void Hide();
    }
}
