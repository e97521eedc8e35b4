// Stand-in for the editing engine's TipMessage: a message for the editor's info field, of some kind, with its content.

namespace SelleVan.Editing
{
    public class TipMessage
    {
        public TipMessage(InfoFieldType type)
            : this(type, null)
        {
        }

        public TipMessage(InfoFieldType type, object content)
            : this(type, content, 0)
        {
        }

        /// <summary>
        /// A message that goes away after lifeTime seconds (0: stays).
        /// </summary>
        public TipMessage(InfoFieldType type, object content, int lifeTime)
        {
            Type = type;
            Content = content;
            LifeTime = lifeTime;
        }

        public int LifeTime { get; private set; }

        public InfoFieldType Type { get; private set; }

        public object Content { get; private set; }
    }
}
