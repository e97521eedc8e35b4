/*
 * Exposes the full path of a recent project, readable and writable.
 */
namespace SelleVan
{
    public interface IRecentProject
    {
        string FullPath { get; set; }
    }
}
