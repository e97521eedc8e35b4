namespace SelleVan.EditingUI
{
    /// <summary>
    /// The bbcode text being parsed, read one character at a time.
    /// </summary>
    public class BbcodeBuffer
    {
        private readonly string _text;
        private int _position;

        public BbcodeBuffer(string text)
        {
            _text = text ?? string.Empty;
        }

        /// <summary>
        /// True once every character has been read.
        /// </summary>
        public bool IsAtEnd
        {
            get { return _position >= _text.Length; }
        }

        /// <summary>
        /// The next character, without reading it; '\0' at the end.
        /// </summary>
        public char Peek()
        {
            return IsAtEnd ? '\0' : _text[_position];
        }

        /// <summary>
        /// Reads the next character; '\0' at the end.
        /// </summary>
        public char Read()
        {
            return IsAtEnd ? '\0' : _text[_position++];
        }

        /// <summary>
        /// Reads a tag such as [b] or [/b] at the current position and returns its name, "/b" for a
        /// closing tag; null (nothing read) when no complete tag starts here.
        /// </summary>
        public string ReadTag()
        {
            if (Peek() != '[')
            {
                return null;
            }
            int end = _text.IndexOf(']', _position + 1);
            if (end < 0)
            {
                return null;
            }
            string name = _text.Substring(_position + 1, end - _position - 1);
            _position = end + 1;
            return name;
        }

        /// <summary>
        /// Where the next character is read from; setting it moves back after a look-ahead.
        /// </summary>
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }
    }
}
