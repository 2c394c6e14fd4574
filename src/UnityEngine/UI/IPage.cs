/*
 * Declares a contract for components that show a page by index.
 */
namespace UnityEngine.UI
{
    public interface IPage
    {
        void ShowPage(int index);
    }
}
