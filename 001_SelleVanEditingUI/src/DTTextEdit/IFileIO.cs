/*
 * Abstracts async line reading with an end check, and async string writing with a settable
 * NewLine.
 */
using System.Threading.Tasks;

namespace DTTextEdit
{
    public interface IStreamReader
    {
        System.Threading.Tasks.Task<string> ReadLineAsync();
        bool IsEnd();
    }

    public interface IStreamWriter
    {
        System.Threading.Tasks.Task WriteAsync(string str);
        string NewLine { get; set; }
    }
}
