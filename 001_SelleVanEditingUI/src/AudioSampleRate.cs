/*
 * Pairs a sample rate value with its display text; both are set once by the constructor and
 * read-only to callers.
 */
namespace SelleVan.EditingUI
{
    public sealed class AudioSampleRate
    {
        public string Content { get; private set; }

        public double Value { get; private set; }

        public AudioSampleRate(double value, string content)
        {
            this.Content = content;
            this.Value = value;
        }
    }
}
